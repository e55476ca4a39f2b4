/*
 * Loads tutorial steps from "TutorialDataTable" into a static dictionary keyed by each row's
 * mDataKey string, and looks them up either by that key or by the numeric mID. Load must run
 * before the static accessors are used. Both GetData overloads return null when nothing matches,
 * and Count reflects how many rows were loaded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// チュートリアルテーブルクラス
/// </summary>
public class TutorialLibrary : MonoBehaviour
{
	#region 変数・プロパティ
	/// <summary>
	/// チュートリアルテーブルデータ
	/// </summary>
	public static Dictionary<string, TutorialData> dataList = 
		new Dictionary<string, TutorialData>();
	
	/// <summary>
	/// チュートリアルテーブルのデータ数を返す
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
		Hashtable table = BriterenDataTableManager.Instance.GetTable("TutorialDataTable");
		
		foreach( Hashtable data in table.Values)
		{
			TutorialData newData 	  	= new TutorialData();
										
			newData.Id				  	= int.Parse(data["mID"].ToString());
			newData.DataKey 		  	= data["mDataKey"].ToString();
			newData.PopUpKey		  	= data["mPopUpKey"].ToString();
			// These direct (int) casts only work when the table stores the value as a boxed int; a
			// string or any other numeric type throws InvalidCastException, unlike the int.Parse
			// used for mID.
			newData.Coin			  	= (int)data["mAddCoin"];
			newData.Jewel			  	= (int)data["mAddJewel"];
			newData.Once			  	= (int)data["mOnce"];
			newData.Open			  	= (int)data["mOpen"];
			Vector2 offset 				= Vector2.zero;
			offset.x 					= float.Parse(data["mOffsetX"].ToString());
			offset.y 					= float.Parse(data["mOffsetY"].ToString());
			newData.Offset			  	= offset;
			newData.Degree			  	= (int)data["mDegree"];
			newData.Next			  	= data["mNext"].ToString();
			string boardMessage		  	= data["mBoardMessage"].ToString();
			// The literal "none" in mBoardMessage marks a row with no board message, and it
			// becomes an empty string.
			if (boardMessage == "none")
			{
				newData.BoardMessage  	= string.Empty;
			}
			else
			{
				newData.BoardMessage  	= boardMessage;
			}
			
			// Rows are keyed by DataKey, not by Id, so two rows that share a DataKey throw here
			// even if their Ids differ.
			dataList.Add(newData.DataKey, newData);
		}
	}
	
	/// <summary>
	/// チュートリアテーブルから情報の取得
	/// </summary>
	/// <param name="id">チュートリアルのID</param>
	public static TutorialData GetData(int id)
	{
		TutorialData data = null;
		
		// This is a linear scan over all rows; with duplicate Ids, the first one met in the
		// dictionary's enumeration order is returned.
		foreach (TutorialData d in dataList.Values)
		{
			if (id == d.Id)
			{
				data = d;
				break;
			}
		}
		return data;
	}
	
	/// <summary>
	/// チュートリアテーブルから情報の取得
	/// </summary>
	/// <param name="key">チュートリアルのKey</param>
	public static TutorialData GetData(string key)
	{
		if (dataList.ContainsKey(key))
		{
			return dataList[key];
		}
		
		return null;
	}
}
