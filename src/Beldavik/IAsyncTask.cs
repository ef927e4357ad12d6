using UnityEngine.Events;

namespace Beldavik
{
	/// <summary>
	/// An operation that finishes later; AsyncTask implements it.
	/// </summary>
	public interface IAsyncTask
	{
		/// <summary>
		/// Is the operation running?
		/// </summary>
		bool IsRunning { get; }

		/// <summary>
		/// Occurs when task is done.
		/// </summary>
		event UnityAction<IAsyncTask> Finished;
	}
}
