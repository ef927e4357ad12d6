/*
 * Reports the progress of loading a save game. Callers can subscribe to its AboutToStart, Started
 * and Finished events or yield on it in a coroutine. The object starts out running, and whoever
 * drives the load calls OnAboutToStart, OnStart and finally OnFinish. keepWaiting follows
 * IsRunning, so a yielding coroutine resumes once OnFinish has run.
 */
using Beldavik.Saving;
using UnityEngine;
using UnityEngine.Events;

namespace Beldavik.SceneManagement
{
    public class SaveGameLoadingOperation : CustomYieldInstruction, ILoadingOperation
    {
        #region Constructors

        public SaveGameLoadingOperation(SaveGame saveGame)
        {
            IsRunning = true;
            Success = false;
            SaveGame = saveGame;
        }

        #endregion

        #region ILoadingOperation Implementation

        /// <see cref="ILoadingOperation.SaveGame"/>
        public SaveGame SaveGame
        {
            get;
            private set;
        }

        /// <see cref="ILoadingOperation.AboutToStart"/>
        public event UnityAction<ILoadingOperation> AboutToStart;

        /// <see cref="ILoadingOperation.Started"/>
        public event UnityAction<ILoadingOperation> Started;

        /// <see cref="ILoadingOperation.Finished"/>
        public event UnityAction<ILoadingOperation> Finished;

        /// <see cref="ILoadingOperation.IsRunning"/>
        public bool IsRunning
        {
            get;
            private set;
        }

        /// <see cref="ILoadingOperation.Success"/>
        public bool Success
        {
            get;
            private set;
        }

        #endregion

        #region Internal Functions

        /// <see cref="ILoadingOperation.OnAboutToStart()"/>
        public void OnAboutToStart()
        {
            if(AboutToStart != null)
            {
                AboutToStart(this);
            }
        }

        /// <see cref="ILoadingOperation.OnStart()"/>
        public void OnStart()
        {
            if(Started != null)
            {
                Started(this);
            }
        }

        /// <see cref="ILoadingOperation.OnFinish(bool)"/>
        public void OnFinish(bool success)
        {
            // Only the first call counts. Later calls neither change Success nor raise Finished
            // again.
            if(IsRunning)
            {
                IsRunning = false;
                // Success is set before Finished is raised, so handlers read the final result.
                Success = success;

                if(Finished != null)
                {
                    Finished(this);
                }
            }
        }

        #endregion

        #region Unity Messages

        /// <see cref="CustomYieldInstruction.keepWaiting"/>
        public override bool keepWaiting
        {
            // Unity keeps a coroutine suspended while this returns true.
            get { return IsRunning; }
        }

        #endregion
    }
}
