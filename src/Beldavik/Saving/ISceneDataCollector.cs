namespace Beldavik.Saving
{
    /// <summary>
    /// Collects the state of a set of objects, each through its GameObjectSerializer, into a
    /// RuntimeStorage, and restores it from one.
    /// </summary>
    public interface ISceneDataCollector
    {
    }
}
