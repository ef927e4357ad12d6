using UnityEngine;

namespace Beldavik.Saving
{
    /// <summary>
    /// Saves the state of a component that can't save itself (an engine component such as a
    /// Transform). The class names the component type it serves with CustomSerializer.
    /// </summary>
    public interface IComponentSerializer
    {
        ComponentStorage Save(Component component, SavePass savePass);
        void Load(Component component, ComponentStorage saveData);
    }
}
