/*
 * Loads popup definitions from the "PopUpTable" data table into a static dictionary keyed by each
 * row's mID, and serves lookups by that key. Load must run on an instance before the static
 * GetData can find anything, and GetData returns null for an unknown key.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 警告ポップアップの構造体
/// </summary>
public class PopUpLibrary : MonoBehaviour
{
	public static class PopUpConst { public const int BackButtonMode_NoAction = 0; }
	/// <summary>
	/// 構造体リスト
	/// </summary>
	public	 static	Dictionary<string, PopUpData>	dataList 					= new Dictionary<string, PopUpData>();
	
	/// <summary>
	/// 初期化
	/// </summary>
	public void Load()
	{
		Hashtable table = BriterenDataTableManager.Instance.GetTable("PopUpTable");
		// データの追加
		foreach( Hashtable data in table.Values)
		{
			PopUpData newdata = new PopUpData();
			string id = data["mID"].ToString();
			
			newdata.Title 				= data["mTitle"].ToString();
			newdata.Text				= data["mText"].ToString();
			newdata.Icon				= data["mIcon"].ToString();
			
			// Dictionary.Add throws on an mID that is already present, including when Load runs a
			// second time without the dictionary being cleared.
			dataList.Add(id, newdata);
		}
	}
	
	/// <summary>
	/// データの取得
	/// </summary>
	/// <param name="key">Key.</param>
	public static PopUpData GetData(string key)
	{
		// ポップアップデータの取得
		if(dataList.ContainsKey(key))
		{
			return dataList[key];
		}
		
		return null;
	}
}
