/*
 * Holds one enemy row: names, image name, four industry strengths, craziness, three attack values,
 * experience, motion name, and the tower rank, floor range and frequency of appearance. Every
 * member is a plain get/set pair with two exceptions: PetEnemyId forwards to DataKey, and
 * GetIndustryStatus picks one of the four strengths by an industry value. Nothing here validates
 * or links values, so each reads back exactly as it was assigned.
 */
using UnityEngine;
using GameTables;

// 召還獣データクラス
public class PetEnemyData
{
    /// <summary>
    /// String fields other than dataKey start as null until assigned.
    /// </summary>
    private string textE;
    private string textJ;
    private string looks;
    private int food;
    private int entertainment;
    private int service;
    private int retail;
    private int craziness;
    private int atkP;
    private int atkR;
    private int atkS;
    private int exp;
    private string motion;
    /// <summary>
    /// Rank and floor range are stored independently; nothing here keeps EnemyFloorLowLimit at or
    /// below EnemyFloorUpLimit.
    /// </summary>
    private int enemyTowerRank;
    private int enemyFloorLowLimit;
    private int enemyFloorUpLimit;
    private int enemyFrequency;
    private int archenemy;

    public PetEnemyData()
    {
    }

	//ID
	public string DataKey
	{
		get { return dataKey; }
		set { dataKey = value; }
	}
	
    /// <summary>
    /// Starts as an empty string rather than null, so DataKey and PetEnemyId read as empty before
    /// being set.
    /// </summary>
    private string  dataKey = string.Empty;
 
    //----------------------------------------

    /// <summary>ID</summary>
    public string PetEnemyId
    {
        // Reads and writes the same storage as DataKey, so setting either changes both.
        get { return DataKey; }
        set { DataKey = value; }
    }

	//----------------------------------------

    //モンスター名
    
    /// <summary>内部的な召還獣名(英語)</summary>
    public string TextE
    {
        get { return textE; }
        set { textE = value; }
    }

    /// <summary>内部的な召還獣名(日本語) 例）召還獣A、召還獣Nなど</summary>
    public string TextJ
    {
        get { return textJ; }
        set { textJ = value; }
    }

    //召還獣画像名
    
    /// <summary>召還獣画像名</summary>
    public string Looks
    {
        get { return looks; }
        set { looks = value; }
    }

    //----------------------------------------

    //施設用能力値
    
    /// <summary>フードの強さ</summary>
    public int Food
    {
        get { return food; }
        set { food = value; }
    }

    /// <summary>エンタの強さ</summary>
    public int Entertainment
    {
        get { return entertainment; }
        set { entertainment = value; }
    }

    /// <summary>サービスの強さ</summary>
    public int Service
    {
        get { return service; }
        set { service = value; }
    }

    /// <summary>小売りの強さ</summary>
    public int Retail
    {
        get { return retail; }
        set { retail = value; }
    }

    /// <summary> 施設属性ステータス </summary>
    public int GetIndustryStatus(Constants.EIndustryType industry)
    {
        // Any industry value outside the four listed cases returns 0 instead of throwing.
        switch (industry)
        {
            case Constants.EIndustryType.eFood: return Food;
            case Constants.EIndustryType.eEntertainment: return Entertainment;
            case Constants.EIndustryType.eService: return Service;
            case Constants.EIndustryType.eRetail: return Retail;
            default: return 0;
        }
    }

    //狂気度
    
    /// <summary>狂気度</summary>
    public int Craziness
    {
        get { return craziness; }
        set { craziness = value; }
    }

    //----------------------------------------

    //召還獣モーション数値
    
    /// <summary>通常物理攻撃値</summary>
    public int AtkP
    {
        get { return atkP; }
        set { atkP = value; }
    }

    /// <summary>通常射撃攻撃値</summary>
    public int AtkR
    {
        get { return atkR; }
        set { atkR = value; }
    }

    /// <summary>通常魔法攻撃値</summary>
    public int AtkS
    {
        get { return atkS; }
        set { atkS = value; }
    }

    //獲得経験値
    
    /// <summary>経験値</summary>
    public int Exp
    {
        get { return exp; }
        set { exp = value; }
    }

    //モンスターモーション名
    
    /// <summary>モーション名</summary>
    public string Motion
    {
        get { return motion; }
        set { motion = value; }
    }

    //タワーランク、上下限フロア数
    
    /// <summary>このモンスターの出現タワーランク</summary>
    public int EnemyTowerRank
    {
        get { return enemyTowerRank; }
        set { enemyTowerRank = value; }
    }

    /// <summary>このモンスターの最低出現フロア</summary>
    public int EnemyFloorLowLimit
    {
        get { return enemyFloorLowLimit; }
        set { enemyFloorLowLimit = value; }
    }

    /// <summary>このモンスターの最高出現フロア</summary>
    public int EnemyFloorUpLimit
    {
        get { return enemyFloorUpLimit; }
        set { enemyFloorUpLimit = value; }
    }

    /// <summary>出現頻度</summary>
    public int EnemyFrequency
    {
        get { return enemyFrequency; }
        set { enemyFrequency = value; }
    }

    /// <summary>宿敵</summary>
    public int Archenemy
    {
        get { return archenemy; }
        set { archenemy = value; }
    }

}
