// Small working replacement for the maker's framework: audio, the main object, gamepads, faders and level data.
using System;
using System.Collections.Generic;
using System.Linq;
using TorvoLor.AdventureCore;
using TorvoLor.Core;
using UnityEngine;
using Object = UnityEngine.Object;

namespace TorvoLor.Framework
{
	public class AudioAsset : ScriptableObject
	{
		public string uniqueId;
		public bool isLooping;

		// An asset that streams no music has no fader.
		public virtual BaseSoundFader GetSoundFader() { return null; }
	}

	public class ClassicAudioAsset : AudioAsset
	{
		public List<AudioClip> clips = new List<AudioClip>();
	}

	public abstract class SoundInstance
	{
		public abstract bool isPlaying { get; }
		public abstract bool isLoop { get; }
		public abstract void Play();
		public abstract void Stop();
	}

	public abstract class BaseSoundFader : MonoBehaviour
	{
		protected internal bool _isPlaying, _hasPlayed, _removeAfterPlaying;

		public abstract bool IsPlaying { get; }
		public abstract void Load();
		public abstract void Play(bool loop = true);
		public abstract void Stop();
		public abstract bool IsAsset(AudioAsset asset);
		protected abstract void SetVolume(float volume);

		public void DestroyThis() { Destroy(gameObject); }
	}

	public interface ITarget2D
	{
		event Action becomesInvalid;
	}

	public abstract class BaseAudioManager : MonoBehaviour
	{
		public List<AudioAsset> assets = new List<AudioAsset>();
		protected BaseSoundFader _music;

		// The base manager has nothing of its own to update each frame.
		protected virtual void Update() { }

		// Keeps the music playing when it is the same asset; otherwise the old fader stops and is
		// destroyed, and the asset's own fader plays.
		public void PlayMusic(AudioAsset music)
		{
			if (_music && _music.IsAsset(music))
				return;
			if (_music)
			{
				_music._removeAfterPlaying = true;
				_music.Stop();
			}
			_music = music ? music.GetSoundFader() : null;
			if (_music)
			{
				_music.Load();
				_music.Play();
			}
		}

		public SoundInstance Play(AudioAsset asset) { return Play(asset, (ITarget2D)null); }
		public SoundInstance Play(AudioAsset asset, GameObject obj) { return Play(asset, (Vector2)obj.transform.position); }
		public abstract SoundInstance Play(AudioAsset asset, Vector2 pos);
		public abstract SoundInstance Play(AudioAsset asset, ITarget2D source);
		public void Play(AudioClip clip, float volume) { Debug.Log("Playing clip " + clip + " at volume " + volume); }

		public AudioAsset GetAudioAsset(string id) { return assets.Find(asset => asset.uniqueId == id); }
	}

	// The player's view: the camera Fabric posts on, the centre of sounds with no place, and the
	// player interface's weather and camera controller.
	public class BasePlayerView : MonoBehaviour
	{
		public static BasePlayerView firstPlayerView;

		public GameObject camera;
		public Transform audioStandardCenter;
		public BaseWeatherSimulation weather;
		public CameraSmoothFollow2D cameraController;

		void Awake()
		{
			if (!firstPlayerView)
				firstPlayerView = this;
		}
	}

	public interface IGamepadInput
	{
		bool hasDirection { get; }
		float horizontal { get; }
		float vertical { get; }
	}

	public interface IGamepadDevice
	{
	}

	public interface IGamepadManager
	{
		event Action<IGamepadDevice> OnDeviceAttached;
		event Action<IGamepadDevice> OnDeviceDetached;
		void Init();
		IGamepadInput GetGamepadInput(IGamepadDevice device);
	}

	public class PrefabPool
	{
		readonly Dictionary<float, WaitForSeconds> _waits = new Dictionary<float, WaitForSeconds>();

		// One WaitForSeconds for each duration, made once.
		public WaitForSeconds WaitForSeconds(float seconds)
		{
			if (!_waits.TryGetValue(seconds, out var wait))
				_waits[seconds] = wait = new WaitForSeconds(seconds);
			return wait;
		}
	}

	public abstract class MainBase : MonoBehaviour
	{
		public static BaseAudioManager BaseAudioManager { get; private set; }
		public static readonly PrefabPool PrefabPool = new PrefabPool();

		public IGamepadInput gamepadInput;

		protected abstract IGamepadInput CreateGamepadInput();
		protected abstract IGamepadManager CreateGamepadManager();

		// Finds the audio manager and sets up the gamepad: a device that the manager reports attached
		// becomes the input, and a detached one gives way to the active device.
		protected virtual bool Init()
		{
			BaseAudioManager = GetComponentInChildren<BaseAudioManager>();
			gamepadInput = CreateGamepadInput();
			var gamepadManager = CreateGamepadManager();
			gamepadManager.OnDeviceAttached += device => gamepadInput = gamepadManager.GetGamepadInput(device);
			gamepadManager.OnDeviceDetached += device => gamepadInput = CreateGamepadInput();
			gamepadManager.Init();
			return true;
		}
	}

	public static class GameObjectFactory
	{
		public static T NewGameObject<T>(string name) where T : Component, new()
		{
			return new UnityEngine.GameObject(name).AddComponent<T>();
		}

		// Transforms hold world positions only here, so rotation, scale and worldPositionStays change nothing.
		public static GameObject GameObject(GameObject prefab, Vector3? position, Quaternion? rotation, Vector3? scale, Transform parent, bool worldPositionStays)
		{
			var copy = Object.Instantiate(prefab, parent);
			if (position.HasValue)
				copy.transform.position = position.Value;
			return copy;
		}
	}

	public static class GameObjectUtilities
	{
		public static T FindObjectOfType<T>(Func<T, bool> predicate, bool includeInactive)
		{
			return Object.FindObjectsOfType<T>(includeInactive).FirstOrDefault(predicate);
		}
	}

	public class BaseFader
	{
		public float fadeDuration = 1, fadeOutDuration = 1;
		bool _shown;

		public float amplitude { get; private set; }
		public bool isHidden { get { return !_shown && amplitude <= 0; } }

		public void Show() { _shown = true; }
		public void Hide() { _shown = false; }
		public void HideNow() { _shown = false; amplitude = 0; }

		// Fades the screen out: the amplitude is the black cover's.
		public void FadeOut(float duration)
		{
			fadeDuration = duration;
			Show();
		}

		public void Update()
		{
			var duration = _shown ? fadeDuration : fadeOutDuration;
			amplitude = duration > 0 ? Mathf.MoveTowards(amplitude, _shown ? 1 : 0, Time.deltaTime / duration) : (_shown ? 1 : 0);
		}
	}

	// A scene object that fades in and out, shown from the start.
	public abstract class FadeInFadeOutSceneBase : MonoBehaviour
	{
		readonly BaseFader _fader = new BaseFader();

		void Start() { Init(); }
		void Update()
		{
			_fader.Update();
			ApplyAmplitude(_fader.amplitude);
		}

		protected virtual void Init() { _fader.Show(); }
		public void Show() { _fader.Show(); OnShow(); }
		public void Hide() { _fader.Hide(); OnHide(); }
		protected abstract void OnShow();
		protected abstract void OnHide();
		protected abstract void ApplyAmplitude(float amplitude);
	}

	// The highlight on usable ground: its sprite's alpha pulses between the two values, scaled down as
	// the ground is shown unfocused.
	public abstract class UsableFocusGround : MonoBehaviour
	{
		protected abstract float alphaModifierOnNotFocused { get; }
		protected abstract float minAlpha { get; }
		protected abstract float maxAlpha { get; }

		void Update()
		{
			var alpha = Mathf.Lerp(minAlpha, maxAlpha, (Mathf.Sin(Time.time * 4) + 1) / 2) * alphaModifierOnNotFocused;
			var sprite = GetComponent<SpriteRenderer>();
			sprite.color = sprite.color.WithAlpha(alpha);
		}
	}

	public interface IHasCustomLevelEditorData
	{
		string GetCustomLevelEditorData();
		void ApplyCustomLevelEditorData(string jsonData);
	}

	public enum AnimationEvent
	{
		StepSound,
		ActionSound
	}
}

namespace TorvoLor.GeneratedCode
{
	public class IncludeInAssetListAttribute : Attribute
	{
	}

	public class CustomAssetReferenceAttribute : Attribute
	{
	}
}

namespace TorvoLor.AdventureCore
{
	public abstract class BaseWeatherSimulation : MonoBehaviour
	{
		public abstract void Init(CameraSmoothFollow2D cameraController);
	}

	public class CameraSmoothFollow2D : MonoBehaviour
	{
	}
}

namespace TorvoLor.LevelCrafter
{
	// A box collider's offset and size, as the level editor saves them.
	[Serializable]
	public class SavedCollider2D
	{
		public Vector2 offset, size;

		public static SavedCollider2D GetFromGameObject(GameObject gameObject)
		{
			var collider = gameObject.GetComponent<BoxCollider2D>();
			return new SavedCollider2D { offset = collider.offset, size = collider.size };
		}

		public void ApplyToGameObject(GameObject gameObject)
		{
			var collider = gameObject.GetComponent<BoxCollider2D>();
			collider.offset = offset;
			collider.size = size;
		}
	}
}
