/*
 * Defines a story node that makes a conversation member play an animation and sets the AudioAsset
 * that member's Character plays on ActionSound events. It then holds the story for the animation's
 * length. A missing member only logs a warning and the node finishes immediately.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TorvoLor.Framework;
using TorvoLor.StoryCrafter;
using TorvoLor.Core;

namespace TorvoLor.Adventure
{
    [NodeCategory("Character")]
    [NodeEnumField(typeof (ConversationMemberTarget))]
    [NodeContentField("Animation")]
    [NodeAssetField(typeof (AudioAsset), SceneOrAssetType.Asset)]
    public class CharacterPlayAnimationWithSound : IStoryCrafterAction, IStoryCrafterTimedAction
    {
        public IEnumerator Execute(StoryPlayer player, StoryItem storyItem)
        {
            var target = storyItem.GetEnumValue<ConversationMemberTarget>();
            // The story player's parent behaviour is cast to Conversation, and the target enum
            // picks which member is used.
            var character = ((player.parentBehaviour) as Conversation).Get (target);

            var animationName = storyItem.content;

            if (character != null)
            {
                var animationLength = character.animationController.GetAnimationLength(animationName);

                var animAction = new global::PlayCharacterAnimation ();
                animAction.Init (character, storyItem.content);
                character.AddAction (animAction);

                (character as global::Character).audioAssetForActionEvent = storyItem.asset as AudioAsset;

                 // Waits for the length measured before the action was queued, the same wait used
                 // inside PlayCharacterAnimation.
                 yield return Main.PrefabPool.WaitForSeconds(animationLength);
            }
            else
            {
                Debug.LogWarning("Didn't find appropriate Character as " + target);
            }
        }
    }   
}
