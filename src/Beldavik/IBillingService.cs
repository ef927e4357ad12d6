namespace Beldavik
{
	/// <summary>
	/// The store's billing: connects to it, buys and consumes products, and tells what is owned.
	/// </summary>
	public interface IBillingService
	{
	}
}
