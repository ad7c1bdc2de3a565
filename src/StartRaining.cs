/*
 * Story node that starts rain on the first player interface's weather simulation, using the node's
 * float field as the fade-in time.
 */
using TorvoLor.Adventure;
using TorvoLor.StoryCrafter;

[NodeContentAsFloatField("Fade In")]
public class StartRaining : IStoryCrafterInstantAction
{
    #region IStoryCrafterAction implementation

    public void Execute(StoryPlayer player, StoryItem storyItem)
    {
        (AdventureMain.Instance.playerInterfaces.first.weather as WeatherSimulation).StartRaining(storyItem.floatValue);
    }
    #endregion
}
