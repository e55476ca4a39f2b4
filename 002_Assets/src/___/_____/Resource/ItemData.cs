/*
 * Holds one shop item's ID, cost and names in three languages. GetName returns the Japanese name
 * or the Korean name by LibraryManager's language checks, and the English name for any other
 * language.
 */
using UnityEngine;

// ショップの商品データ (ShopTable の mItemID/mItemJ/mItemE/mStock)
public class ItemData
{
	public string ShopId { get; private set; }
	public string Id { get; set; }
	public string NameJp { get; set; }
	public string NameEn { get; set; }
	public string NameKr { get; set; }
	public int Cost { get; set; }

	public ItemData(string shopId)
	{
		ShopId = shopId;
		Id = string.Empty;
		NameJp = string.Empty;
		NameEn = string.Empty;
		NameKr = string.Empty;
	}

	public string GetName()
	{
		if (LibraryManager.IsJapaneseLanguage())
		{
			return NameJp;
		}
		else if (LibraryManager.IsKoreanLanguage())
		{
			return NameKr;
		}
		return NameEn;
	}
}
