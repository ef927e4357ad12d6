using UnityEngine;
using UnityEngine.Events;

namespace Beldavik
{
	/// <summary>
	/// Can be yielded in a coroutine. keepWaiting stays true until Finish is called.
	/// </summary>
	public class AsyncTask : CustomYieldInstruction, IAsyncTask
	{
		/// <summary>
		/// Is the operation running?
		/// </summary>
		public bool IsRunning { get; protected set; }
		
		public override bool keepWaiting
		{
			get { return IsRunning; }
		}
		
		/// <summary>
		/// Occurs when task is done.
		/// </summary>
		public event UnityAction<IAsyncTask> Finished;
		
		public AsyncTask ()
		{
			IsRunning = true;
		}
		
		public void Finish ()
		{
			// The guard raises Finished at most once, and later Finish calls do nothing.
			if (IsRunning)
			{
				IsRunning = false;
				RaiseFinishedEvent ();
			}
		}
		
		protected void RaiseFinishedEvent ()
		{
			if (Finished != null)
			{
				Finished (this);
			}
		}
	}
}
