namespace Beldavik.Saving
{
    /// <summary>
    /// An object spawned during play: it is spawned again from its resource when its scene is restored.
    /// </summary>
    public interface IRuntimeDataCollector
    {
    }
}
