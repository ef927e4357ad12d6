using UnityEngine;

public static class ComponentExtensions
{
    /// <summary>
    /// The component's first T on the same GameObject, added when there is none.
    /// </summary>
    public static T GetOrAddComponent<T>(this Component component) where T : Component
    {
        T result = component.GetComponent<T>();
        if (result == null)
            result = component.gameObject.AddComponent<T>();
        return result;
    }
}
