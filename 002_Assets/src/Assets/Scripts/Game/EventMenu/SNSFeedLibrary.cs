/*
 * Reads share-button texts and jewel rewards from "SNSFeedTable" into a static dictionary keyed by
 * the table's row keys. GetTextAndJewel then fills in the title and message for the current
 * language and returns the jewel count. Load must run before any lookup can succeed.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;


// ==================================================
/// <summary>
/// シェアボタンを押したときに出るテキストのライブラリ
/// </summary>
// ==================================================
public class SNSFeedLibrary : MonoBehaviour
{
	/// <summary>
	/// データ構造体
	/// </summary>
	public class SNSFeedData
	{
		public string	titleJ;		// タイトル（日本語）
		public string	titleE;		// タイトル（海外）
		public string	titleK;		// タイトル（韓国）
		public string	msgJ;		// メッセージ（日本語）
		public string	msgE;		// メッセージ（海外）
		public string	msgK;		// メッセージ（韓国）
		public int		jewel;		// 獲得可能宝石
	}
	
	/// <summary>
	/// データリスト
	/// </summary>
	public static Dictionary<string, SNSFeedData>	dataList =
			new Dictionary<string, SNSFeedData>();
	
	/// <summary>
	/// 読み込み
	/// </summary>
	public void Load()
	{
		Hashtable table = BriterenDataTableManager.Instance.GetTable("SNSFeedTable");
		int count = 0;
		
		// A missing table leaves the dictionary as it was, so lookups on an empty dictionary
		// return 0.
		if (table == null) {
			return;
		}
		
		// データの追加
		foreach( string key in table.Keys)
		{
			Hashtable row = (Hashtable)table[key];
			SNSFeedData newdata = new SNSFeedData();
			
			newdata.titleJ		 = row["mTitleJ"].ToString();
			newdata.titleE		 = row["mTitleE"].ToString();
			
			// The Korean columns are optional; when they are absent titleK and msgK stay null, and
			// a Korean-language lookup then hands back null strings.
			if (row.ContainsKey("mTitleK")) {
				newdata.titleK	 = row["mTitleK"].ToString();
			}
			
			newdata.msgJ		 = row["mTextJ"].ToString();
			newdata.msgE		 = row["mTextE"].ToString();
						
			if (row.ContainsKey("mTextK")) {
				newdata.msgK	 = row["mTextK"].ToString();
			}
			
			// int.Parse throws on a non-numeric mJewel, which stops the load part way with the
			// earlier rows already added.
			newdata.jewel		 = int.Parse(row["mJewel"].ToString());
			
			dataList.Add(key, newdata);
			
			count++;
		}
	}
	
	/// <summary>
	/// テキスト、宝石の取得
	/// </summary>
	public static int GetTextAndJewel(string idValue, ref string title, ref string msg)
	{
		int jewel = 0;
		
		// For an unknown id the ref arguments keep whatever the caller passed in, and the reward
		// is 0.
		if (!dataList.ContainsKey(idValue)) {
			return 0;
		}
			
		// Japanese is tested first, then Korean; every other language falls back to the E fields.
		if (LibraryManager.IsJapaneseLanguage()) {	// 日本語
			title 	= dataList[idValue].titleJ;
			msg 	= dataList[idValue].msgJ;
		} else if (LibraryManager.IsKoreanLanguage()) {	// 韓国語
			title 	= dataList[idValue].titleK;
			msg 	= dataList[idValue].msgK;
		} else {	// 海外
			title 	= dataList[idValue].titleE;
			msg 	= dataList[idValue].msgE;
		}
		
		jewel	= dataList[idValue].jewel;
		
		return jewel;
	}
}
