/*
 * Reads the "MonsterEggTable" rows into MonsterEggData objects and keeps them in a static
 * dictionary keyed by the row's mID text. Once Load has run, GetData can look eggs up by that
 * string from anywhere.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MonsterEggLibrary : MonoBehaviour
{
    #region Enum

    public enum EGG_FUNCTION_TYPE
    {
        EFT_NONE    = 0x00,
        EFT_QUARARIX = 0x01,
    }

    public enum EGG_COST_TYPE
    {
        ECT_COIN        = 0x00,
        ECT_JEWEL       = 0x01,
        ECT_TUTORIAL    = 0x02,
        ECT_JEWEL_COIN  = 0x03,
    }

    #endregion

    /// <summary>
    /// Set to the table's row count at the end of Load and stays 0 before that.
    /// </summary>
    public static int EggCount = 0;

    public static Dictionary<string, MonsterEggData> dataList = new Dictionary<string, MonsterEggData>();

    public void Load()
    {
        Hashtable table = BriterenDataTableManager.Instance.GetTable("MonsterEggTable");
        foreach (Hashtable record in table.Values)
        {

            MonsterEggData data = new MonsterEggData();

            // The key is the mID cell's text, and ID is int.Parse of the same text, so a
            // non-numeric mID throws here.
            string id = record["mID"].ToString();

            data.ID             = int.Parse(id);
            data.BirthMonsterID = (int)record["mBirthMonsterID"];
            data.Cost           = (int)record["mCost"];
            data.Cost2          = (int)record["mCost2"];            // 課金系複合タマゴ用：課金、コインの内のコイン
            data.CostType       = (int)record["mCostType"];
            data.FunctionType   = (int)record["mFunctionType"];
            data.TextureName    = record["mTextureName"].ToString();
            data.PrefabName     = record["mPrefabName"].ToString();
            data.NameJ          = record["mNameJ"].ToString();
            data.NameE          = record["mNameE"].ToString();
            data.NameK          = record["mNameK"].ToString();

            // Dictionary.Add throws on a repeated id, and nothing here clears dataList, so a
            // second Load fails on its first row.
            dataList.Add(id, data);

        }

        EggCount = table.Count;

    }

    public static MonsterEggData GetData(string key)
    {

        if (dataList.ContainsKey(key))
        {
            return dataList[key];
        }
        return null;
    }
}
