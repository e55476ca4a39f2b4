/*
 * Loads three skill values per mID from "SkillsForShiftUser" into a static dictionary of int
 * arrays, and returns a row's array by ID, or null when the ID is unknown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// シフトユーザーの取得スキル
/// </summary>
public class ShiftUserSkillLibrary : MonoBehaviour
{
	public	 static	Dictionary<string, int[]>	dataList 					= new Dictionary<string, int[]>();
	
	public void Load()
	{
		Hashtable table = BriterenDataTableManager.Instance.GetTable("SkillsForShiftUser");
		
		foreach( Hashtable data in table.Values)
		{
			string id = data["mID"].ToString();
			
			// Each array holds skill0, skill1 and skill2 in that order. GetData returns this same
			// array instance, so a caller that writes into it changes the stored row.
			int[] _abilityCount = new int[3];
			_abilityCount[0] = int.Parse(data["skill0"].ToString());
			_abilityCount[1] = int.Parse(data["skill1"].ToString());
			_abilityCount[2] = int.Parse(data["skill2"].ToString());

			dataList.Add(id, _abilityCount);
		}
	}
	
	/// <summary>
	/// データの取得
	/// </summary>
	/// <returns>スキルの配列</returns>
	/// <param name="id">ID</param>
	public static int[] GetData(string id)
	{
		// スキルデータの取得
		if(dataList.ContainsKey(id))
		{
			return dataList[id];
		}
		
		return null;
	}
}
