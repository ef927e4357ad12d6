namespace Beldavik
{
	/// <summary>
	/// A billing request that finishes when the store answers. Success tells how it went, and Error
	/// holds the store's message when it failed.
	/// </summary>
	public class GooglePlayTask : AsyncTask
	{
		public bool Success { get; set; }

		public string Error { get; set; }
	}
}
