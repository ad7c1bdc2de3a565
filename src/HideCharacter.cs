/*
 * Story node that fades out the first level character built from the chosen template over 0.3
 * seconds. Unlike the despawn node, it leaves the character's scene actions and commands
 * untouched.
 */
using Fabric;
using TorvoLor.Framework;
using TorvoLor.Adventure;
using TorvoLor.StoryCrafter;

[NodeAssetField(typeof(AdventureCharacterTemplate), SceneOrAssetType.Asset)]
[NodeCategory(new string[] { "Character" })]
public class HideCharacter : IStoryCrafterInstantAction
{
    #region IStoryCrafterAction implementation

    public void Execute(StoryPlayer player, StoryItem storyItem)
    {
        var prefab = storyItem.asset as AdventureCharacterTemplate;
        if (prefab != null)
        {
            // The filter compares templates by reference, so only characters built from that exact
            // asset match; with no match, nothing happens.
            var characters = BaseLevelControllerWithCharacters.Instance.GetAllCharacters(
                delegate(BaseCharacter checkCharacter)
                {
                    return checkCharacter is AdventureCharacter && ((checkCharacter as AdventureCharacter).template == prefab);
                });

            var character = characters != null && characters.Length > 0 ? characters[0] : null;
            if (character != null)
            {
                character.animationController.FadeOut(0.3f);
            }
        }
    }

    #endregion
}
