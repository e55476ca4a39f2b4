/*
 * Loads URL scheme forwarding entries from "URLSchemeFwdTable" into a static dictionary keyed by
 * the parsed numeric mID, and returns an entry by that ID or null. Load must run before GetData or
 * Count sees any data.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;


// ==================================================
/// <summary>
/// URLスキーム-期間限定プラグラム用
/// </summary>
// ==================================================
public class URLSchemeFwdLibrary : MonoBehaviour
{
	/// <summary>
	/// データ構造体
	/// </summary>
	public class URLSchemeFwdData
	{
		public int		 id;
		public string	 scheme;
		public string	 host;
		public string	 popupId;
		public string	 iTunesURL;
		public string	 googlePlayURL;
		public string	 packageName;
	}
	
	public static Dictionary<int, URLSchemeFwdData>	dataList =
			new Dictionary<int, URLSchemeFwdData>();
	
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
		Hashtable table = BriterenDataTableManager.Instance.GetTable("URLSchemeFwdTable");
		
		// データの追加
		foreach( string key in table.Keys)
		{
			Hashtable row = (Hashtable)table[key];
			URLSchemeFwdData newData = new URLSchemeFwdData();
			
			// The integer mID, not the table's own row key, becomes the dictionary key, so two
			// rows with the same mID make Add throw.
			newData.id 		 	 = int.Parse(row["mID"].ToString());
			// scheme comes from the mSchemeAndroid column; no other scheme column is read, while
			// both store URLs and the package name are kept.
			newData.scheme 		 = row["mSchemeAndroid"].ToString();
			newData.host 		 = row["mHost"].ToString();
			newData.popupId 	 = row["mPopId"].ToString();
			newData.iTunesURL	 = row["mItunes"].ToString();
			newData.googlePlayURL = row["mGooglePlay"].ToString();
			newData.packageName	 = row["mPackageName"].ToString();
			
			dataList.Add(newData.id, newData);
		}
	}
	
	/// <summary>
	/// データの取得
	/// </summary>
	public static URLSchemeFwdData GetData(int curId)
	{
		// URLデータの取得
		if (dataList.ContainsKey(curId))
		{
			return dataList[curId];
		}
		
		return null;
	}
}
