/*
 * Keeps the localized text rows of "LanguageTable" in a static dictionary keyed by lowercased mID.
 * It returns the Japanese, Korean or English text for a key or for an enumeration position.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LanguageLibrary : MonoBehaviour {
	public class LanguageData {
		public string jp;
		public string en;
		public string kr;
	}
	public static Dictionary<string, LanguageData> dataList = new Dictionary<string, LanguageData> ();
	
	public void Load() {

        Hashtable table = BriterenDataTableManager.Instance.GetTable("LanguageTable");

		foreach ( Hashtable record in table.Values ) {
			LanguageData data = new LanguageData ();
            data.jp = record["mTextJ"].ToString();
            data.en = record["mTextE"].ToString();
            // mTextK is optional; without it kr stays null, and GetText returns null under the
            // Korean setting.
            if (record.ContainsKey("mTextK"))
            {
                data.kr = record["mTextK"].ToString();
            }
			
			string id = record["mID"].ToString();
			string newLower = id.ToLower();
			dataList.Add( newLower, data );
		}
		
	}
	
	static public string GetText( string key ) {
		
		// Both the stored ids and the lookup key are lowercased, so "Title_OK" and "title_ok" find
		// the same entry. A null key throws here.
		key = key.ToLower ();
        if (!dataList.ContainsKey(key))
        {
            return "Missing Key: " + key;
        }
		
		string text = string.Empty;
		
		// The language comes from LibraryManager.Instance.LanguageType here, while the index
		// overload below judges Japanese by the device language.
		if( LibraryManager.Instance.LanguageType == LibraryManager.LANGUAGE_TYPE.LT_JP ) {
			text = dataList[key].jp;
		}
		else if( LibraryManager.Instance.LanguageType == LibraryManager.LANGUAGE_TYPE.LT_KR ) {
			text = dataList[key].kr;
		}
		else {
			text = dataList[key].en;
		}
		
		return text;
	}

    /// <summary>
    /// 指定された列番号の国際言語リソースを取得する。
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    static public string GetText(int index)
    {
        string text = string.Empty;

        int count = 0;
        // Walks the values in the dictionary's enumeration order and stops at position index. A
        // negative or too large index returns an empty string.
        foreach (LanguageData data in dataList.Values)
        {
            if (data != null && index == count)
            {
                if (LibraryManager.IsJapaneseLanguage())
                {
                    text = data.jp;
                }
                else if (LibraryManager.IsKoreanLanguage())
                {
                    text = data.kr;
                }
                else
                {
                    text = data.en;
                }
                break;
            }
            count++;
        }

        return text;
    }
}
