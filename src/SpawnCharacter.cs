/*
 * Story node that spawns a scene character at a waypoint and turns it to the chosen diagonal
 * direction.
 */
using TorvoLor.Framework;
using TorvoLor.Adventure;
using TorvoLor.StoryCrafter;

[NodeCategory(new string[] { "Character" })]
[NodeAssetField(typeof(AdventureCharacter), SceneOrAssetType.Scene)]
[NodeSecondAssetField(typeof(Waypoint), SceneOrAssetType.Asset)]
[NodeEnumField(typeof(LookDirectionDiagonal))]
public class SpawnCharacter : IStoryCrafterInstantAction
{
    #region IStoryCrafterAction implementation

    public void Execute(StoryPlayer player, StoryItem storyItem)
    {
        var asset = storyItem.asset as AdventureCharacter;
        // The waypoint is looked up in the level by the second field's id; if either it or the
        // character is missing, nothing spawns.
        var waypoint = BaseLevelControllerWithCharacters.Instance.GetObject<Waypoint>(storyItem.secondAssetId);
        if (asset != null && waypoint != null)
        {
            // The spawned character reuses the scene character's uniqueId.
            var newCharacter = AdventureMain.Level.Spawn(asset, waypoint.position2D, asset.uniqueId);

            // Down is passed as the fallback direction.
            var defaultDirection = storyItem.GetEnumValue<LookDirectionDiagonal>(LookDirectionDiagonal.Down);

            if (newCharacter != null)
            {
                newCharacter.lookState.LookInDirection(defaultDirection);
            }
        }
    }

    #endregion
}
