using UnityEngine;
using UnityEngine.Events;

namespace Beldavik
{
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
