/*
 * Loads "PetTowerDataTable" into PetTowerData objects keyed by row key. It derives each tower's
 * grade, maximum floor count and attribute from raw cells through the two private converters.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ペット塔データをIdから検索するテーブルを生成する
/// </summary>
public class PetTowerLibrary : MonoBehaviour {

    public static Dictionary<string, PetTowerData> dataList = new Dictionary<string, PetTowerData>();

    public void Load() {
        Hashtable table = BriterenDataTableManager.Instance.GetTable("PetTowerDataTable");

        foreach (string record in table.Keys)
        {
            Hashtable recordData = (Hashtable)table[record];
            PetTowerData data = new PetTowerData();

            data.TowerId = record;
            // mTowerRank is 1-based while the enum is cast from a 0-based integer, so rank 1
            // becomes enum value 0.
            data.Grade = (Constants.ERaidTowerGrade)((int)recordData["mTowerRank"] - 1);
            data.NameJ = recordData["mTextJ"].ToString();
            data.NameE = recordData["mTextE"].ToString();
            // Must follow the Grade assignment, since the floor limit is looked up from it.
            data.FloorNumMax = GetFloorNumMaxByGrade(data.Grade);
            data.FloorEnemyCount = (int)recordData["mFloorEnemyCount"];
            data.Food = (int)recordData["mFood"];
            data.Enter = (int)recordData["mEnter"];
            data.Service = (int)recordData["mService"];
            data.Retail = (int)recordData["mRetail"];
            data.Skill = (int)recordData["mSkill"];
            data.Heal = (int)recordData["mHeal"];
            data.Image = recordData["mImage"].ToString();
            data.Attribute = ConvAlignToAttr(recordData["mAlignment"].ToString());

            data.BossId = recordData["mBoss"].ToString();
            data.Reward = (int)recordData["mReward"];

            dataList.Add(record, data);
        }
    }

    /// <summary>
    /// Returns null without logging when the key is unknown.
    /// </summary>
    public static PetTowerData GetData(string key) {
        if (dataList.ContainsKey(key))
        {
            return dataList[key];
        }
        return null;
    }

    /// <summary>
    /// The string match is exact and case-sensitive. "Retail", any other text such as "food", and
    /// an empty cell all give eRetail.
    /// </summary>
    private static Constants.EAbilityType ConvAlignToAttr(string alignment)
    {
        switch (alignment)
        {
            case "Food":
                return Constants.EAbilityType.eFood;
            case "Enter":
                return Constants.EAbilityType.eEntertainment;
            case "Service":
                return Constants.EAbilityType.eService;
            case "Retail":
            default:
                return Constants.EAbilityType.eRetail;
        }
    }

    /// <summary>
    /// Each listed grade reads its own slot 0-3 of Constants.Raid.TowerFloorNumMax. Any grade value
    /// outside the four cases gives -1 as FloorNumMax.
    /// </summary>
    private static int GetFloorNumMaxByGrade(Constants.ERaidTowerGrade grade)
    {
        switch (grade)
        {
            case Constants.ERaidTowerGrade.eLow:
                return Constants.Raid.TowerFloorNumMax[0];

            case Constants.ERaidTowerGrade.eMiddle:
                return Constants.Raid.TowerFloorNumMax[1];

            case Constants.ERaidTowerGrade.eHigh:
                return Constants.Raid.TowerFloorNumMax[2];

            case Constants.ERaidTowerGrade.eBabel:
                return Constants.Raid.TowerFloorNumMax[3];
        }
        return -1;
    }
}
