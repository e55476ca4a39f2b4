/*
 * Builds the avatar lookups from four tables held by BriterenDataTableManager. Load turns each row
 * of the body, head and equipment tables into parts data, with the shared fields set by
 * SetPartsData, turns each name row into an AvatarName, and counts names per leading digit in
 * NameRange. All lookups are static dictionaries keyed by the row's mID text. Load must run after
 * the tables have loaded, and Reset must clear everything before a second Load, since Add throws
 * on a repeated id.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

// アバターの体・頭・装備 (AvatarBodyTable, AvatarHeadTable, AvatarEquipmentTable) と名前 (AvatarNameTable)
public class AvatarLibrary : MonoBehaviour
{
	public static Dictionary<string, AvatarBodyData> dataList = new Dictionary<string, AvatarBodyData>();
	public static Dictionary<string, AvatarHeadData> headDataList = new Dictionary<string, AvatarHeadData>();
	public static Dictionary<string, AvatarEquipmentData> equipmentDataList = new Dictionary<string, AvatarEquipmentData>();
	private static Dictionary<string, AvatarName> nameList = new Dictionary<string, AvatarName>();

	// 名前IDの千の位ごとの数 (0:女性の姓 1:男性の姓 2:男性の名 3:女性の名 4:その他の名). ID は千の位+連番
	public static int[] NameRange = new int[5];

	public void Load()
	{
		foreach (Hashtable record in BriterenDataTableManager.Instance.GetTable("AvatarBodyTable").Values)
		{
			AvatarBodyData data = new AvatarBodyData();
			SetPartsData(data, record);
			data.BodyId = record["mBody"].ToString();
			data.BodyId2 = record["mBody2"].ToString();
			data.BodyIdReverse = record["mBodyR"].ToString();
			data.LeftArmId = record["mArmL"].ToString();
			data.LeftArmId2 = record["mArmL2"].ToString();
			data.RightArmId = record["mArmR"].ToString();
			data.RightArmId2 = record["mArmR2"].ToString();
			data.LeftLegId = record["mLegL"].ToString();
			data.LeftLegId2 = record["mLegL2"].ToString();
			data.RightLegId = record["mLegR"].ToString();
			data.RightLegId2 = record["mLegR2"].ToString();
			data.DefaultColor = ReadColor(record);
			data.IsBody2SkinColor = (int)record["mSkin"];
			dataList.Add(data.Id, data);
		}

		foreach (Hashtable record in BriterenDataTableManager.Instance.GetTable("AvatarHeadTable").Values)
		{
			AvatarHeadData data = new AvatarHeadData();
			SetPartsData(data, record);
			data.RGBColor = ReadColor(record);
			headDataList.Add(data.Id, data);
		}

		foreach (Hashtable record in BriterenDataTableManager.Instance.GetTable("AvatarEquipmentTable").Values)
		{
			AvatarEquipmentData data = new AvatarEquipmentData();
			SetPartsData(data, record);
			data.Attach = (int)record["mAttach"];
			data.IdReverse = record["mIdR"].ToString();
			// Convert.ToSingle accepts an int or a double cell, so coordinates may be whole or
			// fractional; z is always 0.
			data.Coordinate = new Vector3(Convert.ToSingle(record["mX"]), Convert.ToSingle(record["mY"]), 0.0f);
			equipmentDataList.Add(data.Id, data);
		}

		foreach (Hashtable record in BriterenDataTableManager.Instance.GetTable("AvatarNameTable").Values)
		{
			AvatarName name = new AvatarName();
			name.NameId = record["mID"].ToString();
			name.NameJPN = record["mNameJ"].ToString();
			name.NameENG = record["mNameE"].ToString();
			name.NameKOR = record["mNameK"].ToString();
			name.NameCul = record["mCul"].ToString();
			nameList.Add(name.NameId, name);
			// The first character of the id picks the counter: id 2015 adds one to NameRange[2].
			// An id starting with anything but 0..4 falls outside the array and throws.
			NameRange[name.NameId[0] - '0']++;
		}
	}

	/// <summary>
	/// Every column is required; the (int) casts need the decoder's boxed int, so a cell written as
	/// 1.0 or as text makes the cast throw.
	/// </summary>
	private static void SetPartsData(AvatarPartsData data, Hashtable record)
	{
		data.Id = record["mID"].ToString();
		data.NameJp = record["mNameJ"].ToString();
		data.NameEn = record["mNameE"].ToString();
		data.NameKr = record["mNameK"].ToString();
		data.Gender = (int)record["mSex"];
		data.Price = (int)record["mPrice"];
		data.SaleType = (int)record["mSaleType"];
		data.ListNo = (int)record["mListNo"];
	}

	private static Color32 ReadColor(Hashtable record)
	{
		// Channels are expected in 0..255, since the byte cast keeps only the low eight bits;
		// alpha is always 255.
		return new Color32((byte)(int)record["mR"], (byte)(int)record["mG"], (byte)(int)record["mB"], 255);
	}

	public static AvatarBodyData GetAvatarData(string id)
	{
		AvatarBodyData data;
		// An unknown id leaves data null, and that null is returned.
		dataList.TryGetValue(id, out data);
		return data;
	}

	public static AvatarHeadData GetAvatarHeadData(string id)
	{
		AvatarHeadData data;
		headDataList.TryGetValue(id, out data);
		return data;
	}

	public static AvatarEquipmentData GetAvatarEquipmentData(string id)
	{
		AvatarEquipmentData data;
		equipmentDataList.TryGetValue(id, out data);
		return data;
	}

	public static AvatarName GetAvatarName(string id)
	{
		AvatarName name;
		nameList.TryGetValue(id, out name);
		return name;
	}

	/// <summary>
	/// Clears the static data shared by all instances, including the name counts.
	/// </summary>
	public static void Reset()
	{
		dataList.Clear();
		headDataList.Clear();
		equipmentDataList.Clear();
		nameList.Clear();
		NameRange = new int[5];
	}
}
