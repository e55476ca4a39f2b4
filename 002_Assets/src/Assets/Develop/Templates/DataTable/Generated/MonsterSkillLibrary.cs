/*
 * Loads every row of "MonsterSkillTable" into a MonsterSkill and keeps them in a static dictionary
 * keyed by skill id. GetData looks one up, and ForEach walks them all with an optional filter.
 * Reset empties the dictionary, which Load needs before a second run because it only adds.
 * MonsterSkill itself is a plain record whose properties expose the raw fields, picking Japanese
 * or English text by the device language.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MonsterSkill
{
    /// <summary>
    /// The category value of support skills, compared against the category field.
    /// </summary>
    public static class Category { public const int Support = 2; }
    public int id;
    public int category;
    public int type;
    public int cost;
    public string icon;
    public string icon2;
    public string nameJp;
    public string nameEn;
    public string effect;
    public int effectStart;
    public int hit;
    public string se1;
    public int se1Start;
    public string se2;
    public int se2Start;
    public int coolTime;
    public int varia1;
    public int varia2;
    public string commentJp;
    public string commentEn;
    public int level;
    public int randomLevel;
    public int ratio;
    public int time;
    public int ability;

    /// <summary>
    /// Returns Japanese only when the device system language is Japanese. Every other language,
    /// Korean included, gets the English name.
    /// </summary>
    public string Name
    {
        get
        {
            if (LibraryManager.IsJapaneseLanguage())
            {
                return nameJp;
            }
            return nameEn;
        }
    }
    public string Effect
    {
        get
        {
            return effect;
        }
    }

    public int CoolTime
    {
        get
        {
            return coolTime;
        }
    }

    public int Varia1
    {
        get
        {
            return varia1;
        }
    }

    public int Varia2
    {
        get
        {
            return varia2;
        }
    }

    public string Comment
    {
        get
        {
            if (LibraryManager.IsJapaneseLanguage())
            {
                return commentJp;
            }
            return commentEn;
        }
    }

	public int Level
	{
		get
		{
			return level;
		}
	}

	public int RandomLevel
	{
		get
		{
			return randomLevel;
		}
	}

	public int Ratio
	{
		get
		{
			return ratio;
		}
	}

    /// <summary>
    /// Casts the stored integer to the enum without a range check; AbilityValue returns the same
    /// integer uncast.
    /// </summary>
    public Constants.EAbilityType Ability
    {
        get
        {
            return (Constants.EAbilityType)ability;
        }
    }

    public int AbilityValue
    {
        get
        {
            return ability;
        }
    }
}

public class MonsterSkillLibrary : MonoBehaviour
{

    public static Dictionary<int, MonsterSkill> dataList = new Dictionary<int, MonsterSkill>();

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
        Hashtable tables = BriterenDataTableManager.Instance.GetTable("MonsterSkillTable");

        foreach (string record in tables.Keys)
        {
            // まとめてデータ収集
            Hashtable table = (Hashtable)tables[record];
            MonsterSkill skillData = new MonsterSkill();

            // 1行目
            skillData.id = int.Parse(table["mID"].ToString());
            skillData.category = int.Parse(table["mCategory"].ToString());
            skillData.type = int.Parse(table["mType"].ToString());
            skillData.nameJp = table["mNameJp"].ToString();
            skillData.nameEn = table["mNameEn"].ToString();
            skillData.icon = table["mIcon"].ToString();
            skillData.icon2 = table["mIcon2"].ToString();
            skillData.cost = (int)table["mCost"];
            skillData.coolTime = (int)table["mCoolTime"];
            skillData.varia1 = (int)table["mVaria1"];
            skillData.varia2 = (int)table["mVaria2"];
            skillData.effect = table["mEffect"].ToString();
            skillData.effectStart = (int)table["mEffectStart"];
            skillData.hit = (int)table["mHit"];
            skillData.se1 = table["mSe1"].ToString();
            skillData.se1Start = (int)table["mSe1Start"];
            skillData.se2 = table["mSe2"].ToString();
            skillData.se2Start = (int)table["mSe2Start"];
            skillData.commentJp = table["mCommentJp"].ToString();
            skillData.commentEn = table["mCommentEn"].ToString();
            skillData.level = (int)table["mLevel"];
            skillData.randomLevel = (int)table["mRandomLevel"];
            skillData.ratio = (int)table["mRatio"];
            skillData.time = (int)table["mTime"];
            skillData.ability = (int)table["mAbility"];

            // 辞書に登録
            dataList.Add(skillData.id, skillData);
        }
    }

    /// <summary>
    /// Returns null when the id isn't loaded, including before Load has run.
    /// </summary>
    public static MonsterSkill GetData(int id)
    {
        if (dataList.ContainsKey(id))
        {
            return dataList[id];
        }

        return null;
    }

    public static void Reset()
    {
        dataList.Clear();
    }

    /// <summary>
    /// A null action makes this a no-op, a null filter lets every skill through, and null entries
    /// are skipped. For example, the filter s =&gt; s.category == MonsterSkill.Category.Support
    /// visits only support skills.
    /// </summary>
    public static void ForEach(Action<MonsterSkill> action, Func<MonsterSkill, bool> filter)
    {
        if (action == null)
        {
            return;
        }

        // The action must not add or remove dictionary entries, since changing a Dictionary while
        // enumerating it throws InvalidOperationException.
        foreach (MonsterSkill data in dataList.Values)
        {
            if (data == null)
            {
                continue;
            }
            if (filter != null && !filter(data))
            {
                continue;
            }
            action(data);
        }
    }
}
