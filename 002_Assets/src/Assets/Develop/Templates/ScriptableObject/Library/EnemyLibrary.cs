/*
 * Defines a boss enemy row and loads every row of EnemyTable into a static dictionary keyed by its
 * numeric id; GetData returns null for an unknown id. Load adds to what is already there, so a
 * repeated id throws.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

// ボス戦の敵 (EnemyTable)
public class EnemyData
{
	public int PrefabId;
	public int HitPoint;
	// 1フロアを進む秒数
	public float Speed;
	// チケット種別ごとのドロップ率
	public int[] TicketRate = new int[4];
	public int TicketMin;
	public int TicketMax;
	// 凶暴化するHPの割合(%)の範囲
	public int Anger;
	public int AngerR;
	public float AngerSpeedRate;
	// 業種ごとの弱点(%)
	public int Food;
	public int Entertainment;
	public int Service;
	public int Retail;
	// アイテム効果: ネットの減速秒数、ポットで落ちるフロア数、毒の秒数
	public float EffectNetTime;
	public int EffectPot;
	public float EffectPoisonTime;
	public string NameJp;
	public string NameEn;
	public string NameKr;

	/// <summary>
	/// Any language other than Japanese or Korean gets the English name.
	/// </summary>
	public string GetName()
	{
		if (LibraryManager.IsJapaneseLanguage())
		{
			return NameJp;
		}
		else if (LibraryManager.IsKoreanLanguage())
		{
			return NameKr;
		}
		return NameEn;
	}
}

public class EnemyLibrary : MonoBehaviour
{
	public static Dictionary<int, EnemyData> dataList = new Dictionary<int, EnemyData>();

	public void Load()
	{
		Hashtable table = BriterenDataTableManager.Instance.GetTable("EnemyTable");
		foreach (Hashtable record in table.Values)
		{
			EnemyData data = new EnemyData();
			// The id is parsed from the cell's text, so it may be stored as a number or as text.
			int id = int.Parse(record["mID"].ToString());
			data.NameJp = record["mTextJ"].ToString();
			data.NameEn = record["mTextE"].ToString();
			// Only the Korean name column is optional; without it the English name is used.
			data.NameKr = record.ContainsKey("mTextK") ? record["mTextK"].ToString() : data.NameEn;
			data.PrefabId = (int)record["mPrefabID"];
			data.HitPoint = (int)record["mHP"];
			// Float columns go through Convert.ToSingle and may be whole or fractional, while the
			// (int) columns must decode as int.
			data.Speed = Convert.ToSingle(record["mSpeed"]);
			// Columns mTicket1..mTicket4 fill TicketRate[0..3].
			for (int i = 0; i < 4; i++)
			{
				data.TicketRate[i] = (int)record["mTicket" + (i + 1)];
			}
			data.TicketMin = (int)record["mTicketMin"];
			data.TicketMax = (int)record["mTicketMax"];
			data.Anger = (int)record["mAnger"];
			data.AngerR = (int)record["mAngerR"];
			data.AngerSpeedRate = Convert.ToSingle(record["mAngerSpeed"]);
			data.Food = (int)record["mFood"];
			data.Entertainment = (int)record["mEnter"];
			data.Service = (int)record["mService"];
			data.Retail = (int)record["mRetail"];
			data.EffectNetTime = Convert.ToSingle(record["mNet"]);
			data.EffectPot = (int)record["mPot"];
			data.EffectPoisonTime = Convert.ToSingle(record["mPoison"]);
			dataList.Add(id, data);
		}
	}

	public static EnemyData GetData(int id)
	{
		if (dataList.ContainsKey(id))
		{
			return dataList[id];
		}
		return null;
	}
}
