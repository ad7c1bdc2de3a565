/*
 * Two story nodes that walk the first player's character to a waypoint. The instant node issues
 * the walk command and returns, while the timed node keeps the story waiting until the walker
 * stops. Both unfreeze the walker first and do nothing when the character or the waypoint is
 * missing.
 */
using System.Collections;
using TorvoLor.Framework;
using TorvoLor.Adventure;
using TorvoLor.StoryCrafter;

[NodeAssetField(typeof(Waypoint), SceneOrAssetType.Asset)]
[NodeName("Takume Walk To")]
[NodeCategory(new string[] { "Character" })]
public class TakumeWalkTo : IStoryCrafterInstantAction
{
    #region IStoryCrafterAction implementation

    public void Execute(StoryPlayer player, StoryItem storyItem)
    {
        var waypoint = BaseLevelControllerWithCharacters.Instance.GetObject<Waypoint>(storyItem.assetId);
        var character = AdventureMain.PlayerController.firstPlayer.playerCharacter;

        if (character != null && waypoint != null)
        {
            character.walker.UnFreeze();
            character.commandUnit.CommandWalk(waypoint.position2D);
        }
    }

    #endregion
}

[NodeAssetField(typeof(Waypoint), SceneOrAssetType.Asset)]
[NodeName("Takume Walk To And Wait")]
[NodeCategory(new string[] { "Character" })]
public class TakumeWalkToAndWait : IStoryCrafterTimedAction
{
    #region IStoryCrafterAction implementation

    public System.Collections.IEnumerator Execute(StoryPlayer player, StoryItem storyItem)
    {
        var waypoint = BaseLevelControllerWithCharacters.Instance.GetObject<Waypoint>(storyItem.assetId);
        var character = AdventureMain.PlayerController.firstPlayer.playerCharacter;

        if (character != null && waypoint != null)
        {
            character.walker.UnFreeze();
            character.commandUnit.CommandWalk(waypoint.position2D);

            // Without this pause, the loop below could see isMoving still false and finish before
            // the walk begins.
            yield return new UnityEngine.WaitForSeconds(0.3f);

            // Polls every 0.1 seconds; a walk that never ends keeps the story waiting.
            while (character.walker.isMoving)
            {
                yield return new UnityEngine.WaitForSeconds(0.1f);
            }
        }
    }

    #endregion
}
