// Small working replacement for the maker's framework: the story player, its items and the node attributes.
using System;
using System.Collections;
using System.Globalization;
using TorvoLor.Core;
using UnityEngine;

namespace TorvoLor.StoryCrafter
{
	public interface IStoryCrafterAction
	{
	}

	public interface IStoryCrafterInstantAction : IStoryCrafterAction
	{
		void Execute(StoryPlayer player, StoryItem storyItem);
	}

	public interface IStoryCrafterTimedAction : IStoryCrafterAction
	{
		IEnumerator Execute(StoryPlayer player, StoryItem storyItem);
	}

	// One node of a story: its action type and the fields the editor sets.
	public class StoryItem
	{
		public Type actionType;
		public UnityEngine.Object asset, secondAsset;
		public string assetId, secondAssetId, key, content;
		public bool toggle;

		public float floatValue { get { return float.TryParse(content, NumberStyles.Float, CultureInfo.InvariantCulture, out var value) ? value : 0; } }

		public T GetEnumValue<T>(T fallback = default) where T : struct { return key.ParseEnum(fallback); }
	}

	public class StoryPlayer
	{
		public MonoBehaviour parentBehaviour;

		// Plays one item: an instant action at once, a timed one as a coroutine that this waits for.
		public IEnumerator Play(StoryItem item)
		{
			var action = Activator.CreateInstance(item.actionType);
			if (action is IStoryCrafterInstantAction instantAction)
				instantAction.Execute(this, item);
			else
				yield return parentBehaviour.StartCoroutine(((IStoryCrafterTimedAction)action).Execute(this, item));
		}
	}

	public enum SceneOrAssetType
	{
		Scene,
		Asset
	}

	// The editor's node attributes keep their arguments.
	public abstract class NodeAttribute : Attribute
	{
		public readonly object[] arguments;
		protected NodeAttribute(params object[] arguments) { this.arguments = arguments; }
	}

	public class NodeNameAttribute : NodeAttribute { public NodeNameAttribute(string name) : base(name) { } }
	public class NodeCategoryAttribute : NodeAttribute { public NodeCategoryAttribute(params string[] categories) : base(categories) { } }
	public class NodeEnumFieldAttribute : NodeAttribute { public NodeEnumFieldAttribute(Type enumType) : base(enumType) { } }
	public class NodeContentFieldAttribute : NodeAttribute { public NodeContentFieldAttribute(string label) : base(label) { } }
	public class NodeContentAsFloatFieldAttribute : NodeAttribute { public NodeContentAsFloatFieldAttribute(string label) : base(label) { } }
	public class NodeToggleFieldAttribute : NodeAttribute { public NodeToggleFieldAttribute(string label) : base(label) { } }
	public class NodeAssetFieldAttribute : NodeAttribute { public NodeAssetFieldAttribute(Type assetType, SceneOrAssetType source) : base(assetType, source) { } }
	public class NodeSecondAssetFieldAttribute : NodeAttribute { public NodeSecondAssetFieldAttribute(Type assetType, SceneOrAssetType source) : base(assetType, source) { } }
}
