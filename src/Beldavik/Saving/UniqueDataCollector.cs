/*
 * Base class for save data collectors that carry a UniqueID. Subclasses supply Collect and
 * Restore, while Awake and OnDestroy connect each instance to SaveSystem. On Awake, the base class
 * settles the ID with the registry before SaveSystem.Register runs. On OnDestroy, the instance
 * leaves the registry first and then SaveSystem.
 */
using UnityEngine;

namespace Beldavik.Saving
{
    public abstract class UniqueDataCollector : UniqueID, ISaveDataCollector
    {
        #region ISaveDataCollector Implementation

        /// <see cref="ISaveDataCollector.Collect(SaveState, SavePass)"/>
        public abstract void Collect(SaveState saveState, SavePass savePass);

        /// <see cref="ISaveDataCollector.Restore(SaveState)"/>
        public abstract void Restore(SaveState saveState);

        #endregion

        #region Unity Messages

        protected override void Awake()
        {
            base.Awake();
            SaveSystem.Register(this);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            SaveSystem.Unregister(this);
        }

        #endregion
    }
}
