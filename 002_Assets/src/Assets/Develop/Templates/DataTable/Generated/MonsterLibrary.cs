/*
 * Builds the static monster catalogue. Load joins five tables row by row on the same record key
 * into one MonsterData per monster, stored under its numeric id, and then fills a separate list of
 * names. GetData reads the catalogue, RandomName draws from the name list, and the Set...Flag
 * methods change flags in place on the shared entries. Reset empties both collections and has to
 * run before Load is repeated, because Load only adds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MonsterName
{
    public string jp;
    public string en;
    public string kr;

    /// <summary>
    /// Japanese is chosen from the device system language and Korean from LibraryManager's
    /// configured LanguageType, so LibraryManager.Instance must exist. Every other case falls back
    /// to English.
    /// </summary>
    public string Name
    {
        get
        {
            if (LibraryManager.IsJapaneseLanguage())
            {
                return jp;
            }
            else if ( LibraryManager.IsKoreanLanguage() ) {
                return kr;
            }
            else
            {
                return en;
            }
        }
    }
}

public class MonsterLibrary : MonoBehaviour
{

    public static Dictionary<int, MonsterData> dataList = new Dictionary<int, MonsterData>();
    /// <summary>
    /// An untyped list; every element Load adds is a MonsterName, which RandomName relies on when
    /// it casts.
    /// </summary>
    public static ArrayList nameList = new ArrayList();

    public static int Count
    {
        get
        {
            return dataList.Count;
        }
    }

    public void Load()
    {
        // テーブル読み込み
        Hashtable tables = BriterenDataTableManager.Instance.GetTable("MonsterTable1");
        Hashtable skillTables = BriterenDataTableManager.Instance.GetTable("MonsterTable2");
        Hashtable evolTables = BriterenDataTableManager.Instance.GetTable("MonsterTable3");
        Hashtable statusTables = BriterenDataTableManager.Instance.GetTable("MonsterTable4");
        Hashtable commentTables = BriterenDataTableManager.Instance.GetTable("MonsterTable5");

        // Each key of MonsterTable1 is also used to fetch the row from tables 2 to 5, so those
        // tables must contain every such key. A missing row yields null, and the first indexer on
        // it throws.
        foreach (string record in tables.Keys)
        {
            // まとめてデータ収集
            Hashtable table = (Hashtable)tables[record];
            MonsterData monsterData = new MonsterData();

            // 1行目
            monsterData.id = int.Parse(table["mID"].ToString());
            monsterData.modelId = (int)table["mPrefabID"];
            monsterData.pictureBookNo = (int)table["mPictureBookNo"];
            monsterData.raceNameJp = table["mRaceNameJp"].ToString();
            monsterData.raceNameEn = table["mRaceNameEn"].ToString();
            if (table.ContainsKey("mRaceNameKr"))
            {
                monsterData.raceNameKr = table["mRaceNameKr"].ToString();
            }
            monsterData.rank = (int)table["mRank"];
            monsterData.baseHp = (int)table["mBaseHp"];
            // Columns mBaseIndustry0-3 and mInfluence0-3 fill slots 0-3 in place, so the arrays
            // inside MonsterData must already hold at least four entries.
            for (int j = 0; j < 4; j++)
            {
                monsterData.baseIndustry[j] = (int)table["mBaseIndustry" + j];
                monsterData.maxIndustry[j] = (int)table["mInfluence" + j];
            }
            monsterData.growthId = (int)table["mGrowthID"];
            monsterData.spawnMinute = (int)table["mSpawnMinute"];
            // 文字列パース
            string restTime = table["mRestTime"].ToString();
            string[] restTimeStrs = restTime.Split(':');
            monsterData.SetRestTime(int.Parse(restTimeStrs[0]), int.Parse(restTimeStrs[1]), int.Parse(restTimeStrs[2]));

            // 反転に関する情報
            if (table.ContainsKey("mReversePoint"))
            {
                monsterData.ReversePoint = table["mReversePoint"].ToString().Split(',');
            }
            if (table.ContainsKey("mReverseSpriteId"))
            {
                monsterData.ReverseSpriteId = table["mReverseSpriteId"].ToString().Split(',');
            }
            // Reversal is on only when both lists exist, have the same length, and the first entry
            // of each passes IsReverse. For example, points "3,5" with sprites "-1,7" gives false
            // because "-1" is rejected. An absent column leaves its array null and also gives
            // false.
            if (monsterData.ReversePoint != null 
                    && monsterData.ReverseSpriteId != null
                    && monsterData.ReversePoint.Length > 0
                    && monsterData.ReversePoint.Length == monsterData.ReverseSpriteId.Length)
            {
                if (this.IsReverse(monsterData.ReversePoint[0]) && this.IsReverse(monsterData.ReverseSpriteId[0]))
                {
                    monsterData.IsReverse = true;
                }
                else
                {
                    monsterData.IsReverse = false;
                }
            }
            else
            {
                monsterData.IsReverse = false;
            }


            // 2行目
            table = (Hashtable)skillTables[record];

            // Slots 0-2 come from mSkillLevel0-2 and mSkill0-2, so these arrays must also exist
            // with at least three entries.
            for (int j = 0; j < 3; j++)
            {
                monsterData.skillFlashLevel[j] = (int)table["mSkillLevel" + j];
                monsterData.skillIds[j] = (int)table["mSkill" + j];
            }
            monsterData.supportSkillId = (int)table["mSupportSkill"];
            monsterData.skillMeterMax = (int)table["mSkillMax"];
            monsterData.skillMeterSec = (int)table["mSkillSec"];

            // 3行目
            table = (Hashtable)evolTables[record];

            monsterData.evolLevel = (int)table["mEvolLevel"];
            for (int j = 0; j < 6; j++)
            {
                monsterData.evolCandidates[j] = (int)table["mEvol" + j];
            }
            // Stone columns are numbered from 1 (mStone1-6, mStoneNum1-6) while slots start at 0.
            // Both the type and the count are kept as strings.
            for (int j = 0; j < 6; j++)
            {
                monsterData.stones[j].type = table["mStone" + (j + 1)].ToString();
                monsterData.stones[j].num = table["mStoneNum" + (j + 1)].ToString();
            }

            // 4行目
            table = (Hashtable)statusTables[record];
            monsterData.helpExp = (int)table["mHelpExp"];
            monsterData.helpGrowExp = (int)table["mHelpGrowExp"];
            for (int j = 0; j < 10; j++)
            {
                monsterData.nextExps[j] = (int)table["mNextExp" + j];
            }

            // 5行目
            table = (Hashtable)commentTables[record];
            monsterData.commentJp = table["mCommentJp"].ToString();
            monsterData.commentEn = table["mCommentEn"].ToString();

            monsterData.conditionsTextJp = table["mConditionsTextJp"].ToString();
            monsterData.conditionsTextEn = table["mConditionsTextEn"].ToString();

            // 辞書に登録
            dataList.Add(monsterData.id, monsterData);
        }

        Hashtable nameTables = BriterenDataTableManager.Instance.GetTable("MonsterNameTable");

        // Name rows are independent of the monster rows, and each becomes one MonsterName appended
        // to nameList. Calling Load twice without Reset lists every name twice.
        foreach (string record in nameTables.Keys)
        {
            Hashtable table = (Hashtable)nameTables[record];

            MonsterName name = new MonsterName();

            name.jp = table["mTextJ"].ToString();
            name.en = table["mTextE"].ToString();
            name.kr = table["mTextK"].ToString();

            nameList.Add(name);
        }
    }

    public static MonsterData GetData(int id)
    {
        if (dataList.ContainsKey(id))
        {
            return dataList[id];
        }

        return null;
    }

    public static string RandomName
    {
        get
        {
            // Random.Range with int arguments excludes the upper bound, so with 5 names the index
            // runs from 0 to 4. An empty list gives the literal "none".
            int count = nameList.Count;
            if (count > 0)
            {
                int index = UnityEngine.Random.Range(0, count);
                MonsterName name = (MonsterName)nameList[index];
                return name.Name;
            }
            return "none";
        }
    }

    public static void Reset()
    {
        dataList.Clear();
        nameList.Clear();
    }

    /// <summary>
    /// keyがnullか判定する。
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public bool IsReverse( string id  ) {

        // Rejects null, empty and the three marker strings below; any other text, including
        // whitespace, counts as a real entry.
        if (string.IsNullOrEmpty(id))
        {
            return false;
        }

        if( id == "-1" )  {
            return false;
        }
        if (id == "Deco_Air")
        {
            return false;
        }
        if( id == "null" ) {
            return false;
        }
        return true;
                    
    }

    /// <summary>
    /// 進化状態を設定する。
    /// </summary>
    /// <param name="id"></param>
    /// <param name="flag"></param>
    public static void SetEvolvedFlag(int id, bool flag)
    {
        // An unknown id is ignored without error. The flag lives on the shared MonsterData, so
        // every holder of that object sees the change.
        if ( dataList.ContainsKey(id) == true )
        {
            dataList[id].flags.evolved = flag;
        }
    }

    /// <summary>
    /// 顔画像の解放状態を設定する。
    /// </summary>
    /// <param name="id"></param>
    /// <param name="index"></param>
    /// <param name="flag"></param>
    public static void SetOpenFlag(int id, int index, bool flag)
    {
        if (dataList.ContainsKey(id) == true)
        {
            // index must be a valid position in flags.open or the array indexer throws. An unknown
            // id is skipped before index is used.
            dataList[id].flags.open[index] = flag;
        }
    }

    /// <summary>
    /// 画像のスキル解放状態を設定する。
    /// </summary>
    /// <param name="id"></param>
    /// <param name="index"></param>
    /// <param name="flag"></param>
    public static void SetSkillFlag(int id, int index, bool flag)
    {
        if (dataList.ContainsKey(id) == true)
        {
            // Same rules as SetOpenFlag, applied to flags.skill.
            dataList[id].flags.skill[index] = flag;
        }
    }
}
