/*
 * Plain data holders for raid rewards. RaidFloorResultSeed carries the mushrooms gained on one
 * floor. RaidResultSeed carries the experience, evolution stone, mushroom list and upgraded
 * avatars for the whole raid. Both constructors call Initialize, which sets the earned rewards
 * back to empty values.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ステージ結果４で使用するクラス。装飾品の情報を取得できないため、外部にはシードのみ渡し、ステージ結果４で計算しなおす。
/// </summary>
public class RaidFloorResultSeed
{
    // きのこ数の増加数。
    public int earnedMushroomReward;

    public RaidFloorResultSeed()
    {
        Initialize();
    }

    public void Initialize()
    {
        earnedMushroomReward = 0;
    }
}

/// <summary>
/// ステージ結果５で使用するクラス。装飾品の情報を取得できないため、外部にはシードのみ渡し、ステージ結果５で計算しなおす。
/// </summary>
public class RaidResultSeed
{
    // 獲得経験値。
    public int earnedExp;

    // 次のレベルに必要な経験値。
    public int monsterNextLevelExp;

    // 最大経験値。
    public int monsterNextLevelExpMax;

    // 獲得進化の石。
    public EEvolutionStone earnedStoneReward;

    // 獲得きのこ。
    public List<Constants.EAbilityType> earnedMushroomRewards;

    // 各装飾品の上昇度(key) の装備によるアバター情報(Dictionary(key))と進化の石による上昇果、ステータス醸造による上昇度(value)
    public Dictionary<AvatarData, Dictionary<Constants.EIndustryType, int>> upgradedAvatars;
    
    public RaidResultSeed()
    {
        Initialize();
    }

    public void Initialize()
    {
        earnedExp = 0;
        earnedStoneReward = EEvolutionStone.eNone;
        earnedMushroomRewards = new List<Constants.EAbilityType>();
        // upgradedAvatars stays null until a caller assigns it.
        upgradedAvatars = null;
    }

    /// <summary>
    /// Counts the earned mushrooms of the given type; duplicates each count, and a null list gives
    /// 0.
    /// </summary>
    public int MushroomCount(Constants.EAbilityType type)
    {
        if (earnedMushroomRewards == null)
        {
            return 0;
        }

        int count = 0;

        foreach (Constants.EAbilityType i in earnedMushroomRewards)
        {
            if (i == type)
            {
                ++count;
            }
        }

        return count;
    }
}
