/*
 * Loads URL scheme entries from "URLSchemeTable" into a static dictionary keyed by the parsed mID.
 * Each entry carries a jewel reward, Japanese, English and Korean texts, an avatar part, and a
 * scheme plus host. Lookups go by ID or by host name, and both return null when nothing matches.
 * Load must run first.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;


// ==================================================
/// <summary>
/// URLスキーム用
/// </summary>
// ==================================================
public class URLSchemeLibrary : MonoBehaviour
{
	/// <summary>
	/// データリスト
	/// </summary>
	public static Dictionary<int, URLSchemeData>	dataList =
			new Dictionary<int, URLSchemeData>();
	
	/// <summary>
	/// テーブルのデータ数を返す
	/// </summary>
	public static int Count {
		get { return dataList.Count; }
	}
	
	/// <summary>
	/// テーブル読み込み
	/// </summary>
	public void Load()
	{		
		Hashtable table = BriterenDataTableManager.Instance.GetTable("URLSchemeTable");
		
		// データの追加
		foreach( string key in table.Keys)
		{
			Hashtable row = (Hashtable)table[key];
			URLSchemeData newData = new URLSchemeData();
			
			newData.Id 		 	 = int.Parse(row["mID"].ToString());
			newData.Jewel 		 = int.Parse(row["mJewel"].ToString());
			newData.TitleJp 	 = row["mTitleJ"].ToString();
			newData.MsgJp 		 = row["mTextJ"].ToString();
			newData.TitleEn		 = row["mTitleE"].ToString();
			newData.MsgEn		 = row["mTextE"].ToString();
			// The Korean columns are read unconditionally here, so a row without mTitleK or mTextK
			// makes the Hashtable indexer return null and ToString throw NullReferenceException.
			newData.TitleKr		 = row["mTitleK"].ToString();
			newData.MsgKr		 = row["mTextK"].ToString();
			newData.AvatarPart	 = row["mAvatarPart"].ToString();
			newData.URLScheme	 = row["mScheme"].ToString();
			newData.HostName	 = row["mHost"].ToString();
			
			dataList.Add(newData.Id, newData);
		}
	}
	
	/// <summary>
	/// データの取得
	/// </summary>
	public static URLSchemeData GetData(int curId)
	{
		// URLデータの取得
		if (dataList.ContainsKey(curId))
		{
			return dataList[curId];
		}
		
		return null;
	}
	
	/// <summary>
	/// データの取得（ホスト名で検索）
	/// </summary>
	public static URLSchemeData GetDataWithHost(string hostName)
	{
		if (dataList.Count > 0)
		{
			// Returns the first entry whose HostName equals hostName by ordinal, case-sensitive
			// comparison. If several entries share a host, which one is returned depends on the
			// dictionary's enumeration order.
			foreach(int id in dataList.Keys) {
				
				if (dataList[id].HostName == hostName) {
					return dataList[id];
				}	
			}
		}
		
		return null;
	}
}
