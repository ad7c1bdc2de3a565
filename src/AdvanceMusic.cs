/*
 * A story node that, when executed, asks the global audio manager to advance the music; it reads
 * nothing from the story item.
 */
using UnityEngine;
using TorvoLor.Framework;
using TorvoLor.StoryCrafter;

[NodeCategory(new string[] { "Audio" })]
public class AdvanceMusic : IStoryCrafterInstantAction
{
    #region IStoryCrafterAction implementation

    public void Execute(StoryPlayer player, StoryItem storyItem)
    {
        Main.AudioManager.AdvanceMusic();
    }

    #endregion
}
