using UnityEngine.Events;

namespace Beldavik.SceneManagement
{
    /// <summary>
    /// A scene load behind the loading screen. AboutToStart comes just before the game leaves the
    /// current scene, Started once the loading screen's scene is in, Finished when the target
    /// scene is ready (or the load failed).
    /// </summary>
    public interface ILoadingOperation
    {
        event UnityAction<ILoadingOperation> AboutToStart;
        event UnityAction<ILoadingOperation> Started;
        event UnityAction<ILoadingOperation> Finished;

        bool IsRunning { get; }
        bool Success { get; }
    }
}
