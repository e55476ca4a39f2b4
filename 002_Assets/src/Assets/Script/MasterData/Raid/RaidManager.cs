// The game's raid: tower choice and records, the floors of a tower, the floor battle (monster, enemies, skills, drops), floor clear, tower clear, continue, lose and the return home.
using System;
using System.Collections.Generic;
using UnityEngine;
using GameTables;
using CrazyTowerDatabase;

/// <summary>
/// A singleton component that runs one raid. InitRaidMode sets the monster and clears the tower, so
/// SetTowerInfo or SetTutorialTowerInfo must follow it. StartRaidMode then opens the first floor,
/// and Update runs the fight while the state is Fight. A floor clear, tower clear, loss or quit
/// leads through ReturnHome and OnAvatarUpgradeEnd to TerminateRaidMode. The static monsterWork and
/// totalResultSeed keep the monster's battle state and the run's totals across floors.
/// </summary>
public class RaidManager : MonoBehaviour
{
	/// <summary>
	/// Indices 0 to 12: groups of four per grade, and index 12 sits alone in the last group because
	/// 12 / 4 = 3 and LastTowerIndex caps at 12.
	/// </summary>
	private const int TowerNumMax = 13;
	private const int TowerNumPerGrade = 4;
	/// <summary>
	/// GenerateFloors gives the last floor BossFloorType and every other floor NormalFloorType;
	/// CreateEnemyList adds the tower boss only on the boss type.
	/// </summary>
	private const int BossFloorType = 1;
	private const int NormalFloorType = 2;
	/// <summary>
	/// Used when RaidDebugger.EnemyCount is 0 and the raid is the tutorial one.
	/// </summary>
	private const int TutorialEnemyCount = 3;
	/// <summary>
	/// OnLotteryEnemyDrop uses this percentage whenever RaidDebugger.MushroomRatio equals
	/// DebugMushroomDefault; any other value is taken as the percentage itself, so 0 never drops
	/// and 100 or more drops on every kill.
	/// </summary>
	private const int DefaultMushroomRatio = 20;
	private const int DebugMushroomDefault = 101;
	/// <summary>
	/// Passed as the last argument of CallPopUp when OpenPausePopup opens the pause popup.
	/// </summary>
	private const int PopupPause = 1;
	/// <summary>
	/// Seconds UpdateSpawn waits between two spawns.
	/// </summary>
	private const float EnemySpawnSpan = 1.0f;
	/// <summary>
	/// Minimum length of the Spell state; isSpellProduction clears only once this has run out and
	/// no meteor production is running.
	/// </summary>
	private const float SpellTime = 1.0f;
	/// <summary>
	/// Seconds after a swing starts when UpdateMonster calls OnMonsterAttack itself if nothing has
	/// called it first.
	/// </summary>
	private const float AttackHitDelay = 0.5f;
	/// <summary>
	/// Base height of a buff effect above the monster; StartBuff adds the monster's own offset and
	/// 0.05 per slot so buffs stack.
	/// </summary>
	private const float BuffEffectY = 0.3f;
	private const float CameraOffsetY = 0.1f;

	/// <summary>
	/// IsTutorial looks only at the last key, so raids count as tutorial until t_Raid03 is
	/// finished; SkipTutorial and ResetTutorialFlags act on all three.
	/// </summary>
	private static readonly string[] TutorialKeys = { "t_Raid01", "t_Raid02", "t_Raid03" };
	/// <summary>
	/// Indexed by EAbilityType in GetKinokoName, so the order must match the ability enum.
	/// </summary>
	private static readonly string[] AbilityKeys = { "food", "enter", "service", "retail" };
	/// <summary>
	/// StoneColors and StoneColorTags share one index, (stone id - 1) / 3, which is also the tower
	/// attribute in StoneOf.
	/// </summary>
	private static readonly string[] StoneColors = { "Green", "Yellow", "Blue", "Red" };
	private static readonly string[] StoneColorTags = { "[#9AD76D]", "[#FEF779]", "[#86D7F6]", "[#F05048]" };

	/// <summary>
	/// Set by the first Awake or by Instance, and cleared by OnDestroy only when it still points to
	/// the destroyed component.
	/// </summary>
	private static RaidManager self;

	/// <summary>
	/// Rebuilt by SetupMonsterWork in InitRaidMode and again in StartRaidMode; its skill point,
	/// cooldowns and buffs carry over from floor to floor.
	/// </summary>
	public static MonsterWork monsterWork = new MonsterWork();
	/// <summary>
	/// Run totals (exp, mushrooms, stone, avatar upgrades), reset in StartRaidMode.
	/// </summary>
	public static RaidResultSeed totalResultSeed = new RaidResultSeed();

	private MonsterController monster;
	/// <summary>
	/// Handed back to UIController.FeedingMode when the raid ends.
	/// </summary>
	private int floorId;
	/// <summary>
	/// -1 until SetTowerInfo; SaveGlobalRecord writes under this index.
	/// </summary>
	private int towerIndex = -1;
	private PetTowerData towerData;
	/// <summary>
	/// The tower's stored progress. Its randomSeed seeds the floors, the enemy lists and the drop
	/// indices, so a resumed tower shows the same floors and enemies.
	/// </summary>
	private RaidTowerGlobalRecord record;
	/// <summary>
	/// Zero-based index into floors.
	/// </summary>
	private int currentFloor;
	private int floorMax;
	private List<RaidFloorData> floors = new List<RaidFloorData>();
	/// <summary>
	/// In a tutorial raid the record is never saved, the boss is not added and enemy hits cannot
	/// take life below 1.
	/// </summary>
	private bool isTutorialRaid;
	/// <summary>
	/// Set while the monster is shown in a menu through DisplaySwitch; RecallMonsterFromMenu undoes
	/// the display only when it is set.
	/// </summary>
	private bool isMonsterOnMenu;

	private RaidFloorController floorController;
	private RaidBattleWork battleWork = new RaidBattleWork();
	/// <summary>
	/// Each spawned enemy mapped to its index in enemyList, compared with enemyHealIndex and
	/// enemySkillIndex when drops are drawn.
	/// </summary>
	private Dictionary<RaidEnemyController, int> spawnOrder = new Dictionary<RaidEnemyController, int>();
	/// <summary>
	/// Enemies whose Attack state has already been handled, so EnemyAttack runs once per entry into
	/// Attack, not once per frame.
	/// </summary>
	private HashSet<RaidEnemyController> attackingEnemies = new HashSet<RaidEnemyController>();
	/// <summary>
	/// Exp of the enemies killed on this floor, turned into earnedExp by CalcEarnedExp at
	/// FloorClear.
	/// </summary>
	private int floorExp;
	private int earnedExp;

	/// <summary>
	/// Set by CastSkill and cleared by OnMonsterSpell, so a skill is resolved only once even if
	/// OnMonsterSpell is called again.
	/// </summary>
	private SkillWork castingWork;
	private MonsterSkill castingSkill;
	/// <summary>
	/// True while a spell is playing; it holds the monster in Spell and stops the floor from
	/// clearing.
	/// </summary>
	private bool isSpellProduction;
	private float spellTimer;
	/// <summary>
	/// True from the start of a swing until OnMonsterAttack lands the hit.
	/// </summary>
	private bool isAttackPending;
	private float attackHitTimer;

	private UIPopUpMenu popup;

	public static bool IsInstantiated { get { return self != null; } }

	/// <summary>
	/// Creates a GameObject with the component when none exists; AddComponent runs Awake, which
	/// registers the new component as self.
	/// </summary>
	public static RaidManager Instance
	{
		get
		{
			if (self == null)
			{
				GameObject obj = new GameObject("RaidManager");
				self = obj.AddComponent<RaidManager>();
			}
			return self;
		}
	}

	void Awake()
	{
		// A second instance does not replace the first.
		if (self == null)
		{
			self = this;
		}
	}

	void OnDestroy()
	{
		if (self == this)
		{
			self = null;
		}
	}

	#region State

	public MonsterController Monster { get { return monster; } }
	public int FloorId { get { return floorId; } }
	public PetTowerData TowerData { get { return towerData; } }
	public int CurrentFloor { get { return currentFloor; } }
	public int FloorMax { get { return floorMax; } }
	public int NextFloor { get { return currentFloor + 1; } }
	/// <summary>
	/// Also true while RaidBattleController plays a meteor production, which can outlast
	/// spellTimer.
	/// </summary>
	public bool IsSpellProduction { get { return isSpellProduction || RaidBattleController.Instance.IsMeteoProduction; } }

	public string GetTowerName()
	{
		// Needs towerData, so it fails before SetTowerInfo.
		return LibraryManager.IsJapaneseLanguage() ? towerData.NameJ : towerData.NameE;
	}

	public Constants.EAbilityType GetAttribute()
	{
		return towerData.Attribute;
	}

	public Constants.ERaidTowerGrade GetGrade()
	{
		// Gives eLow while no tower is set.
		return towerData != null ? towerData.Grade : Constants.ERaidTowerGrade.eLow;
	}

	/// <summary>
	/// Stops at the end of floors, so fewer than count types can come back: with 10 floors, start 8
	/// and count 5 give 2 types.
	/// </summary>
	public Constants.EAbilityType[] GetFloorTypes(int start, int count)
	{
		List<Constants.EAbilityType> types = new List<Constants.EAbilityType>();
		for (int i = start; i < start + count && i < floors.Count; i++)
		{
			types.Add(AbilityOf(floors[i]));
		}
		return types.ToArray();
	}

	public RaidFloorData GetCurrentFloorData()
	{
		// Throws when floors is empty, that is before SetTowerInfo.
		return floors[currentFloor];
	}

	public RaidFloorController GetCurrentFloorController()
	{
		return floorController;
	}

	public int GetEnemyLeft()
	{
		return battleWork.enemyLeft;
	}

	public int GetEarnedExp()
	{
		return earnedExp;
	}

	/// <summary>
	/// True on the last floor: floorMax 10 and currentFloor 9 give NextFloor 10, and 10 &lt;= 10.
	/// </summary>
	public bool HasTowerCleared()
	{
		return floorMax <= NextFloor;
	}

	public bool IsTutorial()
	{
		// Also true when the tutorial's last step is unfinished, even if the tower itself is not
		// the tutorial one.
		return isTutorialRaid || !TutorialManager.IsFinish(TutorialKeys[TutorialKeys.Length - 1]);
	}

	public bool NeedResumePause()
	{
		// The fight is running and not already paused.
		return battleWork.state == RaidState.Fight && !ApplicationDataManager.AppData.IsPause;
	}

	public bool IsEnemyPause()
	{
		// Enemies also stay still once the raid is lost.
		return ApplicationDataManager.AppData.IsPause || battleWork.state == RaidState.Lose;
	}

	public bool IsGameOver()
	{
		return battleWork.state == RaidState.GameOver || battleWork.state == RaidState.Lose;
	}

	public bool IsRangedDisabled()
	{
		return battleWork.isTutorial;
	}

	public tk2dSpriteCollectionData GetFloorSpriteCollection(string collectionName)
	{
		return FloorManager.Instance.GetFloorSpriteCollection(collectionName);
	}

	public static RaidFloorData GetFloorData(int floor)
	{
		// Gives null instead of throwing when no manager exists or the floor is out of range.
		if (self == null || floor < 0 || self.floors.Count <= floor)
		{
			return null;
		}
		return self.floors[floor];
	}

	private static Constants.EAbilityType AbilityOf(RaidFloorData fd)
	{
		// IndustryType counts from 1 and abilities from 0: IndustryType 3 gives ability 2, and 0
		// or values past retail are clamped into the range.
		return (Constants.EAbilityType)Mathf.Clamp(fd.IndustryType - 1, 0, (int)Constants.EAbilityType.eRetail);
	}

	#endregion

	#region Monster and skills

	public static bool IsMonsterRaidable(MonsterController mon)
	{
		// Eggs and rank 0 monsters cannot raid.
		return mon != null && !mon.IsEgg && 0 < mon.Rank;
	}

	/// <summary>
	/// Clears the tower and its data, so SetTowerInfo must come after this call, not before.
	/// </summary>
	public void InitRaidMode(MonsterController mon, int floorId_)
	{
		monster = mon;
		floorId = floorId_;
		towerIndex = -1;
		towerData = null;
		isTutorialRaid = false;
		isMonsterOnMenu = false;
		SetupMonsterWork();
	}

	public MonsterWork GetMonsterWork()
	{
		return monsterWork;
	}

	public MonsterSkill GetSkill(int slot)
	{
		// A non-zero RaidDebugger.MonsterSkills entry replaces the monster's own skill in that
		// slot.
		int debugId = RaidDebugger.MonsterSkills[slot];
		if (debugId != 0)
		{
			return MonsterSkillLibrary.GetData(debugId);
		}
		MonsterSkill skill = monster.Skill(slot);
		return skill != null && skill.id != 0 ? skill : null;	// skill 0 is the table's "none"
	}

	/// <summary>
	/// RaidDebugger.SupportSkills overrides a slot unless it holds -1. Otherwise only slot 0 has a
	/// skill, the monster's SupportSkill. Missing skills are left out, so the array can be shorter
	/// than SupportNumMax and its indices shift down.
	/// </summary>
	public MonsterSkill[] SupportSkills()
	{
		List<MonsterSkill> skills = new List<MonsterSkill>();
		for (int i = 0; i < Constants.Raid.SupportNumMax; i++)
		{
			int debugId = RaidDebugger.SupportSkills[i];
			MonsterSkill skill = debugId != -1 ? MonsterSkillLibrary.GetData(debugId) : (i == 0 ? monster.SupportSkill() : null);
			if (skill != null && skill.id != 0)
			{
				skills.Add(skill);
			}
		}
		return skills.ToArray();
	}

	public void SetMonsterOnMenu(Transform offset)
	{
		// Undoes an earlier display first, so DisplaySwitch is never applied twice.
		RecallMonsterFromMenu();
		monster.DisplaySwitch(offset, LayerMask.NameToLayer("UIComponent"));
		isMonsterOnMenu = true;
	}

	public void RecallMonsterFromMenu()
	{
		if (!isMonsterOnMenu)
		{
			return;
		}
		isMonsterOnMenu = false;
		monster.UndoDisplay();
	}

	/// <summary>
	/// Fills monsterWork from the monster: the industry values by ability index, life, the skills
	/// of each slot, and the support skills as buffs that never run out.
	/// </summary>
	private void SetupMonsterWork()
	{
		monsterWork.Initialize();
		int[] values = monster.IndustryValues();
		for (int i = 0; i < values.Length; i++)
		{
			monsterWork.SetAbility((Constants.EAbilityType)i, values[i]);
		}
		// At least 1, so a monster with MaxHp 0 still starts alive.
		monsterWork.lifeMax = monsterWork.life = Mathf.Max(monster.MaxHp, 1);

		for (int slot = 0; slot < Constants.Raid.SkillSlotNumMax; slot++)
		{
			MonsterSkill skill = GetSkill(slot);
			if (skill != null)
			{
				monsterWork.InitSkill(slot, skill);
			}
		}

		MonsterSkill[] supports = SupportSkills();
		for (int i = 0; i < supports.Length; i++)
		{
			monsterWork.InitSupportSkill(i, supports[i]);
			SkillWork work = monsterWork.GetSupportSkill(i);
			if (work.data != null)
			{
				// A negative effectTimeMax makes UpdateSkills skip the buff, so it stays for the
				// whole raid.
				work.effectTimeMax = -1f;
				// Support buffs take the buff entries after the SkillSlotNumMax skill slots, one
				// per support skill.
				monsterWork.buffs[Constants.Raid.SkillSlotNumMax + i].skillWork = work;
			}
		}
	}

	/// <summary>
	/// Requests the state and applies it in the same call.
	/// </summary>
	private void ChangeMonsterState(MonsterState state)
	{
		monsterWork.RequestChangeState(state);
		monsterWork.ChangeState(state);
	}

	private bool HasSkill(SkillWork work)
	{
		return work.data != null || work.randomData != null;
	}

	/// <summary>
	/// A skill can be queued only during Fight, off cooldown, not already queued, and with enough
	/// skill points unless RaidDebugger.InfiniteSpell is set.
	/// </summary>
	private bool CanUseSkill(SkillWork work)
	{
		return battleWork.state == RaidState.Fight
			&& work.coolTimeLeft <= 0f
			&& !battleWork.IsSkillReserved(work.slot)
			&& (RaidDebugger.InfiniteSpell || work.cost <= monsterWork.skillPoint);
	}

	/// <summary>
	/// Called by the skill panel. It queues the slot and pays the cost at once; a queue that
	/// refuses the slot costs nothing. The skill itself runs later, when UpdateMonster pops it in
	/// the Wait state.
	/// </summary>
	public void OnMonsterSkillSelected(int slot)
	{
		SkillWork work = monsterWork.GetSkill(slot);
		if (!HasSkill(work) || !CanUseSkill(work) || ApplicationDataManager.AppData.IsPause)
		{
			return;
		}
		if (!battleWork.PushSkill(slot))
		{
			return;
		}
		if (!RaidDebugger.InfiniteSpell)
		{
			monsterWork.skillPoint -= work.cost;
		}
	}

	/// <summary>
	/// Picks the skill when the queued slot is cast, so a random skill is drawn now, not at
	/// selection. The cooldown starts here, and the monster stays in Spell for at least SpellTime.
	/// </summary>
	private void CastSkill(int slot)
	{
		castingWork = monsterWork.GetSkill(slot);
		castingSkill = castingWork.IsRandom() ? LotteryRandomSkill(castingWork.randomData) : castingWork.data;
		castingWork.coolTimeLeft = castingWork.CoolTime;
		ChangeMonsterState(MonsterState.Spell);
		isSpellProduction = true;
		spellTimer = SpellTime;
		monster.Spell();
		// A null skill still plays the spell animation but has no effect.
		if (castingSkill != null)
		{
			OnMonsterSpell();
		}
	}

	/// <summary>
	/// Draws from the non-random skills whose randomLevel is between 1 and the random skill's
	/// level. Sorting by id gives RaidDebugger.RandomSkillCounter a fixed cycle. With no candidate
	/// the random skill itself comes back.
	/// </summary>
	private MonsterSkill LotteryRandomSkill(MonsterSkill random)
	{
		List<MonsterSkill> skills = new List<MonsterSkill>();
		MonsterSkillLibrary.ForEach(skills.Add, s => s.type != (int)Constants.ESkillType.eRandom && 0 < s.randomLevel && s.randomLevel <= random.randomLevel);
		if (skills.Count == 0)
		{
			return random;
		}
		skills.Sort((a, b) => a.id.CompareTo(b.id));
		if (RaidDebugger.RandomSkillDebug)
		{
			MonsterSkill skill = skills[RaidDebugger.RandomSkillCounter % skills.Count];
			RaidDebugger.RandomSkillCounter++;
			return skill;
		}
		return skills[UnityEngine.Random.Range(0, skills.Count)];
	}

	/// <summary>
	/// Clears the casting fields first, so a second call for the same cast does nothing.
	/// </summary>
	public void OnMonsterSpell()
	{
		if (castingSkill == null)
		{
			return;
		}
		MonsterSkill skill = castingSkill;
		int slot = castingWork.slot;
		castingSkill = null;
		castingWork = null;

		switch ((Constants.ESkillType)skill.type)
		{
		case Constants.ESkillType.eBuffAbility:
		case Constants.ESkillType.eBuffAttack:
		case Constants.ESkillType.eBerserker:
		case Constants.ESkillType.eBuffArmor:
			StartBuff(slot, skill);
			break;
		default:
			// A skill with more than one hit goes to the meteor production, which can call
			// CreateMeteo; a single-hit skill strikes every living enemy once.
			if (1 < skill.hit)
			{
				RaidBattleController.Instance.StartMeteoProduction(skill);
			}
			else
			{
				foreach (RaidEnemyController enemy in AliveEnemies())
				{
					DamageEnemy(enemy, SkillDamage(skill, enemy));
				}
			}
			break;
		}
	}

	/// <summary>
	/// One hit on one living enemy chosen at random; with no enemy left it does nothing.
	/// </summary>
	public void CreateMeteo(MonsterSkill skill)
	{
		List<RaidEnemyController> alive = AliveEnemies();
		if (alive.Count == 0)
		{
			return;
		}
		RaidEnemyController target = alive[UnityEngine.Random.Range(0, alive.Count)];
		DamageEnemy(target, SkillDamage(skill, target));
	}

	/// <summary>
	/// The normal attack damage scaled by the skill's ratio in percent: volume 80 with ratio 150
	/// gives 120. A ratio of 0 or below leaves the damage unchanged.
	/// </summary>
	private Damage SkillDamage(MonsterSkill skill, RaidEnemyController enemy)
	{
		Damage damage = RaidBattleCalculator.CalcMonsterNormalDamage(monsterWork, enemy);
		if (0 < skill.ratio)
		{
			damage.volume = damage.volume * skill.ratio / 100f;
		}
		return damage;
	}

	/// <summary>
	/// Replaces whatever buff the slot held, ending it first so a berserker flag or effect object
	/// is not left behind. The duration is at least 1 second.
	/// </summary>
	private void StartBuff(int slot, MonsterSkill skill)
	{
		SkillEffectWork buff = monsterWork.buffs[slot];
		EndBuff(buff);

		SkillWork work = new SkillWork();
		work.Initialize();
		work.slot = slot;
		work.data = skill;
		work.effectTimeMax = work.effectTimeLeft = Mathf.Max(skill.time, 1);
		buff.skillWork = work;
		buff.order = slot;
		if ((Constants.ESkillType)skill.type == Constants.ESkillType.eBerserker)
		{
			monsterWork.berserker = true;
		}

		buff.effect = SkillEffectSpawner.Create(skill.icon2);
		if (buff.effect != null)
		{
			// Higher slots float higher: slot 2 sits 0.1 above slot 0.
			buff.targetY = BuffEffectY + monsterWork.buffEffectOffsetY + slot * 0.05f;
			buff.effect.Trans.parent = monster.transform;
			buff.effect.Trans.localPosition = new Vector3(0f, buff.targetY, -0.1f);
		}
	}

	/// <summary>
	/// On an empty buff it only resets the fields.
	/// </summary>
	private void EndBuff(SkillEffectWork buff)
	{
		if (buff.skillWork != null && (Constants.ESkillType)buff.skillWork.data.type == Constants.ESkillType.eBerserker)
		{
			monsterWork.berserker = false;
		}
		if (buff.effect != null)
		{
			Destroy(buff.effect.gameObject);
		}
		buff.skillWork = null;
		buff.effect = null;
	}

	/// <summary>
	/// Loads and instantiates the skill icon prefab, then points its first sprite at iconName when
	/// the icon has sprites.
	/// </summary>
	public static UISkillIcon CreateSkillIcon(string iconName)
	{
		GameObject obj = Instantiate(Resources.Load("UIRes/Raid/SkillIcon", typeof(GameObject))) as GameObject;
		UISkillIcon icon = obj.GetComponent<UISkillIcon>();
		if (icon.sprites != null && 0 < icon.sprites.Length)
		{
			icon.sprites[0].spriteId = icon.sprites[0].GetSpriteIdByName(iconName);
		}
		icon.InitSetting(iconName);
		return icon;
	}

	#endregion

	#region Towers and records

	/// <summary>
	/// Loads the tower, its record and the floor to resume from, clamped into 0 to floorMax - 1.
	/// RaidDebugger.StartFloor overrides this: a positive value is a 1-based floor and a negative
	/// one counts down from the top. With floorMax 10, 3 gives 2, 15 gives 9 and -2 gives 8. The
	/// floors are rebuilt from the record's seed.
	/// </summary>
	public void SetTowerInfo(int index)
	{
		towerIndex = index;
		towerData = FindTower(index);
		isTutorialRaid = false;
		record = GetGlobalRecord(index);
		floorMax = towerData.FloorNumMax;
		currentFloor = Mathf.Clamp(record.nextFloorNumber, 0, floorMax - 1);

		int start = RaidDebugger.StartFloor;
		if (0 < start)
		{
			currentFloor = Mathf.Min(start, floorMax) - 1;
		}
		else if (start < 0)
		{
			currentFloor = Mathf.Max(floorMax + start, 0);
		}
		GenerateFloors(record.randomSeed);
	}

	/// <summary>
	/// Reuses tower 0 but with a single floor built from seed 0.
	/// </summary>
	public void SetTutorialTowerInfo()
	{
		SetTowerInfo(0);
		isTutorialRaid = true;
		floorMax = 1;
		currentFloor = 0;
		GenerateFloors(0);
	}

	public RaidTowerGlobalRecord GetGlobalRecord(int index)
	{
		RaidTowerGlobalEntity entity = RaidTowerGlobalEntityManager.GetEntity(index);
		if (entity == null)
		{
			// A tower with no stored entity starts from RaidTowerGlobalRecord.New.
			return RaidTowerGlobalRecord.New;
		}
		RaidTowerGlobalRecord rec = new RaidTowerGlobalRecord();
		rec.unlocked = entity.unlocked;
		rec.cleared = entity.cleared;
		rec.nextFloorNumber = entity.next_floor;
		rec.randomSeed = entity.random_seed;
		return rec;
	}

	private void SaveGlobalRecord(int index, RaidTowerGlobalRecord rec)
	{
		// Creates the entity on first save and updates it afterwards.
		RaidTowerGlobalEntity entity = RaidTowerGlobalEntityManager.GetEntity(index);
		if (entity == null)
		{
			entity = new RaidTowerGlobalEntity();
			entity.index = index;
		}
		entity.unlocked = rec.unlocked;
		entity.cleared = rec.cleared;
		entity.next_floor = rec.nextFloorNumber;
		entity.random_seed = rec.randomSeed;
		RaidTowerGlobalEntityManager.SaveEntity(entity);
	}

	// A grade opens once a tower of the grade below is cleared; the lowest is open from the start.
	public Constants.ERaidTowerGrade CheckTowerUnlock()
	{
		// Stays eNone when nothing new was unlocked; otherwise it holds the highest grade that
		// gained a tower in this call.
		Constants.ERaidTowerGrade unlocked = Constants.ERaidTowerGrade.eNone;
		for (int grade = 0; grade <= (int)Constants.ERaidTowerGrade.eBabel; grade++)
		{
			// Stops at the first grade whose grade below has no cleared tower, so grades open in
			// order.
			if (0 < grade && !IsGradeCleared(grade - 1))
			{
				break;
			}
			for (int index = FirstTowerIndex(grade); index <= LastTowerIndex(grade); index++)
			{
				RaidTowerGlobalRecord rec = GetGlobalRecord(index);
				// Indices with no matching tower data stay locked.
				if (!rec.unlocked && FindTower(index) != null)
				{
					rec.unlocked = true;
					SaveGlobalRecord(index, rec);
					unlocked = (Constants.ERaidTowerGrade)grade;
				}
			}
		}
		return unlocked;
	}

	private bool IsGradeCleared(int grade)
	{
		// One cleared tower is enough to count the grade as cleared.
		for (int index = FirstTowerIndex(grade); index <= LastTowerIndex(grade); index++)
		{
			if (GetGlobalRecord(index).cleared)
			{
				return true;
			}
		}
		return false;
	}

	private static int FirstTowerIndex(int grade)
	{
		return grade * TowerNumPerGrade;
	}

	private static int LastTowerIndex(int grade)
	{
		// Capped at TowerNumMax - 1: grade 3 gives 12 to min(16, 13) - 1 = 12, a single tower.
		return Mathf.Min(FirstTowerIndex(grade) + TowerNumPerGrade, TowerNumMax) - 1;
	}

	// Tower index as the list shows them: four per grade by attribute (food, enter, service, retail), the Babel last.
	private static PetTowerData FindTower(int index)
	{
		// Index 6 gives grade 1 and attribute 2. The grade is capped at eBabel, and a Babel tower
		// matches any attribute. The first match in dataList wins.
		Constants.ERaidTowerGrade grade = (Constants.ERaidTowerGrade)Mathf.Min(index / TowerNumPerGrade, (int)Constants.ERaidTowerGrade.eBabel);
		Constants.EAbilityType attribute = (Constants.EAbilityType)(index % TowerNumPerGrade);
		foreach (PetTowerData data in PetTowerLibrary.dataList.Values)
		{
			if (data.Grade == grade && (grade == Constants.ERaidTowerGrade.eBabel || data.Attribute == attribute))
			{
				return data;
			}
		}
		return null;
	}

	/// <summary>
	/// One System.Random per seed, so the same seed always gives the same floors. Each floor draws
	/// an industry, then a shop of that industry.
	/// </summary>
	private void GenerateFloors(int seed)
	{
		floors.Clear();
		System.Random random = new System.Random(seed);
		for (int f = 0; f < floorMax; f++)
		{
			int industry = LotteryIndustry(random);
			ShopData shop = LotteryShop(random, industry);
			RaidFloorData fd = new RaidFloorData();
			fd.Setup(f, shop.id, f == floorMax - 1 ? BossFloorType : NormalFloorType, industry, shop.nameEn);
			floors.Add(fd);
		}
	}

	/// <summary>
	/// Draws a 1-based industry with the tower's four weights, with negative weights counted as 0.
	/// For weights 10, 0, 30, 60 and a draw of 35: 35-10=25, 25-0=25, 25-30=-5, so industry 3. With
	/// all weights 0 the tower's attribute + 1 is used and no random number is drawn, which changes
	/// later draws.
	/// </summary>
	private int LotteryIndustry(System.Random random)
	{
		int[] weights = { towerData.Food, towerData.Enter, towerData.Service, towerData.Retail };
		int total = 0;
		foreach (int w in weights)
		{
			total += Mathf.Max(w, 0);
		}
		if (total == 0)
		{
			return (int)towerData.Attribute + 1;
		}
		int value = random.Next(total);
		for (int i = 0; i < weights.Length; i++)
		{
			value -= Mathf.Max(weights[i], 0);
			if (value < 0)
			{
				return i + 1;
			}
		}
		return weights.Length;
	}

	private static ShopData LotteryShop(System.Random random, int industry)
	{
		List<ShopData> shops = new List<ShopData>();
		foreach (ShopData shop in ShopLibrary.dataList.Values)
		{
			if (shop.IndustryType == industry)
			{
				shops.Add(shop);
			}
		}
		if (shops.Count == 0)
		{
			// Falls back to the "none" shop when no shop has that industry.
			return ShopLibrary.GetData("none");
		}
		return shops[random.Next(shops.Count)];
	}

	#endregion

	#region Raid start and floor battle

	/// <summary>
	/// Needs the tower and monster set first. It switches the app to raid mode, resets the run
	/// totals and monster state, sets up battle, enemies and UI, then opens the current floor.
	/// </summary>
	public void StartRaidMode()
	{
		ApplicationData appData = ApplicationDataManager.AppData;
		appData.SetRaidMode();
		appData.IsPause = false;

		totalResultSeed.Initialize();
		// A fresh upgrade map, so no upgrade from an earlier run is applied again.
		totalResultSeed.upgradedAvatars = new Dictionary<AvatarData, Dictionary<Constants.EIndustryType, int>>();
		SetupMonsterWork();

		RaidBattleController.Instance.Initialize();
		RaidEnemyManager.Instance.Initialize();

		UIController ui = UIController.Instance;
		ui.GenerateBattle(true);
		ui.InitRaid();
		UISkillPanel panel = ui.SkillPanel;
		if (panel != null)
		{
			panel.InitSetting();
			panel.OnSetup();
			SetupSkillPanel(panel);
		}
		if (ui.PauseButton != null)
		{
			ui.PauseButton.onPause = OpenPausePopup;
		}
		// Touch input stays off and scrolling locked until TerminateRaidMode undoes both.
		if (InfMobileInputManager.Instance != null)
		{
			InfMobileInputManager.Instance.Disable();
		}
		InputManipulation.LockScroll();
		ApplicationDataManager.PlayBGM(ETrack.eBattleBGM);

		StartFloor();
	}

	private void SetupSkillPanel(UISkillPanel panel)
	{
		// Every button starts disabled; UpdateSkills enables them once the fight begins.
		for (int slot = 0; slot < Constants.Raid.SkillSlotNumMax; slot++)
		{
			SkillWork work = monsterWork.GetSkill(slot);
			if (HasSkill(work))
			{
				panel.SetSkill(slot, work);
			}
			panel.LockSkill(slot, !HasSkill(work));
			panel.EnableSkillButton(slot, false);
		}
		MonsterSkill[] supports = SupportSkills();
		for (int i = 0; i < Constants.Raid.SupportNumMax; i++)
		{
			// Support names are listed in order, with a blank for each missing one.
			panel.SetSupportSkill(i, i < supports.Length ? supports[i].Name : string.Empty);
		}
	}

	/// <summary>
	/// Resets all per-floor state, builds the enemy list and floor object, then chains the monster
	/// appearance, the HP gauge and the ready production into BattleStart.
	/// </summary>
	private void StartFloor()
	{
		RaidFloorData fd = floors[currentFloor];
		battleWork.Initialize();
		battleWork.isTutorial = isTutorialRaid;
		battleWork.floorAbility = AbilityOf(fd);
		battleWork.enemyList = CreateEnemyList(fd);
		battleWork.enemyNumMax = battleWork.enemyLeft = battleWork.enemyList.Length;
		// Seeded from the record and the floor number, so on a resumed floor the heal and skill
		// drops come from the same enemy positions.
		System.Random random = new System.Random(record.randomSeed + fd.FloorNo);
		int count = battleWork.enemyList.Length;
		// -1 means no such drop on this floor: the tower has no value for it, or the list is
		// empty.
		battleWork.enemyHealIndex = (0 < towerData.Heal && 0 < count) ? random.Next(count) : -1;
		battleWork.enemySkillIndex = (0 < towerData.Skill && 0 < count) ? random.Next(count) : -1;
		battleWork.state = RaidState.Ready;

		spawnOrder.Clear();
		attackingEnemies.Clear();
		floorExp = 0;
		earnedExp = 0;
		castingWork = null;
		castingSkill = null;
		isSpellProduction = false;
		isAttackPending = false;
		// Any spell or attack left from the last floor ends here.
		ChangeMonsterState(MonsterState.Wait);

		CreateFloorObject(fd);

		UIController ui = UIController.Instance;
		ui.HidePauseButton(true);
		ui.HideSkillPanel(false);
		ui.HideEnemyGauge(false);

		RaidBattleController battle = RaidBattleController.Instance;
		battle.StartRaidMonsterAppearing(() =>
		{
			battle.StartHitPointGaugeProduction(() =>
			{
				UIController.Instance.StartBattleReadyProduction(BattleStart);
			});
		});
	}

	private void CreateFloorObject(RaidFloorData fd)
	{
		DestroyFloorObject();
		GameObject obj = Instantiate(Resources.Load("RaidRes/RaidFloor", typeof(GameObject))) as GameObject;
		floorController = obj.GetComponent<RaidFloorController>();
		// Placed above the highest tower floor plus the roof, and the camera is moved there.
		floorController.Position = new Vector3(0f, FloorManager.MaxFloorPosition() + FloorManager.RoofHeight, 0f);
		floorController.Setup(currentFloor, fd, ShopLibrary.GetData(fd.FloorId));
		floorController.SetLevelLabel(battleWork.enemyLeft);
		if (InputManipulation.Instance != null)
		{
			InputManipulation.Instance.CompulsionMovePosition(floorController.Position.y + CameraOffsetY);
		}
	}

	private void DestroyFloorObject()
	{
		if (floorController != null)
		{
			floorController.DestroyFloorObject();
			floorController = null;
		}
	}

	/// <summary>
	/// The enemy count comes from RaidDebugger.EnemyCount, the tutorial count, or the tower's count
	/// (at least 1). Enemies must share the tower's rank (grade + 1) and fit the 1-based floor, and
	/// the boss is left out. They are split into normal and archenemy pools.
	/// </summary>
	private RaidEnemyInfo[] CreateEnemyList(RaidFloorData fd)
	{
		int count = RaidDebugger.EnemyCount;
		if (count == 0)
		{
			count = isTutorialRaid ? TutorialEnemyCount : Mathf.Max(towerData.FloorEnemyCount, 1);
		}

		int rank = (int)towerData.Grade + 1;
		int floorNo = fd.FloorNo + 1;
		List<PetEnemyData> normal = new List<PetEnemyData>();
		List<PetEnemyData> arch = new List<PetEnemyData>();
		foreach (PetEnemyData data in PetEnemyLibrary.dataList.Values)
		{
			if (data.EnemyTowerRank != rank || data.PetEnemyId == towerData.BossId)
			{
				continue;
			}
			// An upper limit of 0 means no upper limit: low 3 and up 5 allow floors 3 to 5.
			if (floorNo < data.EnemyFloorLowLimit || (0 < data.EnemyFloorUpLimit && data.EnemyFloorUpLimit < floorNo))
			{
				continue;
			}
			(0 < data.Archenemy ? arch : normal).Add(data);
		}

		// A seed different from StartFloor's, so the enemy picks do not follow the drop-index
		// draws.
		System.Random random = new System.Random(record.randomSeed * 31 + fd.FloorNo);
		Constants.EAbilityType ability = AbilityOf(fd);
		List<RaidEnemyInfo> list = new List<RaidEnemyInfo>();
		for (int i = 0; i < count; i++)
		{
			PetEnemyData pick = LotteryEnemy(random, normal, arch);
			// Picks that find no candidate are skipped, so the list can be shorter than count.
			if (pick != null)
			{
				list.Add(new RaidEnemyInfo(pick.PetEnemyId, ability));
			}
		}
		// The boss comes last, after every normal enemy, and only on the boss floor of a tower
		// that is not the tutorial.
		if (fd.FloorType == BossFloorType && !isTutorialRaid && !string.IsNullOrEmpty(towerData.BossId) && PetEnemyLibrary.dataList.ContainsKey(towerData.BossId))
		{
			list.Add(new RaidEnemyInfo(towerData.BossId, ability));
		}
		return list.ToArray();
	}

	/// <summary>
	/// A negative RaidDebugger.ArchEnemyRatio mixes archenemies into one pool. Otherwise
	/// random.Next(100) is drawn each time, and the archenemy pool is used when the draw is below
	/// the ratio. Weights are each enemy's frequency, at least 1: frequencies 0, 2, 3 give weights
	/// 1, 2, 3, and a draw of 2 gives 2-1=1 and 1-2=-1, so the second enemy.
	/// </summary>
	private static PetEnemyData LotteryEnemy(System.Random random, List<PetEnemyData> normal, List<PetEnemyData> arch)
	{
		List<PetEnemyData> pool = new List<PetEnemyData>(normal);
		int archRatio = RaidDebugger.ArchEnemyRatio;
		if (archRatio < 0)
		{
			pool.AddRange(arch);
		}
		else if (random.Next(100) < archRatio && 0 < arch.Count)
		{
			pool = arch;
		}
		else if (pool.Count == 0)
		{
			pool = arch;
		}
		if (pool.Count == 0)
		{
			return null;
		}

		int total = 0;
		foreach (PetEnemyData data in pool)
		{
			total += Mathf.Max(data.EnemyFrequency, 1);
		}
		int value = random.Next(total);
		foreach (PetEnemyData data in pool)
		{
			value -= Mathf.Max(data.EnemyFrequency, 1);
			if (value < 0)
			{
				return data;
			}
		}
		return pool[pool.Count - 1];
	}

	private void BattleStart()
	{
		// Ignores a late production callback arriving after the state has changed.
		if (battleWork.state != RaidState.Ready)
		{
			return;
		}
		battleWork.state = RaidState.Fight;
		battleWork.enemySpawnTimer = 0f;
		// The first attack waits a full cooldown.
		monsterWork.attackCoolTime = monsterWork.attackCoolTimeMax;
		UIController.Instance.HidePauseButton(battleWork.isTutorial);
	}

	void Update()
	{
		if (battleWork.state != RaidState.Fight || ApplicationDataManager.AppData.IsPause)
		{
			return;
		}
		float dt = Time.deltaTime;
		UpdateSpawn(dt);
		UpdateEnemies();
		UpdateSkills(dt);
		UpdateMonster(dt);
		// The floor clears only when every listed enemy is counted down, none is left on the field
		// and no spell or meteor production is running.
		if (battleWork.state == RaidState.Fight && battleWork.enemyLeft <= 0 && RaidEnemyManager.Instance.EnemyCount == 0 && !IsSpellProduction)
		{
			FloorClear();
		}
	}

	private void UpdateSpawn(float dt)
	{
		RaidEnemyManager manager = RaidEnemyManager.Instance;
		battleWork.enemySpawnTimer -= dt;
		// Waits for the timer, for enemies left to spawn, and for room on the field.
		if (0f < battleWork.enemySpawnTimer || battleWork.enemyList.Length <= battleWork.enemyListOffset || manager.IsEnemyFull())
		{
			return;
		}
		RaidEnemyInfo info = battleWork.enemyList[battleWork.enemyListOffset];
		RaidEnemyController enemy = manager.CreateEnemy(info.id);
		// A failed spawn leaves the offset and timer unchanged, so the same entry is tried again
		// next frame.
		if (enemy == null)
		{
			return;
		}
		enemy.enemyWork.ability = info.ability;
		spawnOrder[enemy] = battleWork.enemyListOffset;
		battleWork.enemyListOffset++;
		battleWork.enemySpawnTimer = EnemySpawnSpan;

		Vector3 front = floorController.GetFrontLine();
		// New enemies appear at the last regular position, just in front of the floor.
		enemy.transform.position = new Vector3(RaidEnemyController.RegularPositionX(Constants.Raid.EnemyNumMax - 1), front.y, front.z - 0.5f);
	}

	private void UpdateEnemies()
	{
		RaidEnemyManager manager = RaidEnemyManager.Instance;
		// Iterates over a copy because DestroyEnemy changes the manager's list during the loop.
		foreach (RaidEnemyController enemy in new List<RaidEnemyController>(manager.EnemyList))
		{
			enemy.UpdateState();
			if (enemy.IsTerminated())
			{
				spawnOrder.Remove(enemy);
				attackingEnemies.Remove(enemy);
				enemy.enemyWork.Initialize();
				manager.DestroyEnemy(enemy);
				continue;
			}
			enemy.UpdateLocation();
			enemy.UpdateAttack();

			if (enemy.enemyWork.state != RaidEnemyState.Attack)
			{
				attackingEnemies.Remove(enemy);
			}
			else if (attackingEnemies.Add(enemy))
			{
				EnemyAttack(enemy);
			}
		}
	}

	private void EnemyAttack(RaidEnemyController enemy)
	{
		if (IsGameOver())
		{
			return;
		}
		// The enemy's cooldown restarts even when RaidDebugger.IsInvincible stops the damage.
		enemy.enemyWork.attackCoolTime = Constants.Raid.AttackCoolTimeMax;
		if (RaidDebugger.IsInvincible)
		{
			return;
		}
		float damage = RaidBattleCalculator.CalcEnemyDamage(enemy, monsterWork);
		// In a tutorial battle life stops at 1, so GameOver cannot happen there.
		monsterWork.life = Mathf.Max(monsterWork.life - damage, battleWork.isTutorial ? 1f : 0f);
		UIController.Instance.SetEnemyHpGauge((int)monsterWork.life, (int)monsterWork.lifeMax);
		ShowHitEffect(false, enemy.enemyWork.ability, monster.transform.position);
		if (monsterWork.life <= 0f)
		{
			GameOver();
		}
	}

	private void UpdateSkills(float dt)
	{
		// Points regrow by skillRegenPerSec times the frame time, up to skillPointMax;
		// RaidDebugger.InfiniteSpell keeps them full.
		monsterWork.skillPoint = RaidDebugger.InfiniteSpell
			? monsterWork.skillPointMax
			: Mathf.Min(monsterWork.skillPoint + monsterWork.skillRegenPerSec * dt, monsterWork.skillPointMax);

		UISkillPanel panel = UIController.Instance.SkillPanel;
		for (int slot = 0; slot < Constants.Raid.SkillSlotNumMax; slot++)
		{
			SkillWork work = monsterWork.GetSkill(slot);
			if (!HasSkill(work))
			{
				continue;
			}
			work.coolTimeLeft = Mathf.Max(work.coolTimeLeft - dt, 0f);
			if (panel != null)
			{
				// During a cooldown the gauge shows its progress: CoolTime 10 with 4 left gives
				// 0.6. Otherwise it shows points against cost: 20 points for cost 50 gives 0.4.
				float rate = 0f < work.coolTimeLeft
					? 1f - work.coolTimeLeft / Mathf.Max(work.CoolTime, 1)
					: Mathf.Min(monsterWork.skillPoint / Mathf.Max(work.cost, 1), 1f);
				panel.GetSkillButton(slot).SetGauge(rate);
				panel.LockSkill(slot, battleWork.IsSkillReserved(slot));
				panel.EnableSkillButton(slot, CanUseSkill(work));
			}
		}
		if (panel != null)
		{
			panel.SetSkillPoint(monsterWork.skillPoint, monsterWork.skillPointMax);
		}

		foreach (SkillEffectWork buff in monsterWork.buffs)
		{
			// Empty entries and support buffs with a negative time are skipped.
			if (buff.skillWork == null || buff.skillWork.effectTimeMax < 0f)
			{
				continue;
			}
			buff.skillWork.effectTimeLeft -= dt;
			if (buff.skillWork.effectTimeLeft <= 0f)
			{
				EndBuff(buff);
			}
		}

		if (isSpellProduction)
		{
			spellTimer -= dt;
			// Spell production ends only when its timer has run out and the meteor production is
			// over.
			if (spellTimer <= 0f && !RaidBattleController.Instance.IsMeteoProduction)
			{
				isSpellProduction = false;
			}
		}
	}

	private void UpdateMonster(float dt)
	{
		if (isAttackPending)
		{
			// The hit lands on the attack animation's event; without one it lands when the swing is over.
			attackHitTimer -= dt;
			if (attackHitTimer <= 0f)
			{
				OnMonsterAttack();
			}
		}
		// Spell and attack states fall back to Wait once their production or pending hit is over.
		if ((monsterWork.state == MonsterState.Spell && !IsSpellProduction) || (monsterWork.state == MonsterState.Attack && !isAttackPending))
		{
			ChangeMonsterState(MonsterState.Wait);
		}
		// Cooldown, skills and attacks advance only in Wait, so a queued skill waits for the
		// current swing or spell.
		if (monsterWork.state != MonsterState.Wait)
		{
			return;
		}

		monsterWork.attackCoolTime = Mathf.Max(monsterWork.attackCoolTime - dt, 0f);
		// Queued skills go before the normal attack, one per Wait.
		if (battleWork.IsSkillReserved())
		{
			CastSkill(battleWork.PopSkill());
			return;
		}
		if (0f < monsterWork.attackCoolTime || GetTarget() == null)
		{
			return;
		}
		ChangeMonsterState(MonsterState.Attack);
		isAttackPending = true;
		attackHitTimer = AttackHitDelay;
		monsterWork.attackCoolTime = monsterWork.attackCoolTimeMax;
		monster.Attack(Constants.Raid.DefaultAttackSpeed);
	}

	// The front enemy, once it stands within one place of the front line.
	private RaidEnemyController GetTarget()
	{
		RaidEnemyController front = RaidEnemyManager.Instance.GetFrontEnemyAlive();
		// An enemy that is visiting or waiting to visit cannot be targeted.
		if (front == null || front.enemyWork.state == RaidEnemyState.VisitWait || front.enemyWork.state == RaidEnemyState.Visit)
		{
			return null;
		}
		return Float.Ge(front.Position.x, RaidEnemyController.RegularPositionX(1)) ? front : null;
	}

	private List<RaidEnemyController> AliveEnemies()
	{
		// Enemies still in the manager's list but already dead are left out.
		return RaidEnemyManager.Instance.EnemyList.FindAll(e => !e.IsDeath);
	}

	/// <summary>
	/// Called by the attack animation event or by UpdateMonster's timer. Whichever comes first
	/// lands the hit and clears isAttackPending, so the other call does nothing. The target is
	/// fetched again at hit time.
	/// </summary>
	public void OnMonsterAttack()
	{
		if (!isAttackPending)
		{
			return;
		}
		isAttackPending = false;
		RaidEnemyController target = RaidEnemyManager.Instance.GetFrontEnemyAlive();
		if (target == null || IsGameOver())
		{
			return;
		}
		DamageEnemy(target, RaidBattleCalculator.CalcMonsterNormalDamage(monsterWork, target));
	}

	private void DamageEnemy(RaidEnemyController enemy, Damage damage)
	{
		if (enemy.IsDeath)
		{
			return;
		}
		// RaidDebugger.DebugDamageRatio scales every hit, and RaidDebugger.BabooDebug turns a
		// normal hit into a critical with the critical bonus.
		float volume = damage.volume * RaidDebugger.DebugDamageRatio;
		bool isCritical = damage.isCritical;
		if (RaidDebugger.BabooDebug && !isCritical)
		{
			volume *= Constants.Raid.CriticalBonus;
			isCritical = true;
		}
		// Life stops at 0. A kill updates the kill count, enemies left, floor exp and the floor
		// label only once, because dead enemies return early.
		enemy.Life = Mathf.Max(enemy.Life - volume, 0f);
		enemy.OnDamaged();
		enemy.Blow();
		ShowHitEffect(isCritical, enemy.enemyWork.ability, enemy.Position);
		if (enemy.Life <= 0f)
		{
			enemy.OnLifeZero();
			battleWork.killCount++;
			battleWork.enemyLeft = Mathf.Max(battleWork.enemyLeft - 1, 0);
			floorExp += enemy.EnemyData.Exp;
			floorController.SetLevelLabel(battleWork.enemyLeft);
		}
	}

	private static void ShowHitEffect(bool isCritical, Constants.EAbilityType ability, Vector3 pos)
	{
		GameObject effect = HitEffectSpawner.Create(isCritical, ability, true);
		if (effect != null)
		{
			// Raised and moved forward a little so the effect shows in front of its target.
			effect.transform.position = new Vector3(pos.x, pos.y + 0.1f, pos.z - 0.1f);
		}
	}

	public void OnStartFighting(RaidEnemyController enemy)
	{
		// A newly fighting enemy waits a full cooldown before its first attack.
		enemy.enemyWork.attackCoolTime = Constants.Raid.AttackCoolTimeMax;
	}

	// Drops of a defeated enemy: the heal and skill-point drops of the floor, and the mushroom lottery.
	public void OnLotteryEnemyDrop(RaidEnemyController enemy)
	{
		int order;
		// Only enemies spawned by UpdateSpawn on this floor have an order; the floor's heal and
		// skill drops each come from one order.
		if (spawnOrder.TryGetValue(enemy, out order))
		{
			if (order == battleWork.enemyHealIndex)
			{
				// Heals a percentage of max life: lifeMax 200 with Heal 25 gives +50, capped at
				// lifeMax.
				monsterWork.life = Mathf.Min(monsterWork.life + monsterWork.lifeMax * towerData.Heal / 100f, monsterWork.lifeMax);
				UIController.Instance.SetEnemyHpGauge((int)monsterWork.life, (int)monsterWork.lifeMax);
			}
			if (order == battleWork.enemySkillIndex)
			{
				monsterWork.skillPoint = Mathf.Min(monsterWork.skillPoint + towerData.Skill, monsterWork.skillPointMax);
			}
		}

		int ratio = RaidDebugger.MushroomRatio == DebugMushroomDefault ? DefaultMushroomRatio : RaidDebugger.MushroomRatio;
		if (UnityEngine.Random.Range(0, 100) < ratio)
		{
			DropMushroom(enemy);
		}
	}

	private void DropMushroom(RaidEnemyController enemy)
	{
		Constants.EAbilityType type = enemy.enemyWork.ability;
		totalResultSeed.earnedMushroomRewards.Add(type);
		// The count is read now and handed to the callback, so the counter shows this drop's count
		// when the mushroom arrives.
		int count = totalResultSeed.MushroomCount(type);

		GameObject obj = Instantiate(Resources.Load("RaidRes/KinokoItem", typeof(GameObject))) as GameObject;
		KinokoItemController mushroom = obj.GetComponent<KinokoItemController>();
		mushroom.InitSetting(GetKinokoName(type, GetGrade()), enemy.Position, () =>
		{
			if (UIMushroomCounter.Instance != null)
			{
				UIMushroomCounter.Instance.UpdateCount(type, count);
			}
		});
		UIController ui = UIController.Instance;
		ui.SlideMushroom();
		UIMushroomCounter counter = UIMushroomCounter.Instance;
		ui.AddMushroom(mushroom, counter != null ? counter.button.transform.position : enemy.Position);
	}

	#endregion

	#region Game over, continue and lose

	/// <summary>
	/// Stops the fight, empties the skill queue and plays the failure production, which opens the
	/// continue popup.
	/// </summary>
	private void GameOver()
	{
		battleWork.state = RaidState.GameOver;
		battleWork.ClearSkillQueue();
		isAttackPending = false;
		ChangeMonsterState(MonsterState.Dead);
		monster.LifeZero();
		UIController.Instance.HidePauseButton(true);
		UIController.Instance.StartRaidFailureProduction(() =>
		{
			RaidBattleController.Instance.OpenContinuePopup(true);
		});
	}

	public void OnContinue()
	{
		// Works only after GameOver: life is refilled and the fight resumes with the same enemies.
		if (battleWork.state != RaidState.GameOver)
		{
			return;
		}
		monsterWork.life = monsterWork.lifeMax;
		UIController ui = UIController.Instance;
		ui.SetEnemyHpGauge((int)monsterWork.life, (int)monsterWork.lifeMax);
		ChangeMonsterState(MonsterState.Wait);
		monster.RaidMode(true);
		RaidEnemyManager.Instance.ForEachEnemy(e => e.ContinueSetting());
		battleWork.state = RaidState.Fight;
		ui.HidePauseButton(battleWork.isTutorial);
		ui.HideSkillPanel(false);
		ui.HideEnemyGauge(false);
	}

	// A lost raid ends the run: the tower's progress starts over and the mushrooms are not brought home.
	public void OnLose()
	{
		battleWork.state = RaidState.Lose;
		battleWork.ClearSkillQueue();
		isAttackPending = false;
		totalResultSeed.earnedMushroomRewards.Clear();
		// Tutorial raids keep their record untouched.
		if (!isTutorialRaid)
		{
			record.Renew();
			SaveGlobalRecord(towerIndex, record);
		}
		UIController.Instance.HidePauseButton(true);
	}

	private void OpenPausePopup()
	{
		// The popup calls back TapPopUpNextButton, TapPopUpBackButton or TapPopUpCloseButton on
		// this component.
		popup = UIController.Instance.CallPopUp("BattlePause", this, true, PopupPause);
		UIController.Instance.HidePauseButton(true);
	}

	/// <summary>
	/// Gives up the raid from the pause popup: unpauses, loses, then shows the lose panel after the
	/// monster retreats.
	/// </summary>
	public void TapPopUpNextButton()
	{
		popup.Hide(true);
		ApplicationDataManager.AppData.IsPause = false;
		OnLose();
		RaidBattleController.Instance.StartRaidMonsterRetreating(() =>
		{
			UIController.Instance.HideRaidBattleUI();
			UIController.Instance.CallMenu("RaidLosePanel", 0, true, false, true, null);
		});
		InputManipulation.LockScroll();
	}

	public void TapPopUpBackButton()
	{
		popup.Hide(true);
		ApplicationDataManager.AppData.IsPause = false;
		// The pause button comes back only while the fight is running.
		UIController.Instance.HidePauseButton(battleWork.state != RaidState.Fight);
	}

	public void TapPopUpCloseButton()
	{
		TapPopUpBackButton();
	}

	#endregion

	#region Floor clear, tower clear and return home

	// A cleared floor advances the tower: its record now continues from the next floor.
	private void FloorClear()
	{
		battleWork.state = RaidState.FloorClear;
		battleWork.ClearSkillQueue();
		isSpellProduction = false;
		ChangeMonsterState(MonsterState.Wait);

		// Reads the monster's level progress before OnRaidExpGet adds the floor's exp.
		totalResultSeed.monsterNextLevelExp = monster.NextLevelExp;
		totalResultSeed.monsterNextLevelExpMax = monster.NextLevelExpMax;
		earnedExp = CalcEarnedExp(floorExp);
		totalResultSeed.earnedExp += earnedExp;
		monster.OnRaidExpGet(earnedExp);

		// The last floor does not advance the record; OnTowerClear marks the tower cleared and
		// renews the record instead.
		if (!isTutorialRaid && !HasTowerCleared())
		{
			record.nextFloorNumber = NextFloor;
			SaveGlobalRecord(towerIndex, record);
		}

		UIController.Instance.HidePauseButton(true);
		RaidBattleController.Instance.StartFloorClearProduction(monster, () =>
		{
			UIController.Instance.CallMenu("RaidFloorClearPanel", 0, true, false, true, null);
		});
	}

	/// <summary>
	/// A positive RaidDebugger.ExpBoost adds a percentage: exp 120 with boost 50 gives 180. A
	/// negative one replaces the exp with a share of NextLevelExpMax: -30 with 1000 gives 300.
	/// Integer division rounds down.
	/// </summary>
	private int CalcEarnedExp(int exp)
	{
		int boost = RaidDebugger.ExpBoost;
		if (boost < 0)
		{
			return monster.NextLevelExpMax * -boost / 100;
		}
		return exp * (100 + boost) / 100;
	}

	public void OnSelectedNextFloor()
	{
		RecallMonsterFromMenu();
		// Works only after a floor clear that was not the last floor.
		if (battleWork.state != RaidState.FloorClear || HasTowerCleared())
		{
			return;
		}
		currentFloor = NextFloor;
		UIController.Instance.HideMenuButton(true);
		UIController.Instance.HideHuntingButton(true);
		UIController.Instance.upperButon.Hide(true);
		StartFloor();
	}

	public void OnSelectedQuit()
	{
		RecallMonsterFromMenu();
		if (battleWork.state != RaidState.FloorClear)
		{
			return;
		}
		// Quitting on the last cleared floor counts as a tower clear; elsewhere the saved next
		// floor is kept for the next visit.
		if (HasTowerCleared())
		{
			OnTowerClear();
			return;
		}
		ReturnHome();
	}

	// The tower clear records the result: the tower is marked cleared, starts over, and its sweets are given.
	public void OnTowerClear()
	{
		RecallMonsterFromMenu();
		if (battleWork.state != RaidState.FloorClear)
		{
			return;
		}
		battleWork.state = RaidState.TowerClear;

		EEvolutionStone stone = StoneOf(towerData);
		totalResultSeed.earnedStoneReward = stone;
		// At least one stone is added, also in a tutorial raid; only the record update is skipped
		// there.
		CrazyTowerDatabaseHelper.Instance.AddEvolutionStone((int)stone, Mathf.Max(towerData.Reward, 1));
		if (!isTutorialRaid)
		{
			record.cleared = true;
			record.Renew();
			SaveGlobalRecord(towerIndex, record);
		}

		UIController.Instance.HideRaidBattleUI();
		UIController.Instance.CallMenu("RaidTowerClearPanel", 0, true, false, true, null);
	}

	public void OnTowerClearEnd()
	{
		// Ignored unless the tower clear panel was shown.
		if (battleWork.state == RaidState.TowerClear)
		{
			ReturnHome();
		}
	}

	private void ReturnHome()
	{
		battleWork.state = RaidState.Return;
		// The upgrades are planned before the upgrade panel shows them and applied only in
		// OnAvatarUpgradeEnd.
		totalResultSeed.upgradedAvatars = BuildAvatarUpgrades();
		UIController.Instance.HideRaidBattleUI();
		UIController.Instance.CallMenu("AvatarUpgradeListPanel", 0, true, false, true, null);
	}

	// Each mushroom raises one tenant's matching industry by the tower grade (1 to 4), up to the ability maximum.
	private Dictionary<AvatarData, Dictionary<Constants.EIndustryType, int>> BuildAvatarUpgrades()
	{
		Dictionary<AvatarData, Dictionary<Constants.EIndustryType, int>> upgrades = new Dictionary<AvatarData, Dictionary<Constants.EIndustryType, int>>();
		List<AvatarData> avatars = new List<AvatarData>();
		foreach (AvatarData avatar in AvatarManager.AvatarDataList.Values)
		{
			if (avatar.IsNormal)
			{
				avatars.Add(avatar);
			}
		}

		int max = Constants.AvatarRelatedConstants.MaxValueForNormalAbility;
		int amount = (int)GetGrade() + 1;
		foreach (Constants.EAbilityType type in totalResultSeed.earnedMushroomRewards)
		{
			Constants.EIndustryType industry = (Constants.EIndustryType)((int)type + 1);
			// Candidates are normal tenants still below the maximum, counting upgrades already
			// planned in this loop.
			List<AvatarData> candidates = avatars.FindAll(a => PendingStatus(upgrades, a, industry) < max);
			if (candidates.Count == 0)
			{
				continue;
			}
			AvatarData target = candidates[UnityEngine.Random.Range(0, candidates.Count)];
			// The last step is cut to fit: max 100, status 98 and amount 3 give 2.
			int add = Mathf.Min(amount, max - PendingStatus(upgrades, target, industry));
			Dictionary<Constants.EIndustryType, int> industries;
			if (!upgrades.TryGetValue(target, out industries))
			{
				industries = new Dictionary<Constants.EIndustryType, int>();
				upgrades.Add(target, industries);
			}
			int before;
			industries.TryGetValue(industry, out before);
			industries[industry] = before + add;
		}
		return upgrades;
	}

	/// <summary>
	/// The tenant's current status plus what is already planned for it.
	/// </summary>
	private static int PendingStatus(Dictionary<AvatarData, Dictionary<Constants.EIndustryType, int>> upgrades, AvatarData avatar, Constants.EIndustryType industry)
	{
		int pending = 0;
		Dictionary<Constants.EIndustryType, int> industries;
		if (upgrades.TryGetValue(avatar, out industries))
		{
			industries.TryGetValue(industry, out pending);
		}
		return avatar.GetIndustryStatus(industry) + pending;
	}

	public void OnAvatarUpgradeEnd()
	{
		if (battleWork.state != RaidState.Return)
		{
			return;
		}
		// Applies each planned upgrade to its tenant and saves that tenant, then ends the raid.
		Dictionary<AvatarData, Dictionary<Constants.EIndustryType, int>> upgrades = totalResultSeed.upgradedAvatars;
		foreach (KeyValuePair<string, AvatarData> pair in AvatarManager.AvatarDataList)
		{
			Dictionary<Constants.EIndustryType, int> industries;
			if (!upgrades.TryGetValue(pair.Value, out industries))
			{
				continue;
			}
			foreach (KeyValuePair<Constants.EIndustryType, int> industry in industries)
			{
				pair.Value.AddIndustryStatus(industry.Key, industry.Value);
			}
			CrazyTowerDatabaseHelper.Instance.UpdateAvatar(pair.Key, pair.Value);
		}
		TerminateRaidMode();
	}

	public void TerminateRaidMode()
	{
		// A second call does nothing once the state is None.
		if (battleWork.state == RaidState.None)
		{
			return;
		}
		battleWork.state = RaidState.None;
		RecallMonsterFromMenu();
		isAttackPending = false;
		isSpellProduction = false;
		castingSkill = null;
		// Ends every buff, so berserker flags and effect objects do not outlive the raid.
		foreach (SkillEffectWork buff in monsterWork.buffs)
		{
			EndBuff(buff);
		}

		RaidEnemyManager.Instance.Initialize();
		spawnOrder.Clear();
		attackingEnemies.Clear();
		DestroyFloorObject();

		UIController ui = UIController.Instance;
		ui.HideRaidBattleUI();
		ui.ClearMushroom();
		ui.HideMenuBar(false);
		if (ui.PauseButton != null)
		{
			ui.PauseButton.onPause = null;
		}
		ApplicationDataManager.AppData.IsPause = false;
		CrazyTower.GameSpeed = 1f;
		InputManipulation.UnLockScroll();
		ApplicationDataManager.PlayBGM(ETrack.eMainBGM);

		// Finishing a tutorial raid marks every raid tutorial step done.
		if (isTutorialRaid)
		{
			SkipTutorial();
			isTutorialRaid = false;
		}

		// The monster is restored and saved last, after the battle objects and UI are cleared.
		monster.RaidMode(false);
		monster.OnRaidEnd();
		monster.SaveMonster();
		ui.FeedingMode(floorId, null, monster);
		monster.AfterRaidMode();
	}

	#endregion

	#region Names, labels and tutorial

	public static string GetTowerName(Constants.ERaidTowerGrade grade)
	{
		// Grade index 0 gives "TowerName1".
		return LanguageLibrary.GetText(string.Format("TowerName{0}", (int)grade + 1));
	}

	public static string GetKinokoName(Constants.EAbilityType type, Constants.ERaidTowerGrade grade)
	{
		// Retail at grade index 1 gives "kinoko_retail2".
		return string.Format("kinoko_{0}{1}", AbilityKeys[(int)type], Mathf.Max((int)grade, 0) + 1);
	}

	// Sweets ids 1-12: colour (green, yellow, blue, red = food, enter, service, retail) times size (small, middle, large).
	private static EEvolutionStone StoneOf(PetTowerData tower)
	{
		// Attribute 2 at grade 2 gives 2*3+2+1 = 9. Grades above 2 use the large size.
		int color = Mathf.Clamp((int)tower.Attribute, 0, StoneColors.Length - 1);
		int size = Mathf.Min((int)tower.Grade, 2);
		return (EEvolutionStone)(color * 3 + size + 1);
	}

	public static string GetStoneColorLabel(EEvolutionStone stone)
	{
		if (stone == EEvolutionStone.eNone)
		{
			return string.Empty;
		}
		// Stone 9 gives (9-1)/3 = 2, the blue colour.
		int color = ((int)stone - 1) / 3;
		return StoneColorTags[color] + LanguageLibrary.GetText("Color" + StoneColors[color]) + "[#FFFFFF]";
	}

	public static string GetStoneGradeLabel(EEvolutionStone stone)
	{
		if (stone == EEvolutionStone.eNone)
		{
			return string.Empty;
		}
		// Stone 9 gives (9-1)%3+1 = 3, "Sweets3".
		return LanguageLibrary.GetText(string.Format("Sweets{0}", ((int)stone - 1) % 3 + 1));
	}

	public static string GetStoneImageName(EEvolutionStone stone)
	{
		if (stone == EEvolutionStone.eNone)
		{
			return "none";
		}
		int id = (int)stone - 1;
		// Stone 9 gives "sweets_blue3".
		return string.Format("sweets_{0}{1}", StoneColors[id / 3].ToLower(), id % 3 + 1);
	}

	public static void ResetTutorialFlags()
	{
		foreach (string key in TutorialKeys)
		{
			TutorialData data = TutorialLibrary.GetData(key);
			if (data != null)
			{
				// Tutorial keys with no data are skipped.
				TutorialManager.ResetFlag(data);
			}
		}
	}

	public static void SkipTutorial()
	{
		foreach (string key in TutorialKeys)
		{
			TutorialManager.Finish(key);
		}
	}

	#endregion
}
