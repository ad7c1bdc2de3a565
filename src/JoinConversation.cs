/*
 * Story node that adds the first level character built from the chosen template to the
 * conversation running this story, under the speaker picked in the second asset field.
 */
using Fabric;
using TorvoLor.Framework;
using TorvoLor.Adventure;
using TorvoLor.StoryCrafter;

[NodeName("Join Takume Cutscene")]
[NodeCategory(new string[] { "Character" })]
[NodeAssetField(typeof(AdventureCharacterTemplate), SceneOrAssetType.Asset)]
[NodeSecondAssetField(typeof(Speaker), SceneOrAssetType.Asset)]
public class JoinConversation : IStoryCrafterInstantAction
{
    #region IStoryCrafterAction implementation

    public void Execute(StoryPlayer player, StoryItem storyItem)
    {
        var prefab = storyItem.asset as AdventureCharacterTemplate;
        if (prefab != null)
        {
            // If no character matches, nothing is joined and no error is raised.
            var characters = BaseLevelControllerWithCharacters.Instance.GetAllCharacters(
                delegate(BaseCharacter checkCharacter)
                {
                    return checkCharacter is AdventureCharacter && ((checkCharacter as AdventureCharacter).template == prefab);
                });

            var character = characters != null && characters.Length > 0 ? characters[0] : null;
            // The conversation identifies the character by its uniqueId, not by the object itself.
            if (character != null)
            {
                (player.parentBehaviour as Conversation).Join(character.uniqueId, storyItem.secondAsset as Speaker);
            }
        }
    }

    #endregion
}
