using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// ヘルプ項目 (HelpTable): タイトルと本文は LanguageTable のキー
public class HelpLibrary : MonoBehaviour
{
	public static Dictionary<string, PopUpData> dataList = new Dictionary<string, PopUpData>();

	public void Load()
	{
		Hashtable table = BriterenDataTableManager.Instance.GetTable("HelpTable");
		foreach (Hashtable record in table.Values)
		{
			PopUpData data = new PopUpData();
			data.Title = record["mTitle"].ToString();
			data.Text = record["mText"].ToString();
			data.Icon = record["mIcon"].ToString();
			dataList.Add(record["mID"].ToString(), data);
		}
	}

	public static void ClearHelpList()
	{
		dataList.Clear();
	}
}
