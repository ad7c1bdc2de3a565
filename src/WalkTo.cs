/*
 * Story node that sends a character already in the level walking to a waypoint, unfreezing its
 * walker first.
 */
using TorvoLor.Framework;
using TorvoLor.Adventure;
using TorvoLor.StoryCrafter;

[NodeSecondAssetField(typeof(Waypoint), SceneOrAssetType.Asset)]
[NodeAssetField(typeof(AdventureCharacter), SceneOrAssetType.Scene)]
[NodeCategory(new string[] { "Character" })]
[NodeName("NPC Walk To")]
public class WalkTo : IStoryCrafterInstantAction
{
    #region IStoryCrafterAction implementation

    public void Execute(StoryPlayer player, StoryItem storyItem)
    {
        var asset = storyItem.asset as AdventureCharacter;
        var waypoint = BaseLevelControllerWithCharacters.Instance.GetObject<Waypoint>(storyItem.secondAssetId);
        if (asset != null)
        {
            // The live character is found by the scene asset's uniqueId; if it or the waypoint is
            // missing, nothing happens.
            var character = AdventureMain.Level.GetCharacter(asset.uniqueId);
            if (character != null && waypoint != null)
            {
                character.walker.UnFreeze();
                character.commandUnit.CommandWalk(waypoint.position2D);
            }
        }
    }

    #endregion
}
