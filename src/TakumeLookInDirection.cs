/*
 * Story node that turns the first player's character to face a diagonal direction.
 */
using TorvoLor.Framework;
using TorvoLor.Adventure;
using TorvoLor.Core;
using TorvoLor.StoryCrafter;

[NodeEnumField(typeof(LookDirectionDiagonal))]
public class TakumeLookInDirection : IStoryCrafterInstantAction
{
    #region IStoryCrafterAction implementation

    public void Execute(StoryPlayer player, StoryItem storyItem)
    {
        // The direction is parsed from the item's key text, with None passed as the fallback.
        var direction = storyItem.key.ParseEnum(LookDirectionDiagonal.None);
        var character = AdventureMain.PlayerController.firstPlayer.playerCharacter;
        character.lookState.LookInDirection(direction);
    }

    #endregion
}
