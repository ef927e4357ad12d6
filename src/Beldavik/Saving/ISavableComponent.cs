namespace Beldavik.Saving
{
    /// <summary>
    /// A component that saves its own state into a ComponentStorage and restores it from one.
    /// </summary>
    public interface ISavableComponent
    {
        ComponentStorage Save(SavePass savePass);
        void Load(ComponentStorage storage);
    }
}
