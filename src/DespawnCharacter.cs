/*
 * Story node that removes an adventure character from the scene: it finds the first level
 * character built from the chosen template, disables every scene action under it, and fades it
 * out. When the node's toggle is set, it also stops the character's queued commands.
 */
using Fabric;
using TorvoLor.Framework;
using TorvoLor.Adventure;
using TorvoLor.StoryCrafter;

[NodeAssetField(typeof(AdventureCharacterTemplate), SceneOrAssetType.Asset)]
[NodeCategory(new string[] { "Character" })]
[NodeToggleField("Stop Walking")]
public class DespawnCharacter : IStoryCrafterInstantAction
{
    #region IStoryCrafterAction implementation

    public void Execute(StoryPlayer player, StoryItem storyItem)
    {
        var prefab = storyItem.asset as AdventureCharacterTemplate;
        if (prefab != null)
        {
            // Only AdventureCharacter instances whose template is the same object as the chosen
            // asset pass the filter; if several match, only the first is used, and if none match
            // nothing happens.
            var characters = BaseLevelControllerWithCharacters.Instance.GetAllCharacters(
                delegate(BaseCharacter checkCharacter)
                {
                    return checkCharacter is AdventureCharacter && ((checkCharacter as AdventureCharacter).template == prefab);
                });

            var character = characters != null && characters.Length > 0 ? characters[0] : null;
            if (character != null)
            {
                var actions = character.GetComponentsInChildren<PossibleSceneAction>();
                foreach (var action in actions) 
                {
                    action.EnableOrDisableAction(false);
                }

                character.FadeOutAndDisableAfterwards();

                // The toggle is the "Stop Walking" field; commands are only stopped for a
                // character that has a walker.
                if (storyItem.toggle && character.walker != null) 
                {
                    character.commandUnit.StopCommands(false);
                }
            }
        }
    }

    #endregion
}
