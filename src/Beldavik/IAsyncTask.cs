namespace Beldavik
{
	/// <summary>
	/// An operation that finishes later; AsyncTask implements it.
	/// </summary>
	public interface IAsyncTask
	{
	}
}
