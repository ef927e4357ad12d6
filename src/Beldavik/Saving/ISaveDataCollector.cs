namespace Beldavik.Saving
{
    /// <summary>
    /// Something that puts its part of the game's state into a SaveState and takes it back. It
    /// registers itself with the SaveSystem while it exists.
    /// </summary>
    public interface ISaveDataCollector
    {
        void Collect(SaveState saveState, SavePass savePass);
        void Restore(SaveState saveState);
    }
}
