/*
 * Reads the "ShopTable" rows from the data table manager into static lookups of shops by key and
 * of selected menu items by item id, and counts shops per industry type, with event-floor shops
 * counted separately. Load must run on an instance before the static getters return anything but
 * placeholder "none" objects. Reset empties both dictionaries and both counters, so a second Load
 * does not hit duplicate keys in Dictionary.Add.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// ショップテーブルのprefix(フロアID)
/// </summary>
public struct FloorIdPrefix
{
	public static readonly string Food		= "food";
	public static readonly string Entertain	= "enter";
	public static readonly string Service	= "service";
	public static readonly string Retail	= "retail";
	public static readonly string Residential	= "residential";
}

/// <summary>
/// ショップテーブルクラス
/// </summary>
public class ShopLibrary : MonoBehaviour
{
	#region 変数・プロパティ
	/// <summary>
	/// ショップテーブルデータ
	/// </summary>
	public static Dictionary<string, ShopData> dataList = 
		new Dictionary<string, ShopData>();
	
	/// <summary>
	/// Holds only the fourth item of each shop whose stock is above zero, keyed by its item id; the
	/// same item id in two shops makes Add throw.
	/// </summary>
	public static Dictionary<string, ItemData> cmList = new Dictionary<string, ItemData>();
	
	public TextAsset table;
	
	/// <summary>
	/// 産業タイプ別最大数
	/// </summary>
	private static int[] mFloorTypeMax = new int[5];

	/// <summary>
	/// Indexed by industry type 0 to 4 like mFloorTypeMax, but counts only shops whose key starts
	/// with "event".
	/// </summary>
	private static int[] mEventFloorTypeMax = new int[5];

	/// <summary>
	/// ショップテーブルのデータ数を返す
	/// </summary>
	public static int Count {
		get { return dataList.Count; }
	}
	#endregion
	
	/// <summary>
	/// テーブル読み込み
	/// </summary>
	public void Load()
	{		
		Hashtable table = BriterenDataTableManager.Instance.GetTable("ShopTable");
		
		foreach( string key in table.Keys)
		{
			Hashtable data = (Hashtable)table[key];
			ShopData newShopData = new ShopData(key);
			
			newShopData.nameJp = data["mTextJ"].ToString();
			newShopData.nameEn = data["mTextE"].ToString();
			newShopData.nameJp2 = data["mTextJ2"].ToString();
			newShopData.nameEn2 = data["mTextE2"].ToString();
			// Unboxing the stored object with (int) throws InvalidCastException if the table holds
			// any other type for this field.
			newShopData.threshold = (int)data["mThreshold"];
			
			for (int i = 0; i < 4; i++)
			{
				int no = i + 1;
				int stock = (int)data["mStock" + no];
				
				string item_e = string.Empty;
				
				// mItemEが無ければ空文字とする
				if (data.ContainsKey("mItemE"+no)) {
					item_e = data[("mItemE" + no)].ToString();
				}

				newShopData.SetItemData(i,
										data["mItemID" + no].ToString(), 
										data["mItemJ" + no].ToString(),
										item_e,
										item_e,
										stock);
				
				// クレイジーメニューの登録
				if (i == 3 && stock > 0)
				{
					cmList.Add(data["mItemID" + no].ToString(), newShopData.GetItemData(i));
				}
			}
			
			newShopData.spriteCollectionName = data["mCollection"].ToString();
			
			bool eventFloor = false;
			
			// The key prefix alone decides the event-floor status, which picks the counter below
			// and the isDelete value.
			if (key.StartsWith("event"))
			{
				eventFloor = true;
			}
			
			bool countable = true;
			
			newShopData.IndustryType = (int)data["mIndustryType"];
			
			// A type outside 0 to 4 gets no color, is logged by key and is kept out of both
			// counters, which also keeps the array index in range.
			switch(newShopData.IndustryType)
			{
				case 0:
					newShopData.IndustryColor = (Color)Constants.IndustryColor.Residential;
					break;
				case 1:
					newShopData.IndustryColor = (Color)Constants.IndustryColor.Food;
					break;
				case 2:
					newShopData.IndustryColor = (Color)Constants.IndustryColor.Entertainment;
					break;
				case 3:
					newShopData.IndustryColor = (Color)Constants.IndustryColor.Service;
					break;
				case 4:
					newShopData.IndustryColor = (Color)Constants.IndustryColor.Retail;
					break;
				default:
					countable = false;
					Debug.Log(key);
					break;
			}
			
			if (countable)
			{
				if (eventFloor)
				{
					mEventFloorTypeMax[newShopData.IndustryType]++;
				}
				else
				{
					mFloorTypeMax[newShopData.IndustryType]++;
				}
			}
			
			if (eventFloor)
			{
				newShopData.isDelete = false;
			}
			else
			{
				newShopData.isDelete = true;
			}
			
			// A repeated id makes Add throw and stops the rest of the load.
			dataList.Add(newShopData.id, newShopData);
		}
	}
	
	/// <summary>
	/// ショップテーブルから情報の取得
	/// </summary>
	/// <param name="id">店のID</param>
	public static ShopData GetData(string id)
	{
		if (dataList.ContainsKey(id))
		{
			return dataList[id];
		}
		
		// A new placeholder is made on each miss, so callers never get null, but changes to it are
		// not kept in dataList.
		return new ShopData("none");
	}
	
	/// <summary>
	/// 産業タイプ別最大数の取得
	/// </summary>
	/// <returns>数</returns>
	/// <param name="targetType">Target type.</param>
	public static int GetFloorTypeMax(int targetType, bool isEventFloor = false)
	{
		if (isEventFloor) {
			// The event total includes regular shops: 3 regular and 2 event shops of type 1 give 5
			// here and 3 without the flag.
			return mFloorTypeMax[targetType] + mEventFloorTypeMax[targetType];
		} else {
			return mFloorTypeMax[targetType];
					
		}
	}
	
	/// <summary>
	/// メニュー名からショップテーブルから情報の取得
	/// </summary>
	/// <param name="cmId">クレイジーメニュー名ID</param>
	public static ShopData GetDataForCrazyMenuName(string cmId)
	{
		if (cmList.ContainsKey(cmId))
		{
			// The item's ShopId goes through GetData, so a shop missing from dataList still yields
			// the "none" placeholder.
			return GetData(cmList[cmId].ShopId);
		}
		
		return new ShopData("none");
	}
	
	/// <summary>
	/// メニュー名からショップテーブルから情報の取得
	/// </summary>
	/// <param name="cmId">クレイジーメニュー名ID</param>
	public static ItemData GetCrazyMenu(string cmId)
	{
		if (cmList.ContainsKey(cmId))
		{
			return cmList[cmId];
		}
		
		return new ItemData("none");
	}
	
	/// <summary>
	/// テーブルリセット
	/// </summary>
	public static void Reset()
	{
		dataList.Clear();
		cmList.Clear();
		
		for (int i = 0; i < 5; i++)
		{
			mFloorTypeMax[i] = 0;
			mEventFloorTypeMax[i] = 0;
		}
	}
}
