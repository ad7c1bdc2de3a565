/*
 * Story node that stops the weather on the first player interface's weather simulation, using the
 * node's float field as the fade-out time.
 */
using TorvoLor.Adventure;
using TorvoLor.StoryCrafter;

[NodeContentAsFloatField("Fade Out")]
public class StopRaining : IStoryCrafterInstantAction
{
    #region IStoryCrafterAction implementation

    public void Execute(StoryPlayer player, StoryItem storyItem)
    {
        (AdventureMain.Instance.playerInterfaces.first.weather as WeatherSimulation).StopWeather(storyItem.floatValue);
    }
    #endregion
}
