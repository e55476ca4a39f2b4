/*
 * Base record for a shop-listed avatar part, holding its ID, names in three languages, gender,
 * price, sale type, list position and ownership flag. The part type can only be set through Init,
 * and its PARTS_TYPE values (1 head, 2 body, 3 decoration, 4 weapon) are the ones
 * AvatarData.SetupParts switches on. GetName picks the name for the current language, falling back
 * to English.
 */
using UnityEngine;

public class AvatarPartsData
{
	public static class PARTS_TYPE { public const int eHEAD = 1, eBODY = 2, eDECO = 3, eWEAPON = 4; }
	public static class SALE_TYPE { public const int eBASIC = 0, ePUKAPUKA = 1; }
	protected int type;
	protected string key;
	protected string nameEn;
	protected string nameJp;
	protected string nameKr;
	protected int gender;
	protected int price;
	public bool isBuy;
	public int saleType;
	public int listNo;

	public AvatarPartsData()
	{
		// Type 0 matches no PARTS_TYPE value until Init runs.
		type = 0;
		key = string.Empty; 
		nameEn = string.Empty;
		nameJp = string.Empty;
		nameKr = string.Empty;
		gender = 0;
		price = 0;
		isBuy = false;
		saleType = 0;
	}

	public int PartsType
	{
		get { return type; }
	}

	public string Id
	{
		set{ key = value; }
		get{ return key; }
	}
	public string NameEn
	{
		set{ nameEn = value; }
		get{ return nameEn; }
	}
	public string NameJp
	{
		set{ nameJp = value; }
		get{ return nameJp; }
	}
	public string NameKr
	{
		set{ nameKr = value; }
		get{ return nameKr; }
	}
	public int Gender
	{
		set{ gender = value; }
		get{ return gender; }
	}
	public int Price
	{
		set{ price = value; }
		get{ return price; }
	}

	public bool IsBuy
	{
		set{ isBuy = value; }
		get{ return isBuy; }
	}
	public int SaleType
	{
		set{ saleType = value; }
		get{ return saleType; }
	}
	public int ListNo
	{
		set{ listNo = value; }
		get{ return listNo; }
	}

	public void Init(int _type)
	{
		type = _type;
		
		// 無料
		if (price == 0 && saleType == 0)
		{
			isBuy = true;
		}
		else
		{
			isBuy = false;
		}
	}

	public string GetName()
	{
		if(LibraryManager.IsJapaneseLanguage())
		{
			return nameJp;
		}
		else if(LibraryManager.IsKoreanLanguage())
		{
			return nameKr;
		}
		
		return nameEn; 
	}
}
