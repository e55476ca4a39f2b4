/*
 * Holds one tower row: names, grade, attribute, floor and battle counts, six stat values,
 * background image, boss id and reward. Grade and Attribute are stored as enums, and GradeValue
 * and AttributeValue give int views of the same fields. bossId and reward are public fields that
 * the BossId and Reward properties also expose, so both routes share one storage.
 */
using UnityEngine;

// タワーデータクラス
public class PetTowerData
{
    private string towerId;
    private string nameJ;
    private string nameE;
    private Constants.ERaidTowerGrade grade;
    private Constants.EAbilityType attribute;
    /// <summary>
    /// Nothing links floorNumMax and floorEnemyCount; each is set on its own.
    /// </summary>
    private int floorNumMax;
    private int floorEnemyCount;
    //フード
    private int food;
    //エンター
    private int enter;
    //サービス
    private int service;
    //小売り
    private int retail;
    //スキル
    private int skill;
    //回復
    private int heal;
    private string image; // タワー外観背景
    /// <summary>
    /// Public, and also exposed as BossId; writes through either change the same value.
    /// </summary>
    public string bossId;
    public int reward;

    /// <summary> タワーID </summary>
    public string TowerId
    {
        get { return towerId; }
        set { towerId = value; }
    }

    /// <summary> 日本語タワー名 </summary>
    public string NameJ
    {
        get { return nameJ; }
        set { nameJ = value; }
    }

    /// <summary> 英語タワー名 </summary>
    public string NameE
    {
        get { return nameE; }
        set { nameE = value; }
    }

    /// <summary> ランクと色のキー </summary>
    public Constants.ERaidTowerGrade Grade
    {
        get { return grade; }
        set { grade = value; }
    }

    /// <summary> ランクと色の数値 </summary>
    public int GradeValue
    {
        // Casts directly, so an int with no matching member is stored anyway, since C# enum casts
        // do not check range.
        get { return (int)grade; }
        set { grade = (Constants.ERaidTowerGrade)value; }
    }


    /// <summary> 属性キー </summary>
    public Constants.EAbilityType Attribute
    {
        get { return attribute; }
        set { attribute = value; }
    }

    /// <summary> 属性の数値 </summary>
    public int AttributeValue
    {
        // Same direct cast as GradeValue, applied to the attribute.
        get { return (int)attribute; }
        set { attribute = (Constants.EAbilityType)value; }
    }

    /// <summary> フロア数上限 </summary>
    public int FloorNumMax
    {
        get { return floorNumMax; }
        set { floorNumMax = value; }
    }

    /// <summary> バトル数 </summary>
    public int FloorEnemyCount
    {
        get { return floorEnemyCount; }
        set { floorEnemyCount = value; }
    }

    // フード
    public int Food
    {
        get { return food; }
        set { food = value; }
    }

    // エンター
    public int Enter
    {
        get { return enter; }
        set { enter = value; }
    }

    // サービス
    public int Service
    {
        get { return service; }
        set { service = value; }
    }

    // 小売り
    public int Retail
    {
        get { return retail; }
        set { retail = value; }
    }

    // スキル
    public int Skill
    {
        get { return skill; }
        set { skill = value; }
    }

    // 回復
    public int Heal
    {
        get { return heal; }
        set { heal = value; }
    }

    // タワー外観背景
    public string Image
    {
        get { return image; }
        set { image = value; }
    }

    // ボスID
    public string BossId
    {
        get { return bossId; }
        set { bossId = value; }
    }

    // 報酬値
    public int Reward
    {
        get { return reward; }
        set { reward = value; }
    }
}
