using System.Collections.Generic;
using UnityEngine;

namespace Beldavik
{
	/// <summary>
	/// The store's billing: connects to it, buys and consumes products, and tells what is owned.
	/// A null task means the same kind of request is still running.
	/// </summary>
	public interface IBillingService
	{
		List<GoogleProductTemplate> Products { get; }

		GooglePlayTask Connect();

		void Disconnect();

		bool IsProductPurchased(string productID);

		bool IsProductNonConsumable(string productID);

		GooglePlayTask ClearInventory();

		GooglePlayTask PurchaseProduct(string productID);

		Sprite GetProductIcon(string productID);
	}
}
