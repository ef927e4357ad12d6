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

	public class AsyncTask<V> : AsyncTask
	{
		/// <summary>
		/// The value.
		/// </summary>
		public V Value { get; set; }
		
		/// <summary>
		/// Initializes a new instance of the <see cref="AsyncTask{V}"/> class.
		/// </summary>
		public AsyncTask ()
		{
		}
		
		/// <summary>
		/// Finish task with value.
		/// </summary>
		/// <param name="value">Value.</param>
		public void Finish (V value)
		{
			// Shares the running flag with the base Finish, so whichever is called first wins.
			// Value is set before the event so handlers can read it.
			if (IsRunning)
			{
				IsRunning = false;
				Value = value;
				RaiseFinishedEvent ();
			}
		}
	}
}
