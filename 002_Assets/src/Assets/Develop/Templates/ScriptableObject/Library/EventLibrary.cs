/*
 * Loads the floor events, each of which places a suspect and a target on a floor and pays a jewel
 * reward when solved. Load reads every record of BriterenDataTableManager's "EventTable" into an
 * EventData keyed by mID and adds it to the static dataList. Because dataList is static, every
 * EventLibrary component and every caller of the static getters sees the same entries. GetData
 * looks an event up by id. GetTypeData draws one event at random from those of a given industry.
 * Both return null when nothing matches.
 */
global using EventData = DataTable.EventData;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace DataTable
{
	// フロアイベント (EventTable): 不審者(Criminal)とターゲット(Target)の出し方と、解決時の宝石
	public class EventData
	{
		// この種別のミッション(MissionTable の mType)がフロアイベントの危機
		public const int TYPE_EVENT = (int)MissionData.TYPE.EMERGENCY;

		/// <summary>
		/// Key of the event in EventLibrary.dataList, taken from the record's mID.
		/// </summary>
		public string ID { get; set; }
		// イベント中のフロア (DB から復元する時)
		public int FloorSeq { get; set; }
		public int IndustryType { get; set; }

		// Constants.EventType (0:出さない)
		public int CriminalType { get; set; }
		public int CriminalGender { get; set; }
		// EAvatarDirection
		public int CriminalDir { get; set; }
		public string CriminalEquip { get; set; }
		public string CriminalAnim { get; set; }
		public Vector3 CriminalPos { get; set; }

		public int TargetType { get; set; }
		public int TargetGender { get; set; }
		public int TargetDir { get; set; }
		public string TargetEquip { get; set; }
		public string TargetAnim { get; set; }
		public Vector3 TargetPos { get; set; }

		public int GetJewel { get; set; }

		public string TextJ { get; set; }
		public string TextE { get; set; }
		public string TextK { get; set; }

		/// <summary>
		/// Picks the text for the current language: Japanese first, then Korean, and English for
		/// any other language.
		/// </summary>
		public string GetEventText()
		{
			if (LibraryManager.IsJapaneseLanguage())
			{
				return TextJ;
			}
			else if (LibraryManager.IsKoreanLanguage())
			{
				return TextK;
			}
			return TextE;
		}
	}
}

public class EventLibrary : MonoBehaviour
{
	/// <summary>
	/// Filled only by Load. Both getters read it, so they find nothing until Load has run.
	/// </summary>
	public static Dictionary<string, EventData> dataList = new Dictionary<string, EventData>();

	public void Load()
	{
		// Each value of the table is one record, itself a Hashtable of column name to boxed value.
		Hashtable table = BriterenDataTableManager.Instance.GetTable("EventTable");
		foreach (Hashtable record in table.Values)
		{
			EventData data = new EventData();
			data.ID = record["mID"].ToString();
			// Casting a boxed object with (int) only works when the table stored an int, so
			// another numeric type here throws InvalidCastException.
			data.IndustryType = (int)record["mIndustryType"];
			data.TextJ = record["mTextJ"].ToString();
			data.TextE = record["mTextE"].ToString();
			// A table without the mTextK column falls back to the English text, so GetEventText
			// never returns a missing Korean text for such rows.
			data.TextK = record.ContainsKey("mTextK") ? record["mTextK"].ToString() : data.TextE;
			data.GetJewel = (int)record["mJewel"];

			data.CriminalType = (int)record["mCriminalType"];
			data.CriminalGender = (int)record["mCriminalSex"];
			data.CriminalDir = (int)record["mCriminalDir"];
			data.CriminalEquip = record["mCriminalEquip"].ToString();
			data.CriminalAnim = record["mCriminalAnim"].ToString();
			// Convert.ToSingle takes any numeric or numeric-string value, unlike the (int) casts
			// above. Z is always 0.
			data.CriminalPos = new Vector3(Convert.ToSingle(record["mCriminalX"]), Convert.ToSingle(record["mCriminalY"]), 0.0f);

			data.TargetType = (int)record["mTargetType"];
			data.TargetGender = (int)record["mTargetSex"];
			data.TargetDir = (int)record["mTargetDir"];
			data.TargetEquip = record["mTargetEquip"].ToString();
			data.TargetAnim = record["mTargetAnim"].ToString();
			data.TargetPos = new Vector3(Convert.ToSingle(record["mTargetX"]), Convert.ToSingle(record["mTargetY"]), 0.0f);

			// Dictionary.Add throws on a key that is already present, so a repeated mID stops the
			// load at that record.
			dataList.Add(data.ID, data);
		}
	}

	public static EventData GetData(string id)
	{
		if (dataList.ContainsKey(id))
		{
			return dataList[id];
		}
		return null;
	}

	// 業種 (FloorData.IndustryType) のイベントを1つ抽選する
	public static EventData GetTypeData(int industryType)
	{
		List<EventData> list = new List<EventData>();
		foreach (EventData data in dataList.Values)
		{
			if (data.IndustryType == industryType)
			{
				list.Add(data);
			}
		}
		if (list.Count == 0)
		{
			return null;
		}
		// Random.Range with int bounds excludes the maximum. For example, with 3 matching events
		// the index is 0, 1 or 2, each equally likely.
		return list[UnityEngine.Random.Range(0, list.Count)];
	}
}
