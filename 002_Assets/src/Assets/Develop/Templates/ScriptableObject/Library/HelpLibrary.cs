/*
 * Reads every record of the "HelpTable" data table into the static dataList as a PopUpData with
 * title, text and icon, keyed by the record's mID parsed as an int; ClearHelpList empties the
 * list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// ヘルプ項目 (HelpTable): ヘルプIDごとのタイトルと本文 (LanguageTable のキー)
public class HelpLibrary : MonoBehaviour
{
	public static Dictionary<int, PopUpData> dataList = new Dictionary<int, PopUpData>();

	public void Load()
	{
		Hashtable table = BriterenDataTableManager.Instance.GetTable("HelpTable");
		foreach (Hashtable record in table.Values)
		{
			PopUpData data = new PopUpData();
			data.Title = record["mTitle"].ToString();
			data.Text = record["mText"].ToString();
			data.Icon = record["mIcon"].ToString();
			// Dictionary.Add throws on an id that is already present, so a second Load must come
			// after ClearHelpList.
			dataList.Add(int.Parse(record["mID"].ToString()), data);
		}
	}

	public static void ClearHelpList()
	{
		dataList.Clear();
	}
}
