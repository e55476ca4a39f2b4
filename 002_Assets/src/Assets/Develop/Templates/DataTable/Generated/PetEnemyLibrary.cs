/*
 * Turns each row of "PetEnemyDataTable" into a PetEnemyData stored in a static dictionary under
 * its row key. LoadRecord is also called by PetEnemyBossLibrary for the same rows.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PetEnemyLibrary : MonoBehaviour {

    public static Dictionary<string, PetEnemyData>	dataList = new Dictionary<string, PetEnemyData>();

    /// <summary>
    /// Reads only the columns and does not set PetEnemyId, so each caller assigns it from the row
    /// key. Integer cells are unboxed and must be boxed int.
    /// </summary>
    public static PetEnemyData LoadRecord( Hashtable record )
    {
        PetEnemyData data = new PetEnemyData();
        data.TextJ = record["mTextJ"].ToString();
        data.TextE = record["mTextE"].ToString();
        data.Looks = record["mLooks"].ToString();
        data.Food = (int)record["mFood"];
        data.Entertainment = (int)record["mEnter"];
        data.Service = (int)record["mService"];
        data.Retail = (int)record["mRetail"];
        data.Craziness = (int)record["mCrazy"];
        data.AtkP = (int)record["mAtkP"];
        data.AtkR = (int)record["mAtkR"];
        data.AtkS = (int)record["mAtkS"];
        data.Exp = (int)record["mExp"];
        data.Motion = record["mMotion"].ToString();

        data.EnemyTowerRank = (int)record["mEnemyTowerRank"];
        data.EnemyFloorLowLimit = (int)record["mEnemyFloorLowLimit"];
        data.EnemyFloorUpLimit = (int)record["mEnemyFloorUpLimit"];
        data.EnemyFrequency = (int)record["mEnemyFrequency"];
        data.Archenemy = (int)record["mArchenemy"];

        return data;
    }

    public void Load()
    {
        Hashtable table = BriterenDataTableManager.Instance.GetTable("PetEnemyDataTable");

        // Hashtable keys are unique, so Add cannot collide on a first load, but the enumeration
        // order is unspecified.
        foreach(string key in table.Keys)
        {
            PetEnemyData data = LoadRecord((Hashtable)table[key]);
            data.PetEnemyId = key;

            dataList.Add(key, data);
        }
    }

    /// <summary>
    /// A miss also logs an error through Debug.LogError before returning null.
    /// </summary>
    public static PetEnemyData GetData(string petEnemyId) {
        if (dataList.ContainsKey(petEnemyId))
        {
            return dataList[petEnemyId];
        }

        Debug.LogError("PetEnemyData not found.key=" + petEnemyId);

        return null;
    }
}
