/*
 * Loads "MissionTable" into MissionData objects keyed by numeric id, counting normal, emergency
 * and URL-scheme missions by type along the way. The static lookups find missions by id, by type
 * and number, by URL-scheme number, or by a reward item id. IsOpenMission decides from the save
 * database or the floor count whether a mission is unlocked.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MissionLibrary : MonoBehaviour {

    public static Dictionary<int, MissionData> dataList = new Dictionary<int, MissionData>();
	/// <summary>
	/// normal, emergency and urlScheme are static and only ever incremented, so a repeated Load
	/// adds to the old counts.
	/// </summary>
	private static int normal = 0;
	public static int NormalMissionCount {
		get { return normal; }
	}
	
	private static int emergency = 0;
	public static int EmergencyMissionCount {
		get { return emergency; }
	}

    private static int urlScheme = 0;
    public static int URLSchemeCount
    {
        get { return urlScheme; }
    }

	public void Load() {

        Hashtable table = BriterenDataTableManager.Instance.GetTable("MissionTable");
        foreach (Hashtable record in table.Values) {
	
			MissionData data = new MissionData ();
            data.Id = int.Parse(record["mID"].ToString());
            data.NameJp = record["mTextJ"].ToString();
            data.NameEn = record["mTextE"].ToString();
            data.Type = (int)record["mType"];
            data.No = (int)record["mNo"];
            data.Cost = (int)record["mCost"];
            // Reward columns are numbered 1-4 and fill slots 0-3, so Coin, ItemType and ItemId
            // must already hold four entries.
            for (int s = 0; s < 4; s++) {
                data.Coin[s] = (int)record["mRewardCoin" + (s + 1)];
                data.ItemType[s] = (int)record["mItemType" + (s + 1)];
                data.ItemId[s] = record["mItemID" + (s + 1)].ToString();
            }
            data.Jewel = (int)record["mRewardJewel"];
            data.EnemyId[0] = (int)record["mEnemyID1"];
            data.EnemyId[1] = (int)record["mEnemyID2"];
            data.EnemyId[2] = (int)record["mEnemyID3"];
            data.EnemyId[3] = (int)record["mEnemyID4"];
            data.TextId = record["mTextID"].ToString();
            data.OpenType = (int)record["mOpenType"];
            data.OpenParam = (int)record["mOpenParam"];
            int powerUpRate = (int)record["mPowerUpRate"];
            // Turns the stored percentage into a multiplier; for example 150 gives 1.5 and 0 gives
            // 0.
            data.PowerUpRate = (float)(powerUpRate / 100f);
            data.EnemyFoodId = record["mEnemyFoodID"].ToString();

			dataList.Add ( data.Id, data );

			// Type 1 counts as normal, 2 as emergency and 4 as URL scheme. Any other type is
			// stored but counted nowhere.
			if (data.Type == 1) {
				normal++;
			}
			else if (data.Type == 2) {
				emergency++;
			}
            else if (data.Type == 4)
            {
                urlScheme++;
            }
		}

	}
	
	public static MissionData GetData( int key ) {
		
        if (dataList.ContainsKey(key))
        {
            return dataList[key];
        }
		return null;
	}
	
	public static MissionData GetData(int type, int no) {

        // Probes ids 0 up to Count - 1 through GetData and returns the first mission whose Type
        // and No both match, or null.
        for (int i = dataList.Count, j = 0; j < i; j++)
        {
			MissionData data = GetData(j);
			if (data != null && data.Type == type && data.No == no)
				return data;
		}
		return null;
	}

    public static MissionData GetURLSchemeData(int no)
    {
        // Scans every mission and returns the first of Type 4 with the given No, in dictionary
        // order.
        foreach (int key in dataList.Keys)
        {
            if (dataList[key].Type == 4 && dataList[key].No == no)
            {
                return dataList[key];
            }
        }

        return null;
    }

    public static bool IsOpenMission(MissionData data)
    {
       // A null mission is locked. OpenType 1 needs a stored battle result for OpenParam with at
       // least one win. OpenType 2 needs FloorManager.FloorCount of at least OpenParam, so 5
       // floors open a mission with OpenParam 5. Any other OpenType is open.
       if(data != null) {
            switch( data.OpenType ) {
                case 1:
                    BattleScoreData bsData = CrazyTowerDatabaseHelper.Instance.SelectBattleInfo(data.OpenParam);
                    // クリアしていなかったらロック
                    if( bsData != null &&
                        bsData.Win >= 1) {
                        return true;
                    }
                    return false;
                case 2:
                    if( FloorManager.FloorCount >= data.OpenParam ) {
                        return true;
                    }
                    return false;
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Compares every item id slot case-insensitively and returns the first mission found in
    /// dictionary order, setting index to the matching slot 0-3. If nothing matches, it returns
    /// null and leaves index unchanged.
    /// </summary>
    public static MissionData GetDataForCrazyMenuName(string cmId, ref int index)
    {
        MissionData found = null;
        foreach (MissionData data in dataList.Values)
        {
            for (int s = 0; s < 4; s++)
            {
                if (string.Compare(data.ItemId[s], cmId, true) == 0)
                {
                    found = data;
                    index = s;
                    break;
                }
            }
            if (found != null)
            {
                break;
            }
        }
        return found;
    }
}
