using UnityEngine;

namespace Beldavik
{
	/// <summary>
	/// The store's ids of the products sold for real money, loaded from Resources
	/// "Data/online_product_id": the ranger and mage classes and three gem packs with their sizes.
	/// </summary>
	public class OnlineProductID : ScriptableObject
	{
		[SerializeField] private string m_rangerClassID;
		[SerializeField] private Sprite m_rangerClassIcon;
		[SerializeField] private string m_mageClassID;
		[SerializeField] private Sprite m_mageClassIcon;
		[SerializeField] private string m_smallGemPackID;
		[SerializeField] private int m_smallGemPackSize;
		[SerializeField] private Sprite m_smallGemPackIcon;
		[SerializeField] private string m_mediumGemPackID;
		[SerializeField] private int m_mediumGemPackSize;
		[SerializeField] private Sprite m_mediumGemPackIcon;
		[SerializeField] private string m_largeGemPackID;
		[SerializeField] private int m_largeGemPackSize;
		[SerializeField] private Sprite m_largeGemPackIcon;

		public string RangerClassID { get { return m_rangerClassID; } }

		public string MageClassID { get { return m_mageClassID; } }

		public string SmallGemPackID { get { return m_smallGemPackID; } }

		public int SmallGemPackSize { get { return m_smallGemPackSize; } }

		public string MediumGemPackID { get { return m_mediumGemPackID; } }

		public int MediumGemPackSize { get { return m_mediumGemPackSize; } }

		public string LargeGemPackID { get { return m_largeGemPackID; } }

		public int LargeGemPackSize { get { return m_largeGemPackSize; } }

		/// <summary>
		/// The product's icon, or null for an id that is not sold.
		/// </summary>
		public Sprite GetIconByID(string productID)
		{
			if (productID == m_rangerClassID)
			{
				return m_rangerClassIcon;
			}
			if (productID == m_mageClassID)
			{
				return m_mageClassIcon;
			}
			if (productID == m_smallGemPackID)
			{
				return m_smallGemPackIcon;
			}
			if (productID == m_mediumGemPackID)
			{
				return m_mediumGemPackIcon;
			}
			if (productID == m_largeGemPackID)
			{
				return m_largeGemPackIcon;
			}
			return null;
		}
	}
}
