/*
 * Runtime state records for raid battles. SkillWork holds one skill slot's timers and skill data.
 * MonsterWork extends AvatarWork with abilities, skill points, buffs and a skill array whose
 * support slots follow the normal ones. RaidEnemyWork adds enemy movement, weakness and debuffs.
 * RaidBattleWork tracks per-floor progress and a three-entry queue of reserved skill slots.
 * SkillEffectWork links a buff or debuff entry to its SkillWork and effect, and RaidContinueIcon
 * bobs the continue icon on a sine wave.
 */
using System;
using UnityEngine;

/// <summary>
/// スキル制御用
/// </summary>
public class SkillWork
{
    /// <summary>
    /// スロットNo
    /// </summary>
    public int slot;

    /// <summary>
    /// 再ゲージが溜まるまでの残り時間
    /// </summary>
    public float coolTimeLeft;

    /// <summary>
    /// スキルの効果時間の残り時間
    /// </summary>
    public float effectTimeLeft;

    /// <summary>
    /// スキルの効果時間の最大時間
    /// </summary>
    public float effectTimeMax;

    /// <summary>
    /// スキルを使用するのに必要とするのに必要なスキルポイント
    /// </summary>
    public int cost;

    /// <summary>
    /// マスターデータ。data と randomData のどっちかが使われる
    /// </summary>
    public MonsterSkill data;

    /// <summary>
    /// ランダムスキル時
    /// </summary>
    public MonsterSkill randomData;

    /// <summary>
    /// The cooldown comes from randomData when the slot holds a random skill, otherwise from data.
    /// InitSkill fills exactly one of the two.
    /// </summary>
    public int CoolTime
    {
        get
        {
            if (IsRandom() == true)
            {
                return randomData.CoolTime;
            }
            return data.CoolTime;
        }
    }

    public void Initialize()
    {
        slot = 0;
        coolTimeLeft = 0.0f;
        effectTimeLeft = 0.0f;
        effectTimeMax = 0.0f;
        cost = 0;
        data = null;
        randomData = null;
    }

    /// <summary>
    /// Unlike Initialize, keeps the slot, cost and skill data and clears only the timers.
    /// </summary>
    public void Reset()
    {
        coolTimeLeft = 0.0f;
        effectTimeLeft = 0.0f;
        effectTimeMax = 0.0f;
    }

    /// <summary>
    /// このスキルが最終的にランダムになるスキルかどうかを返す
    /// </summary>
    public bool IsRandom()
    {
        return (randomData != null);
    }
}

/// <summary>
/// アバター制御用
/// </summary>
public class AvatarWork
{
    /// <summary>
    /// 現在のＨＰ
    /// </summary>
    public float life;

    /// <summary>
    /// 最大ＨＰ
    /// </summary>
    public float lifeMax;

    /// <summary>
    /// 攻撃のクールタイムの残り
    /// </summary>
    public float attackCoolTime;

    /// <summary>
    /// 攻撃のクールタイムの最大値
    /// </summary>
    public float attackCoolTimeMax;
}

/// <summary>
/// モンスター制御用
/// </summary>
public class MonsterWork : AvatarWork
{
    /// <summary>
    /// 各アビリティ
    /// </summary>
    public int[] abilities = new int[4];

    /// <summary>
    /// 自分の現在状態
    /// </summary>
    public MonsterState state;

    /// <summary>
    /// モンスターの外部やり取りの状態
    /// </summary>
    public MonsterState requestState;

    /// <summary>
    /// 現在のスキルP
    /// </summary>
    public float skillPoint;

    /// <summary>
    /// スキルPの最大値
    /// </summary>
    public float skillPointMax;

    /// <summary>
    /// スキルPの回復値（毎秒）
    /// </summary>
    public float skillRegenPerSec;

    /// <summary>
    /// バフ状態に関するもの
    /// </summary>
    public SkillEffectWork[] buffs = new SkillEffectWork[Constants.Raid.SkillSlotNumMax + Constants.Raid.SupportNumMax];

    /// <summary>
    /// 死亡中のフレーム数
    /// </summary>
    public int deadTimer;

    /// <summary>
    /// きのこスキル適用フラグ
    /// </summary>
    public bool berserker;

    /// <summary>
    /// バフ演出のオフセット位置
    /// </summary>
    public float buffEffectOffsetY;

    /// <summary>
    /// Normal skills use indices 0 to SkillSlotNumMax − 1 and support skills follow them.
    /// GetSupportSkill and InitSupportSkill apply that offset.
    /// </summary>
    private SkillWork[] skillWorks = new SkillWork[Constants.Raid.SkillSlotNumMax + Constants.Raid.SupportNumMax];

    public MonsterWork()
    {
        Initialize();
    }

    public void Initialize()
    {
        // Reallocates every skill and buff entry, discarding earlier data.
        for (int i = 0; i < skillWorks.Length; ++i)
        {
            skillWorks[i] = new SkillWork();
        }

        state = MonsterState.None;
        requestState = MonsterState.None;
        for (int i = 0; i < abilities.Length; ++i)
        {
            abilities[i] = 0;
        }
        skillPointMax = Constants.Raid.SkillPointMax;
        skillPoint = 0.0f;
        // At this rate the gauge fills from empty in SkillPointRegenTimeMax seconds.
        skillRegenPerSec = skillPointMax / Constants.Raid.SkillPointRegenTimeMax;

        for (int i = 0; i < buffs.Length; ++i)
        {
            buffs[i] = new SkillEffectWork();
            buffs[i].Initialize();
        }
        attackCoolTimeMax = Constants.Raid.AttackCoolTimeMax;
        attackCoolTime = 0;
        deadTimer = 0;
        berserker = false;
        buffEffectOffsetY = 0f;
    }

    public int GetAbility(Constants.EAbilityType type)
    {
        // NumMax names no single type and yields the average of all abilities.
        if (type == Constants.EAbilityType.NumMax)
        {
            return GetAbilityAverage();
        }

        return abilities[(int)type];
    }

    public int GetHighestAbilityValue()
    {
        // Starts from 0, so all-negative abilities report 0.
        int ret = 0;
        foreach (int ab in abilities)
        {
            if (ret < ab)
                ret = ab;
        }

        return ret;
    }

    public int GetAbilityAverage()
    {
        int sum = 0;
        int div = abilities.Length;
        foreach (int ability in abilities)
        {
            sum += ability;
        }

        // Integer division truncates: {10, 11, 11, 11} averages to 43 / 4 = 10.
        return sum / div;
    }

    public void SetAbility(Constants.EAbilityType type, int value)
    {
        abilities[(int)type] = value;
    }

    public bool IsPrimaryAbiliy(Constants.EAbilityType type)
    {
        // True when no ability exceeds the requested one, so ties qualify. With {80, 80, 50, 20},
        // both 80 types are primary.
        int tmp = GetAbility(type);
        foreach (int ab in abilities)
        {
            if (tmp < ab)
                return false;
        }

        return true;
    }

    public SkillWork[] GetSkillWorks()
    {
        return skillWorks;
    }

    public SkillWork GetSkill(int slot)
    {
        return skillWorks[slot];
    }

    public SkillWork GetSupportSkill(int slot)
    {
        // Support slot n maps to skillWorks[n + SkillSlotNumMax].
        return skillWorks[slot + Constants.Raid.SkillSlotNumMax];
    }

    public void InitSkill(int slot, MonsterSkill skillData)
    {
        skillWorks[slot].Initialize();
        skillWorks[slot].slot = slot;
        skillWorks[slot].cost = skillData.cost;

        // Random skills go into randomData and leave data null, which IsRandom and CoolTime rely
        // on. The cost is taken from skillData in both cases.
        if(Constants.ESkillType.eRandom == (Constants.ESkillType)skillData.type)
        {
            skillWorks[slot].data = null;
            skillWorks[slot].randomData = skillData;
        }
        else
        {
            skillWorks[slot].data = skillData;
            skillWorks[slot].randomData = null;
        }
    }

    public void InitSupportSkill(int slot, MonsterSkill skillData)
    {
        InitSkill(slot + Constants.Raid.SkillSlotNumMax, skillData);
    }

    public MonsterState GetState()
    {
        return state;
    }

    public void RequestChangeState(MonsterState st)
    {
        requestState = st;
    }

    public void ChangeState(MonsterState newState)
    {
        // Applies the state stored by RequestChangeState.
        state = requestState;
    }
}

/// <summary>
/// 雑魚（敵）データ用
/// </summary>
public class RaidEnemyWork : AvatarWork
{
    /// <summary>
    /// 現在の状態
    /// </summary>
    public RaidEnemyState state;

    /// <summary>
    /// 敵の外部やり取りの状態
    /// </summary>
    public RaidEnemyState requestState;

    /// <summary>
    /// 死亡アニメーションが再生されてる間の遅延用カウンター
    /// </summary>
    public float deadCounter;

    /// <summary>
    /// 現在の移動速度
    /// </summary>
    public Vector2 velocity;

    /// <summary>
    /// 弱点属性
    /// </summary>
    public Constants.EAbilityType ability;

    /// <summary>
    /// PAUSEのフラグ
    /// </summary>
    public bool pause;

    /// ノックバックしているかどうかのフラグ。
    public float knockBackTimer;
    /// <summary>
    /// デバフ状態に関するもの
    /// </summary>
    public SkillEffectWork[] debuffs = new SkillEffectWork[Constants.Raid.SkillSlotNumMax + Constants.Raid.SupportNumMax];

    /// <summary>
    /// The constructor creates no debuff objects; Initialize must run before ForEachDebuffs or any
    /// use of a debuff entry.
    /// </summary>
    public RaidEnemyWork()
    {
    }

    public void Initialize()
    {
        state = RaidEnemyState.None;
        requestState = RaidEnemyState.None;
        deadCounter = 0.0f;
        ability = Constants.EAbilityType.eFood;
        pause = false;
        knockBackTimer = 0f;
        for (int i = 0; i < debuffs.Length; ++i)
        {
            debuffs[i] = new SkillEffectWork();
            debuffs[i].Initialize();
        }
    }

    public void ForEachDebuffs(Action<SkillEffectWork> action)
    {
        if (action == null)
        {
            return;
        }

        // Visits every debuff entry, including unused ones whose skillWork is null.
        foreach (SkillEffectWork t in debuffs)
        {
            action(t);
        }
    }
}

/// <summary>
/// ボス（敵）データ用
/// </summary>
public class RaidBossWork : AvatarWork
{

    public RaidBossWork()
    {
    }
}

/// <summary>
/// 敵情報。
/// </summary>
public struct RaidEnemyInfo
{
    /// <summary>
    /// 敵ID。
    /// </summary>
    public string id;

    /// <summary>
    /// 敵の種類（世界観）。
    /// </summary>
    public Constants.EAbilityType ability;

    /// <summary>
    /// 初期化とともに初期値設定。
    /// </summary>
    /// <param name="id_">敵ID。</param>
    /// <param name="ability_">敵の種類（世界観）。</param>
    public RaidEnemyInfo(string id_, Constants.EAbilityType ability_)
    {
        id = id_;
        ability = ability_;
    }

    /// <summary>
    /// 初期値設定。
    /// </summary>
    public static RaidEnemyInfo Identity
    {
        get
        {
            RaidEnemyInfo raidEnemyInfo; 
            raidEnemyInfo.id = string.Empty;
            // NumMax marks the info as naming no specific ability type.
            raidEnemyInfo.ability = Constants.EAbilityType.NumMax;
            return raidEnemyInfo;
        }
    }
}

/// <summary>
/// フロアバトルデータ保持用
/// </summary>
public class RaidBattleWork
{
    public RaidState state;
    public Constants.EAbilityType floorAbility;
    public int enemyNumMax;
    public int enemyLeft;
    public int killCount;
    public float enemySpawnTimer;
    public bool enemySpawning;
    public int enemyHealIndex;
    public int enemySkillIndex;
    public int enemyListOffset;
    public RaidEnemyInfo[] enemyList;
    /// <summary>
    /// Up to three reserved skill slot indices, kept in the order they were pushed.
    /// </summary>
    public int[] skillQueue = new int[3];
    public bool enableSkillButton;
    public bool isTutorial;

    /// <summary>
    /// 倒した敵の数。
    /// </summary>
    public int EnemyCount
    {
        get
        {
            // Defeated enemies, counted as the starting total minus those left.
            return enemyNumMax - enemyLeft;
        }
    }

    public void Initialize()
    {
        state = RaidState.None;
        floorAbility = Constants.EAbilityType.NumMax;
        enemyLeft = 0;
        killCount = 0;
        enemySpawnTimer = 0.0f;
        enemySpawning = false;
        enemyHealIndex = -1;
        enemySkillIndex = -1;
        enemyListOffset = 0;
        enemyList = null;
        // Empty queue entries are -1.
        ClearSkillQueue();
        enableSkillButton = true;
        isTutorial = false;
    }

    public void ClearSkillQueue()
    {
        for(int i = 0; i < skillQueue.Length; ++i)
        {
            skillQueue[i] = -1;
        }
    }

    public bool IsSkillReserved()
    {
        // Entries stay packed at the front, so a free first entry means the whole queue is empty.
        return skillQueue[0] != -1;
    }

    public bool IsSkillQueueFull()
    {
        return skillQueue[skillQueue.Length - 1] != -1;
    }

    public bool IsSkillReserved(int slot)
    {
        for (int i = 0; i < skillQueue.Length; ++i)
        {
            if (skillQueue[i] == slot)
                return true;
        }

        return false;
    }

    public bool PushSkill(int slot)
    {
        if (IsSkillQueueFull())
            return false;

        // Writes into the first free entry: [2, 0, -1] plus slot 1 becomes [2, 0, 1]. A full queue
        // returns false.
        for (int i = 0; i < skillQueue.Length; ++i)
        {
            if (skillQueue[i] == -1)
            {
                skillQueue[i] = slot;
                return true;
            }
        }

        return false;
    }

    public int PeekSkill()
    {
        // Returns -1 when nothing is reserved.
        return skillQueue[0];
    }

    public int PopSkill()
    {
        // Removes the front entry and shifts the rest left: [2, 0, 1] returns 2 and leaves [0, 1,
        // -1]. An empty queue returns -1.
        var ret = skillQueue[0];
        for (int i = 0; i < skillQueue.Length - 1; ++i)
        {
            skillQueue[i] = skillQueue[i + 1];
        }
        skillQueue[skillQueue.Length - 1] = -1;

        return ret;
    }
}

/// <summary>
/// 遅延アクション（Wait から Call へ変更） 
/// </summary>
public class DelayActionWork
{
    // 遅延用
    public float delay;
    public float elapsedTime;
    public System.Action action;

    public DelayActionWork()
    {
    }

    public void Init()
    {
        delay = 0;
        elapsedTime = 0;
        action = null;
    }
}

/// <summary>
/// スキルエフェクト制御用
/// </summary>
public class SkillEffectWork
{
    /// <summary>
    /// 対象のスキルワーク。
    /// </summary>
    public SkillWork skillWork;

    /// <summary>
    /// 演出オブジェクト。
    /// </summary>
    public SkillEffect effect;

    /// <summary>
    /// 並び順。
    /// </summary>
    public int order;

    /// <summary>
    /// Y 座標基準値。
    /// </summary>
    public float targetY;

    /// <summary>
    /// Clearing skillWork marks this entry as empty; the damage calculations skip such entries.
    /// </summary>
    public void Initialize()
    {
        skillWork = null;
        effect = null;
        order = 0;
        targetY = 0;
    }
}

/// <summary>
/// ステージクリア成功後のコンティニューアイコン
/// </summary>
public class RaidContinueIcon : MonoBehaviour
{
    /// <summary>
    /// Advances per frame, not per second, so one full bob takes 64 frames.
    /// </summary>
    private static readonly float angularVelocity = Mathf.PI * 2f / 64f; // 角速度（円周率*2*周波数）
    private static readonly float radius = 0.02f; // 円運動の半径
    private static readonly float pi2 = Mathf.PI * 2f; // 2πラジアン（６.２８）
    public SpriteText label;
    private float radian;

    private Transform myTransform;
    void Start()
    {
        radian = 0f;
        myTransform = transform;
    }


    void Update()
    {
        radian += angularVelocity;

        // Wraps the angle so it stays within one turn.
        if (radian > pi2)
        {
            radian -= pi2;
        }

        // Keeps x and z and sets y to a sine offset within ±0.02 of zero.
        myTransform.localPosition = new Vector3(myTransform.localPosition.x, Mathf.Sin(radian) * radius, myTransform.localPosition.z);
    }
}
