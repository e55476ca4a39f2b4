/*
 * Holds one egg row as MonsterEggLibrary.Load fills it in. The fields are plain settable
 * properties with no checks.
 */
using UnityEngine;

public class MonsterEggData
{
    /// <summary>
    /// Each member takes its integer from the matching library enum, so a CostType of 3 compares
    /// equal to (int)EPriceType.eAny.
    /// </summary>
    public enum EPriceType { eCoin = (int)MonsterEggLibrary.EGG_COST_TYPE.ECT_COIN, eJewel = (int)MonsterEggLibrary.EGG_COST_TYPE.ECT_JEWEL, eFree = (int)MonsterEggLibrary.EGG_COST_TYPE.ECT_TUTORIAL, eAny = (int)MonsterEggLibrary.EGG_COST_TYPE.ECT_JEWEL_COIN }
    public enum EFunctionType { eQuararixeg = (int)MonsterEggLibrary.EGG_FUNCTION_TYPE.EFT_QUARARIX }
    public MonsterEggData()
    {
    }

    public int ID { get; set; }
    public int BirthMonsterID { get; set; }
    public int Cost { get; set; }
    public int Cost2 { get; set; }
    public int CostType { get; set; }
    public int FunctionType { get; set; }
    public string TextureName { get; set; }
    public string PrefabName { get; set; }

    public string NameJ { get; set; }
    public string NameE { get; set; }
    public string NameK { get; set; }
}
