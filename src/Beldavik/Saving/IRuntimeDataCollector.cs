using UnityEngine.Events;

namespace Beldavik.Saving
{
    /// <summary>
    /// An object spawned during play: it is spawned again from the resource named by ResourceID
    /// when its scene is restored, and tells when it is destroyed.
    /// </summary>
    public interface IRuntimeDataCollector
    {
        string ResourceID { get; }
        event UnityAction<RuntimeDataCollector> Destroyed;
    }
}
