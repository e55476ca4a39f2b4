/*
 * Builds one PetEnemyBossData for each row of "PetEnemyDataTable", the same table PetEnemyLibrary
 * reads, and keeps them in a static dictionary keyed by row key.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PetEnemyBossLibrary : MonoBehaviour {

    public static Dictionary<string, PetEnemyBossData>  dataList = new Dictionary<string, PetEnemyBossData>();

    public static PetEnemyBossData LoadRecord(Hashtable record)
    {
        // The whole row is parsed through PetEnemyLibrary, so a missing or wrongly typed column
        // fails here too. Only PetEnemyId is carried over, and Load then sets it to the row key.
        PetEnemyData data = PetEnemyLibrary.LoadRecord( record );

        PetEnemyBossData bossData = new PetEnemyBossData();

        bossData.PetEnemyId = data.PetEnemyId;

        return bossData;
    }

    public void Load ()
    {
        Hashtable table = BriterenDataTableManager.Instance.GetTable("PetEnemyDataTable");

        foreach (string key in table.Keys)
        {
            PetEnemyBossData data = LoadRecord((Hashtable)table[key]);
            data.PetEnemyId = key;

            dataList.Add(key, data);
        }
    }

    public static PetEnemyBossData GetData(string petEnemyId)
    {
        if (dataList.ContainsKey(petEnemyId))
        {
            return dataList[petEnemyId];
        }

        Debug.LogError("PetEnemyBossData not found.key=" + petEnemyId);

        return null;
    }
}
