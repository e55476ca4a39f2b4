// The game's own constants: the values and small enums its callers name under Constants.
using System;
using System.Linq;
using UnityEngine;

public static class Constants
{
	public const string PATH_BREEDING_RES = "BreedingRes/";

	// Server addresses: the base comes from the setting CRAZYTOWER_SERVER_URL; the callers append the query values.
	public static class URLs
	{
		/// <summary>
		/// Static readonly fields are initialized in textual order, so ServerURL has to stay above
		/// every URL that is built from it. If it moved below them, those fields would concatenate
		/// a null base and hold only their path suffix.
		/// </summary>
		public static readonly string ServerURL = BaseAddress();
		public static readonly string analytic_url = ServerURL + "analytic/post";
		public static readonly string user_file_save_url = ServerURL + "save/upload";
		public static readonly string account_change_url = ServerURL + "account/change?ctid=";
		public static readonly string account_renew_url = ServerURL + "account/renew?fcode=";
		public static readonly string all_gift_url = ServerURL + "gift/all?ctid=";
		public static readonly string assist_avatar_url = ServerURL + "avatar/assist?ctid=";
		public static readonly string jewel_box_get_url = ServerURL + "jewelbox/get?ctid=";
		public static readonly string jewel_box_commit_url = ServerURL + "jewelbox/commit?ctid=";
		public static readonly string friend_list_url = ServerURL + "friend/list?ctid=";
		public static readonly string friend_request_url = ServerURL + "friend/request?";
		public static readonly string sns_friend_request_url = ServerURL + "friend/sns_request";
		public static readonly string friend_request_check_url = ServerURL + "friend/request_check?ctid=";
		public static readonly string accept_friend_request_url = ServerURL + "friend/accept?ctid=";
		public static readonly string friend_delete_url = ServerURL + "friend/delete?ctid=";
		public static readonly string visit_friend_url = ServerURL + "friend/visit?ctid=";
		public static readonly string tower_info_url = ServerURL + "tower/info";
		public static readonly string purchase_inquiry_url = ServerURL + "purchase/inquiry?ctid=";

		/// <summary>
		/// Runs once, during type initialization, so changing the setting afterwards has no effect
		/// until the process restarts. An unset or empty value falls back to a fixed local default.
		/// </summary>
		static string BaseAddress()
		{
			string url = Environment.GetEnvironmentVariable("CRAZYTOWER_SERVER_URL");
			if (string.IsNullOrEmpty(url))
			{
				url = "http://127.0.0.1:5080/";
			}
			return url.EndsWith("/") ? url : url + "/";
		}
	}

	public static class Raid
	{
		public const int SkillSlotNumMax = 3;
		public const int SupportNumMax = 2;
		public const int EnemyNumMax = 5;
		public const int TipsNumMax = 5;
		public const int ContinueJewelPrice = 5;
		/// <summary>
		/// Four entries, one maximum floor count per entry.
		/// </summary>
		public static readonly int[] TowerFloorNumMax = { 10, 20, 30, 50 };
		/// <summary>
		/// Computed again on every read from the current skill table: the highest key plus one. For
		/// keys {0, 3, 7} it returns 8, which is a bound for arrays indexed by skill id. Max throws
		/// InvalidOperationException if dataList is empty.
		/// </summary>
		public static int SkillIdMax { get { return MonsterSkillLibrary.dataList.Keys.Max() + 1; } }
		public const float SkillPointMax = 100f;
		public const float SkillPointRegenTimeMax = 30f;
		public const float AttackCoolTimeMax = 1f;
		public const float CriticalBonus = 1.5f;
		public const float SkillMeteoSpan = 0.2f;
		public const float MonsterLowHP = 0.3f;
		public const float DefaultAttackSpeed = 1f;
		public const float EnemyMoveSpeed = 0.3f;
		public const float EnemyMargine = 0.12f;
		public const float EnemyKnockBackTime = 0.3f;
		public const float ArchEnemyHPGaugeOffset = 0.1f;
		public const float KinokoItemRectWidth = 0.4f;
		public const int KinokoItemRowMax = 5;
		public const float KinokoItemLimitTop = 0.6f;
		public const float KinokoRisingTime = 0.5f;
		public const float KinokoWaitTime = 0.3f;
		public const float KinokoMoveTime = 0.5f;
		public const float KinokoSlideTime = 0.2f;
	}

	public static class Monster
	{
		/// <summary>
		/// A sentinel for "no monster selected". Real indexes start at 0, and
		/// FinalMonsterCandidateIndex uses that first slot.
		/// </summary>
		public const int InvalidMonsterIndex = -1;
		public const int FinalMonsterCandidateIndex = 0;
		public const int FinalMonsterId = 29;
		public const int ValkyrieId = 28;
		public const int TensionPointNormal = 100;
		public const int TensionPointHigh = 200;
		public const int TensionPointSuperHigh = 300;
	}

	public static class TowerDimension
	{
		public const int OriginDimension = 0;
		public const int MaxDimension = 7;
		public const int MaxFloorPerDim = 30;
		public const float DefaultEntranceY = 0f;
	}

	public static class AvatarRelatedConstants
	{
		public const int NoJob = 0;
		public const int MaxValueForNormalAbility = 10;
		public const int MaxValueForCraziness = 100;
	}

	public static class JewelValue
	{
		public const float DeliverlyTime = 10f;
	}

	public static class CharacterID
	{
		public const int ID4 = 3;
	}

	public static class PrefabName
	{
		public const string PrefabNameForApplicationData = "ApplicationDataManager";
	}

	public static class EventType
	{
		public const int NewAvatar = 1;
		public const int BelongCharacter = 2;
	}

	public static class IndustryColor
	{
		public static readonly Color32 Residential = new Color32(255, 255, 255, 255);
		public static readonly Color32 Food = new Color32(82, 255, 106, 255);
		public static readonly Color32 Entertainment = new Color32(255, 239, 34, 255);
		public static readonly Color32 Service = new Color32(34, 140, 255, 255);
		public static readonly Color32 Retail = new Color32(255, 98, 86, 255);

		/// <summary>
		/// Only the four shop industries have their own colour. Any other value, including a
		/// residential floor's 0, falls through to the Residential colour.
		/// </summary>
		public static Color32 GetIndustryColor(EIndustryType type)
		{
			switch (type)
			{
			case EIndustryType.eFood: return Food;
			case EIndustryType.eEntertainment: return Entertainment;
			case EIndustryType.eService: return Service;
			case EIndustryType.eRetail: return Retail;
			}
			return Residential;
		}

		/// <summary>
		/// Same colour mapping as GetIndustryColor, but keyed by ability index. eMax (NumMax) and
		/// any out-of-range value get the Residential colour.
		/// </summary>
		public static Color32 GetAbilityColor(EAbilityType type)
		{
			switch (type)
			{
			case EAbilityType.eFood: return Food;
			case EAbilityType.eEntertainment: return Entertainment;
			case EAbilityType.eService: return Service;
			case EAbilityType.eRetail: return Retail;
			}
			return Residential;
		}
	}

	// Index of an ability in 4-slot arrays; NumMax (= eMax) stands for "none / the average".
	public enum EAbilityType { eFood, eEntertainment, eService, eRetail, eMax, NumMax = eMax }

	// A floor's IndustryType value (0 is residential).
	public enum EIndustryType { eFood = 1, eEntertainment, eService, eRetail }

	/// <summary>
	/// Job numbers its values 0 to 3 in the same order as EAbilityType, while EIndustryType starts
	/// at 1. An int cast between them is therefore off by one: (Job)1 is Entertainment, but
	/// (EIndustryType)1 is eFood.
	/// </summary>
	public enum Job { Food, Entertainment, Service, Retail }

	// PetTowerDataTable mTowerRank - 1.
	public enum ERaidTowerGrade { eNone = -1, eLow, eMiddle, eHigh, eBabel }

	// MonsterSkill.type; 0 is a plain skill that none of these cases handles.
	public enum ESkillType { eBuffAbility = 1, eBuffAttack, eBerserker, eBuffArmor, eRandom }

	// ApplicationData.GameMode values.
	public enum EGameMode { eNormal, eBattle, eFeeding, eRaid, eMoveFloor }

	public enum Scene { GAME = 2 }

	// Popup numbers; they must stay clear of the callers' own popup numbers (BattleController tests no == 101).
	public enum PatchPopupState { PPS_PATCH_CONFIRM = 100, PPS_PATCH_ERROR = 101 }
}
