/*
 * Static damage formulas for raid battles. CalcMonsterNormalDamage scores a monster's hit on an
 * enemy from its highest ability plus the ability that matches the enemy's type. It then applies
 * the critical bonus and the attack and berserker buffs. CalcEnemyDamage scales an enemy's attack
 * power down by the monster's matching ability and armor buffs. Both read MonsterWork.buffs and
 * skip entries whose skillWork is null.
 */
using System;
using UnityEngine;

public class RaidBattleCalculator
{
    /// <summary>
    /// モンスターがテキストのみのスキルを使用した時の計算式。
    /// </summary>
    /// <param name="monsterWork">使用したモンスターの情報。</param>
    /// <param name="enemy">プレイヤーと会敵している敵。</param>
    /// <returns>ダメージ。</returns>
    public static Damage CalcMonsterNormalDamage(MonsterWork monsterWork, RaidEnemyController enemy)
    {
        // アビリティ最大値
        int ability_max = monsterWork.GetHighestAbilityValue();

        // 属性と同じアビリティ
        Constants.EAbilityType enemy_ability = enemy.enemyWork.ability;

        // 属性と同じアビリティ値
        int sameability_value = monsterWork.GetAbility(enemy_ability);

        // 全バフ値
        int buff_value_ability = 0;
        int buff_value_attack = 0;
        int buff_value_critical = 0;

        // For each buff type, only the ratio of the last matching entry in the array is kept;
        // ratios are not summed.
        foreach (SkillEffectWork work in monsterWork.buffs)
        {
            if (work == null || work.skillWork == null)
            {
                continue;
            }

            MonsterSkill skill = work.skillWork.data;

            switch ((Constants.ESkillType)skill.type)
            {
                case Constants.ESkillType.eBuffAbility:
                    // Ability buffs count only when they target the enemy's ability type.
                    if ((int)enemy_ability == skill.ability)
                    {
                        buff_value_ability = skill.ratio;
                    }
                    break;
                case Constants.ESkillType.eBuffAttack:
                        buff_value_attack = skill.ratio;
                    break;
                case Constants.ESkillType.eBerserker:
                        buff_value_critical = skill.ratio;
                    break;
                default:
                    break;
            }
        }
        
        // The hit is critical when the enemy's type is the monster's highest ability, ties
        // included.
        bool isCritical = monsterWork.IsPrimaryAbiliy(enemy_ability);

        if (0 != buff_value_ability)
        {
            // Integer math truncates: a value of 50 with a ratio of 20 becomes 50 × 120 / 100 =
            // 60.
            sameability_value = sameability_value * (100 + buff_value_ability) / 100;
        }

        // テキストのみスキル威力計算
        float damage_volume = Math.Max(ability_max + sameability_value, 1);
        float finalDamage = damage_volume;
        if (isCritical)
        {
            // Critical bonus is applied before the percentage buffs, so those buffs scale it as
            // well.
            finalDamage *= Constants.Raid.CriticalBonus;
        }
        
        if (buff_value_attack != 0)
        {
            finalDamage = (finalDamage * (100 + buff_value_attack)) / 100f;
        }

        if (buff_value_critical != 0)
        {
            finalDamage = (finalDamage * (100 + buff_value_critical)) / 100f;
        }
        
        return new Damage()
        {
            volume = finalDamage,
            isCritical = isCritical
        };
    }

    /// <summary>
    /// 敵（雑魚、ボス共通）がモンスターに対して攻撃した時の計算式。
    /// </summary>
    /// <param name="enemy">攻撃する敵。</param>
    /// <param name="monsterWork">攻撃された先のモンスターの情報。</param>
    /// <returns>ダメージ。</returns>
    public static float CalcEnemyDamage(RaidEnemyController enemy, MonsterWork monsterWork)
    {
        Constants.EAbilityType enemy_ability = enemy.enemyWork.ability;

        // Clamped to at least 1 before any buff is applied.
        int ability_value = Math.Max(monsterWork.GetAbility(enemy_ability), 1);

        int buff_value = 0;
        
        foreach (SkillEffectWork work in monsterWork.buffs)
        {
            if (work == null || work.skillWork == null)
            {
                continue;
            }

            MonsterSkill skill = work.skillWork.data;

            switch ((Constants.ESkillType)skill.type)
            {
                case Constants.ESkillType.eBuffAbility:
                    if (skill.ability == (int)enemy_ability)
                    {
                        // Unlike the monster formula, matching ability buffs compound here: each
                        // one multiplies the running value.
                        ability_value = ability_value * (100 + skill.ratio) / 100;
                    }
                    break;
                case Constants.ESkillType.eBuffArmor:
                    // The armor ratio is a plain percentage of the damage, so 50 halves it. The
                    // last armor buff in the array wins.
                    buff_value = skill.ratio;
                    break;
                default:
                    break;
            }
        }

        // Capping at 129 keeps the factor (130 − ability) at 1 or more, so an enemy always deals
        // some damage.
        ability_value = System.Math.Min(ability_value, 129);

        // Example: AtkP 100 against ability 30 gives 100 × 100 / 100 = 100. Against the cap it
        // gives 1.
        float damage = (float)enemy.EnemyData.AtkP * (130 - ability_value) / 100.0f;

        if (buff_value != 0)
        {
            damage = (damage * buff_value) / 100f;
        }
        
        // Rounded up to a whole number, then returned as float.
        return Mathf.CeilToInt(damage);
    }
}
