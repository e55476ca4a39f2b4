// CrazyTowerDatabaseHelper: monster rooms, monsters, picture book, feces, cleaners, eggs, evolution stones, cop warning.
using System;
using System.Collections.Generic;
using System.Linq;
using GameTables;
using CrazyTowerDatabase;

public partial class CrazyTowerDatabaseHelper
{
	private const int StoneTypeCount = 12;

	// monster rooms are the floors 9, 8, 7 under the entrance (room numbers 1, 2, 3)
	private static int PetIndex(int floorId)
	{
		return FloorManager.BaseFloor - floorId - 1;
	}

	#region Monster rooms
	// Rows without an OID came from the PlayerPrefs backup of an unreadable table (or there are none): the table is dropped
	// and they are stored anew, as the picture book's manager does, so that later saves find a readable table.
	private static List<MonsterEntity> GetMonsterEntities()
	{
		List<MonsterEntity> entities = MonsterEntityManager.GetEntities();
		if (entities.All(entity => entity.OID == 0))
		{
			DatabaseFactory.GetInstance().DropType<MonsterEntity>();
			MonsterEntityManager.SaveEntities(entities);
		}
		return entities;
	}

	/// <summary>
	/// Returns the room number (BaseFloor - floor_id) of every monster row, rooms unlocked with no
	/// monster yet (monster_id -1) included, in the manager's order. With isFriendInstance the
	/// friend's rows are read, and nothing is dropped or stored.
	/// </summary>
	public List<int> SelectOpenMonsterRoom(bool isFriendInstance)
	{
		List<MonsterEntity> entities = isFriendInstance ? MonsterEntityManager.GetFriendEntities() : GetMonsterEntities();
		List<int> rooms = new List<int>();
		foreach (MonsterEntity entity in entities)
		{
			rooms.Add(FloorManager.BaseFloor - entity.floor_id);
		}
		return rooms;
	}

	/// <summary>
	/// Creates the room's row only if the floor has none, so an existing row, with or without a
	/// monster, is left as it is. The new row's monster_id -1 marks the room empty:
	/// SelectMonsterStatusDataList skips it, while SelectOpenMonsterRoom still lists it.
	/// </summary>
	public void UnlockMonsterRoom(int roomNo)
	{
		int floorId = FloorManager.BaseFloor - roomNo;
		if (MonsterEntityManager.GetEntity(floorId) == null)
		{
			MonsterEntity entity = new MonsterEntity();
			entity.floor_id = floorId;
			entity.monster_id = -1;
			MonsterEntityManager.SaveEntity(entity);
		}
	}

	/// <summary>
	/// Reads the stored counter, not the number of monster rows. CountUpPetroomNumber raises it.
	/// </summary>
	public int SelectOpenMonsterRoomCount()
	{
		return LoadMiscell().pet_room_count;
	}

	public void CountUpPetroomNumber()
	{
		// Capped at 3, so from 3 a further call stores 3 again.
		UpdateMiscell(miscell => miscell.pet_room_count = Math.Min(miscell.pet_room_count + 1, 3));
	}

	public DateTime SelectCopWaringLevelFullUpTime()
	{
		return LoadMiscell().cop_warning_time;
	}

	/// <summary>
	/// Stores when the cop warning becomes full. With addNotification, a no-patrol push
	/// notification is also queued for that same time, one per call.
	/// </summary>
	public void UpdateCopWarning(DateTime fullUpTime, bool addNotification)
	{
		UpdateMiscell(miscell => miscell.cop_warning_time = fullUpTime);
		if (addNotification)
		{
			PushNotificationData data = new PushNotificationData();
			data.PushTime = fullUpTime;
			data.NotificationType = PushNotification.NotificationTypeNoPatrol;
			PushNotification.AddToQueue(data);
		}
	}
	#endregion

	#region Monsters
	/// <summary>
	/// Builds the in-game status from a stored row. The numbered columns become arrays: four
	/// industry params, four meal points, four meal totals, four evolution points, three skill ids
	/// and four floor demolition bonuses. reserved_skill_ids is cloned, so changing the returned
	/// status's array leaves the row's array as it was. A null there leaves the status field unset.
	/// </summary>
	private static MonsterStatus ToStatus(MonsterEntity entity)
	{
		MonsterStatus status = new MonsterStatus(entity.monster_id);
		status.isEgg = entity.is_egg;
		status.eggId = entity.egg_id;
		status.level = entity.level;
		status.name = entity.name;
		status.tensionPoint = entity.tension;
		status.hp = entity.health_point_cur;
		status.maxHp = entity.health_point_max;
		status.industry = new int[] { entity.param_0, entity.param_1, entity.param_2, entity.param_3 };
		status.exp = entity.exp;
		status.totalExp = entity.exp_total;
		status.growthExp = new int[] { entity.meal_point0, entity.meal_point1, entity.meal_point2, entity.meal_point3 };
		status.totalGrowthExp = new int[] { entity.meal_total_point0, entity.meal_total_point1, entity.meal_total_point2, entity.meal_total_point3 };
		status.evolPoint = new int[] { entity.evol_point0, entity.evol_point1, entity.evol_point2, entity.evol_point3 };
		status.skillIds = new int[] { entity.skill_id0, entity.skill_id1, entity.skill_id2 };
		status.supportSkillId = entity.support_skill;
		status.lastSpawnTime = entity.last_unpi_time;
		status.destructionBonus = new int[] { entity.floor_demol0, entity.floor_demol1, entity.floor_demol2, entity.floor_demol3 };
		status.lastTensionTime = entity.last_tension_time;
		status.bornTime = entity.birth_time;
		status.requestIndustryType = entity.dream_industry;
		status.helpCount = entity.help_count;
		status.requestHelpCount = entity.good_help_count;
		status.restTime = entity.break_time;
		if (entity.reserved_skill_ids != null)
		{
			status.reservedSkillIds = (int[])entity.reserved_skill_ids.Clone();
		}
		status.isLoginBonus = entity.is_login_bonus;
		return status;
	}

	/// <summary>
	/// Writes a status back into a row, the reverse of ToStatus. The status arrays must hold at
	/// least as many items as the columns read from them (4, 4, 4, 4, 3, 4), or indexing throws.
	/// reserved_skill_ids is assigned as is, so afterwards the row and the status share one array.
	/// </summary>
	private static void CopyStatus(MonsterStatus status, MonsterEntity entity)
	{
		entity.monster_id = status.id;
		entity.is_egg = status.isEgg;
		entity.egg_id = status.eggId;
		entity.level = status.level;
		entity.name = status.name;
		entity.tension = status.tensionPoint;
		entity.health_point_cur = status.hp;
		entity.health_point_max = status.maxHp;
		entity.param_0 = status.industry[0];
		entity.param_1 = status.industry[1];
		entity.param_2 = status.industry[2];
		entity.param_3 = status.industry[3];
		entity.exp = status.exp;
		entity.exp_total = status.totalExp;
		entity.meal_point0 = status.growthExp[0];
		entity.meal_point1 = status.growthExp[1];
		entity.meal_point2 = status.growthExp[2];
		entity.meal_point3 = status.growthExp[3];
		entity.meal_total_point0 = status.totalGrowthExp[0];
		entity.meal_total_point1 = status.totalGrowthExp[1];
		entity.meal_total_point2 = status.totalGrowthExp[2];
		entity.meal_total_point3 = status.totalGrowthExp[3];
		entity.evol_point0 = status.evolPoint[0];
		entity.evol_point1 = status.evolPoint[1];
		entity.evol_point2 = status.evolPoint[2];
		entity.evol_point3 = status.evolPoint[3];
		entity.skill_id0 = status.skillIds[0];
		entity.skill_id1 = status.skillIds[1];
		entity.skill_id2 = status.skillIds[2];
		entity.support_skill = status.supportSkillId;
		entity.last_unpi_time = status.lastSpawnTime;
		entity.floor_demol0 = status.destructionBonus[0];
		entity.floor_demol1 = status.destructionBonus[1];
		entity.floor_demol2 = status.destructionBonus[2];
		entity.floor_demol3 = status.destructionBonus[3];
		entity.last_tension_time = status.lastTensionTime;
		entity.birth_time = status.bornTime;
		entity.dream_industry = status.requestIndustryType;
		entity.help_count = status.helpCount;
		entity.good_help_count = status.requestHelpCount;
		entity.break_time = status.restTime;
		entity.reserved_skill_ids = status.reservedSkillIds;
		entity.is_login_bonus = status.isLoginBonus;
	}

	/// <summary>
	/// Returns the stored row or, if there is none, a new unsaved row marked empty (monster_id -1).
	/// Callers fill it and save it, and that save creates the row.
	/// </summary>
	private static MonsterEntity GetMonsterEntity(int floorId)
	{
		MonsterEntity entity = MonsterEntityManager.GetEntity(floorId);
		if (entity == null)
		{
			entity = new MonsterEntity();
			entity.floor_id = floorId;
			entity.monster_id = -1;
		}
		return entity;
	}

	// A friend's monsters and the ones shown outside a room (floorId -1) are not the user's to save.
	public void UpdateMonsterStatus(MonsterStatus status, int floorId, bool isEvolved = false, bool isNewMonster = false)
	{
		if (DisplayFriendTower.IsFriendTower || floorId < 0)
		{
			return;
		}
		// Upsert: the floor's row is created here when it has none yet.
		MonsterEntity entity = GetMonsterEntity(floorId);
		CopyStatus(status, entity);
		MonsterEntityManager.SaveEntity(entity);

		// Evolution and a new monster both open the monster fully in the picture book (not info
		// only). Only evolution counts the room's pet_evol_count analytic.
		if (isEvolved || isNewMonster)
		{
			UnlockNewMonster(status.id, false);
		}
		if (isEvolved)
		{
			CountUpAnalytic("pet_evol_count" + PetIndex(floorId));
		}
	}

	/// <summary>
	/// Skips empty rooms (monster_id below 0). For each kept row the status is appended to the
	/// result and its floor_id to floorList at the same time, so the floor of status i is the i-th
	/// id added here. floorList is appended to, not cleared.
	/// </summary>
	public List<MonsterStatus> SelectMonsterStatusDataList(ref List<int> floorList, bool isFriendInstance)
	{
		List<MonsterEntity> entities = isFriendInstance ? MonsterEntityManager.GetFriendEntities() : GetMonsterEntities();
		List<MonsterStatus> list = new List<MonsterStatus>();
		foreach (MonsterEntity entity in entities)
		{
			if (entity.monster_id < 0)
			{
				continue;
			}
			list.Add(ToStatus(entity));
			floorList.Add(entity.floor_id);
		}
		return list;
	}

	/// <summary>
	/// A floor without a row reads as no login bonus.
	/// </summary>
	public bool GetBreedingLoginBonus(int floorId)
	{
		MonsterEntity entity = MonsterEntityManager.GetEntity(floorId);
		return entity != null && entity.is_login_bonus;
	}

	/// <summary>
	/// Unlike the getter, this creates the floor's row (monster_id -1) when it is missing.
	/// </summary>
	public void SetBreedingLoginBonus(bool isLoginBonus, int floorId)
	{
		MonsterEntity entity = GetMonsterEntity(floorId);
		entity.is_login_bonus = isLoginBonus;
		MonsterEntityManager.SaveEntity(entity);
	}

	/// <summary>
	/// True only while the floor has a row and is_degeneration_used is false; a floor with no row
	/// gives false.
	/// </summary>
	public bool IsFreeDegenerate(int floorId)
	{
		MonsterEntity entity = MonsterEntityManager.GetEntity(floorId);
		return entity != null && !entity.is_degeneration_used;
	}

	public void UnfreeDegeneration(int floorId)
	{
		MonsterEntity entity = GetMonsterEntity(floorId);
		entity.is_degeneration_used = true;
		MonsterEntityManager.SaveEntity(entity);
	}

	/// <summary>
	/// Industry types 1..4 map to help counters 0..3 of the room. Example: floor BaseFloor - 1
	/// (room 1) with type 2 counts pet0_help1. Other types count nothing.
	/// </summary>
	public void InsertPetHelpCount(int floorId, int industryType)
	{
		if (industryType < 1 || industryType > 4)
		{
			return;
		}
		CountUpAnalytic("pet" + PetIndex(floorId) + "_help" + (industryType - 1));
	}
	#endregion

	#region Picture book
	/// <summary>
	/// Like GetMonsterEntity: a monster without a row gets a new unsaved row with every flag false,
	/// which the caller's save then creates.
	/// </summary>
	private static OpenMonsterEntity GetOpenMonster(int monsterId)
	{
		OpenMonsterEntity entity = OpenMonsterEntityManager.GetEntity(monsterId);
		if (entity == null)
		{
			entity = new OpenMonsterEntity();
			entity.monster_id = monsterId;
		}
		return entity;
	}

	// Puts a row for every monster of the table and gives the picture book its flags.
	public void InitMonsterTable()
	{
		List<OpenMonsterEntity> entities = OpenMonsterEntityManager.GetEntities() ?? new List<OpenMonsterEntity>();
		// rows that an unreadable table gave back from the PlayerPrefs backup are not in the table yet (no OID)
		List<OpenMonsterEntity> added = entities.Where(entity => entity.OID == 0).ToList();
		// Each table monster without a row gets one with all flags false. It joins both added, to
		// be saved, and entities, to get its flags set below. Rows whose monster is not in the
		// table are kept.
		foreach (int monsterId in MonsterLibrary.dataList.Keys)
		{
			if (!entities.Any(entity => entity.monster_id == monsterId))
			{
				OpenMonsterEntity entity = new OpenMonsterEntity();
				entity.monster_id = monsterId;
				added.Add(entity);
				entities.Add(entity);
			}
		}
		// Only the new rows and the rows without an OID are saved, in one call. When nothing is
		// added, nothing is written.
		if (added.Count > 0)
		{
			OpenMonsterEntityManager.SaveEntities(added);
		}

		// Copies every row's flags into MonsterLibrary: is_open as the evolved flag, and skill0..2
		// as skill flags 0..2.
		foreach (OpenMonsterEntity entity in entities)
		{
			MonsterLibrary.SetEvolvedFlag(entity.monster_id, entity.is_open);
			MonsterLibrary.SetSkillFlag(entity.monster_id, 0, entity.skill0);
			MonsterLibrary.SetSkillFlag(entity.monster_id, 1, entity.skill1);
			MonsterLibrary.SetSkillFlag(entity.monster_id, 2, entity.skill2);
		}
	}

	/// <summary>
	/// isInfoOnly sets only is_info_open and leaves MonsterLibrary alone. Otherwise is_open and the
	/// library's evolved flag are set. Flags are only set to true here, and the flag not touched
	/// keeps its stored value.
	/// </summary>
	public void UnlockNewMonster(int monsterId, bool isInfoOnly)
	{
		OpenMonsterEntity entity = GetOpenMonster(monsterId);
		if (isInfoOnly)
		{
			entity.is_info_open = true;
		}
		else
		{
			entity.is_open = true;
			MonsterLibrary.SetEvolvedFlag(monsterId, true);
		}
		OpenMonsterEntityManager.SaveEntity(entity);
	}

	public void UnlockMonsterInfo(int monsterId)
	{
		UnlockNewMonster(monsterId, true);
	}

	public void UnlockMonsterSkill(int monsterId, int skillIndex)
	{
		// Indexes outside 0..2 are ignored.
		if (skillIndex < 0 || skillIndex > 2)
		{
			return;
		}
		OpenMonsterEntity entity = GetOpenMonster(monsterId);
		// The |= keeps skills opened before. For skillIndex 1 only skill1 can turn true, and
		// skill0 and skill2 keep their values.
		entity.skill0 |= (skillIndex == 0);
		entity.skill1 |= (skillIndex == 1);
		entity.skill2 |= (skillIndex == 2);
		OpenMonsterEntityManager.SaveEntity(entity);
		MonsterLibrary.SetSkillFlag(monsterId, skillIndex, true);
	}

	/// <summary>
	/// Maps a monster id to its three skill flags, in the order skill0, skill1, skill2. A null list
	/// gives an empty map, and a monster id seen twice keeps its last row.
	/// </summary>
	private static Dictionary<int, List<bool>> ToSkillMap(List<OpenMonsterEntity> entities)
	{
		Dictionary<int, List<bool>> map = new Dictionary<int, List<bool>>();
		foreach (OpenMonsterEntity entity in entities ?? new List<OpenMonsterEntity>())
		{
			map[entity.monster_id] = new List<bool> { entity.skill0, entity.skill1, entity.skill2 };
		}
		return map;
	}

	public Dictionary<int, List<bool>> SelectOpenMonsters()
	{
		return ToSkillMap(OpenMonsterEntityManager.GetOpenEntities());
	}

	public Dictionary<int, List<bool>> SelectInfoOpenMonsters()
	{
		return ToSkillMap(OpenMonsterEntityManager.GetInfoOpenEntities());
	}

	// The final monster comes out once every other monster but the Valkyrie is in the picture book.
	public bool IsFinalMonsterEvolvable()
	{
		// Returns false at the first table monster, other than the final monster and the Valkyrie,
		// that has no key in the open map. An empty table gives true.
		Dictionary<int, List<bool>> opened = SelectOpenMonsters();
		foreach (int monsterId in MonsterLibrary.dataList.Keys)
		{
			if (monsterId != Constants.Monster.FinalMonsterId && monsterId != Constants.Monster.ValkyrieId && !opened.ContainsKey(monsterId))
			{
				return false;
			}
		}
		return true;
	}
	#endregion

	#region Feces and cleaners
	/// <summary>
	/// Upsert keyed by floor and index. A reused slot gets the new type and colour, a fresh
	/// birth_date (local time) and is_deleted cleared, so a slot cleaned before comes back as new
	/// feces.
	/// </summary>
	public void InsertMonsterFeces(int floorId, int index, int type, int color)
	{
		MonsterFecesEntity entity = MonsterFecesEntityManager.GetEntity(floorId, index);
		if (entity == null)
		{
			entity = new MonsterFecesEntity();
			entity.floor_seq = floorId;
			entity.index = index;
		}
		entity.type = type;
		entity.color = color;
		entity.birth_date = DateTime.Now;
		entity.is_deleted = false;
		MonsterFecesEntityManager.SaveEntity(entity);
	}

	public List<MonsterFecesEntity> SelectMonsterFeces(int floorId, bool isFriendInstance)
	{
		List<MonsterFecesEntity> list = isFriendInstance ? MonsterFecesEntityManager.GetFriendEntities(floorId) : MonsterFecesEntityManager.GetEntities(floorId);
		// A null list from the manager becomes an empty one, so callers never get null.
		return list ?? new List<MonsterFecesEntity>();
	}

	// remainingIndexes: the feces still lying in the room (null: none); the others count as cleaned.
	public void DeleteMonsterFeces(int floorId, int[] remainingIndexes)
	{
		// In a friend's tower nothing is deleted or counted.
		if (DisplayFriendTower.IsFriendTower)
		{
			return;
		}
		// Null removes the floor's rows outright. An array, even an empty one, instead marks the
		// rows not in it as deleted and keeps them. Example: rows with indexes 0, 1 and 2 and
		// remainingIndexes {1} mark 0 and 2 as deleted and add 2 to the room's pet_clean counter.
		if (remainingIndexes == null)
		{
			MonsterFecesEntityManager.DeleteAll(floorId);
			return;
		}
		List<MonsterFecesEntity> cleaned = SelectMonsterFeces(floorId, false).Where(entity => !remainingIndexes.Contains(entity.index)).ToList();
		// When nothing was cleaned, nothing is saved and no analytic is counted.
		if (cleaned.Count == 0)
		{
			return;
		}
		foreach (MonsterFecesEntity entity in cleaned)
		{
			entity.is_deleted = true;
		}
		MonsterFecesEntityManager.SaveEntities(cleaned);
		CountUpAnalytic("pet_clean" + PetIndex(floorId), cleaned.Count);
	}

	public int SelectAutoCleanerCount(int floorId)
	{
		AutoCleanerEntity entity = AutoCleanerEntityManager.GetEntity(floorId);
		// A floor without a row has 0 cleaners.
		return (entity != null) ? entity.count : 0;
	}

	/// <summary>
	/// Upsert keyed by floor. count replaces the stored value; it is not added to it.
	/// </summary>
	public void UpdateAutoCleanerCount(int floorId, int count)
	{
		AutoCleanerEntity entity = AutoCleanerEntityManager.GetEntity(floorId);
		if (entity == null)
		{
			entity = new AutoCleanerEntity();
			entity.floor_seq = floorId;
		}
		entity.count = count;
		AutoCleanerEntityManager.SaveEntity(entity);
	}
	#endregion

	#region Eggs
	/// <summary>
	/// Each egg id is stored once and a known id is ignored. The check loads every bought-egg row.
	/// </summary>
	public void InsertEggId(string eggId)
	{
		if (!SelectEggIds().Contains(eggId))
		{
			BoughtEggEntity entity = new BoughtEggEntity();
			entity.egg_id = eggId;
			Store(entity);
		}
	}

	public List<string> SelectEggIds()
	{
		return LoadAll<BoughtEggEntity>().Select(entity => entity.egg_id).ToList();
	}
	#endregion

	#region Evolution stones
	// One row per stone id 1..12 (colour x size); rows not stored yet come back empty.
	private static List<StoneInventoryEntity> LoadStones()
	{
		List<StoneInventoryEntity> stored = LoadAll<StoneInventoryEntity>();
		List<StoneInventoryEntity> stones = new List<StoneInventoryEntity>();
		for (int stoneId = 1; stoneId <= StoneTypeCount; stoneId++)
		{
			// Only the first stored row for each id is used. Stored rows with ids outside
			// 1..StoneTypeCount are left out of the result, so list index n - 1 is always stone n.
			StoneInventoryEntity entity = stored.FirstOrDefault(stone => stone.stone_id == stoneId);
			if (entity == null)
			{
				entity = new StoneInventoryEntity();
				entity.stone_id = stoneId;
			}
			stones.Add(entity);
		}
		return stones;
	}

	/// <summary>
	/// Stores all the given rows in one transaction with a single commit, where Store commits one
	/// row per transaction.
	/// </summary>
	private static void SaveStones(List<StoneInventoryEntity> stones)
	{
		Sqo.Siaqodb db = DatabaseFactory.GetInstance();
		Sqo.Transactions.Transaction tr = db.BeginTransaction();
		foreach (StoneInventoryEntity stone in stones)
		{
			db.StoreObject(stone, tr);
		}
		tr.Commit();
	}

	public List<int> SelectEvolutionStone()
	{
		// Counts in stone id order: index 0 is stone 1.
		return LoadStones().Select(stone => stone.count).ToList();
	}

	public List<StoneInventoryEntity> SelectEvolutionStoneEntity()
	{
		return LoadStones();
	}

	// stone.type / stone.num may list several stones: "1,4" / "2,1"; type 0 needs no stone.
	public Dictionary<int, int> GetStoneIdAndCount(MonsterData.Stone stone)
	{
		// Example: type "1,4" with num "2,1" gives {1: 2, 4: 1}, and "3,3" with "1,2" gives {3:
		// 3}. A type that does not parse or lies outside 0..StoneTypeCount is skipped, and a
		// missing or unparsable count counts as 1. Id 0 stays in the map; the callers below skip
		// it.
		Dictionary<int, int> map = new Dictionary<int, int>();
		if (string.IsNullOrEmpty(stone.type))
		{
			return map;
		}
		string[] types = stone.type.Split(',');
		string[] nums = (stone.num ?? string.Empty).Split(',');
		for (int i = 0; i < types.Length; i++)
		{
			int stoneId;
			int count;
			if (!int.TryParse(types[i], out stoneId) || stoneId < 0 || stoneId > StoneTypeCount)
			{
				continue;
			}
			if (i >= nums.Length || !int.TryParse(nums[i], out count))
			{
				count = 1;
			}
			map[stoneId] = map.ContainsKey(stoneId) ? map[stoneId] + count : count;
		}
		return map;
	}

	/// <summary>
	/// Compares each needed id with the stock; id 0 needs nothing. Example: a need of {1: 2} with
	/// one stone 1 in stock gives false.
	/// </summary>
	public bool HasEnoughStones(MonsterData.Stone stone)
	{
		List<int> counts = SelectEvolutionStone();
		foreach (KeyValuePair<int, int> need in GetStoneIdAndCount(stone))
		{
			if (need.Key > 0 && counts[need.Key - 1] < need.Value)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Does not check the stock itself; HasEnoughStones does that. Counts are clamped at 0, while
	/// used_count grows by the full need.
	/// </summary>
	public void ConsumeStones(MonsterData.Stone stone)
	{
		List<StoneInventoryEntity> stones = LoadStones();
		foreach (KeyValuePair<int, int> need in GetStoneIdAndCount(stone))
		{
			if (need.Key > 0)
			{
				StoneInventoryEntity entity = stones[need.Key - 1];
				entity.count = Math.Max(entity.count - need.Value, 0);
				entity.used_count += need.Value;
			}
		}
		// All twelve rows are saved, untouched ones included, so any stone not stored yet gets its
		// row here.
		SaveStones(stones);
	}

	/// <summary>
	/// Sets used_count back to 0 for every stone and leaves count as it is.
	/// </summary>
	public void ResetStoneUsedEntity()
	{
		List<StoneInventoryEntity> stones = LoadStones();
		foreach (StoneInventoryEntity stone in stones)
		{
			stone.used_count = 0;
		}
		SaveStones(stones);
	}

	public void AddEvolutionStone(int stoneId, int count)
	{
		// Ids outside 1..StoneTypeCount are ignored. count is added as given.
		if (stoneId < 1 || stoneId > StoneTypeCount)
		{
			return;
		}
		StoneInventoryEntity stone = LoadStones()[stoneId - 1];
		stone.count += count;
		Store(stone);
	}

	/// <summary>
	/// Adds 10 to each of the twelve stones in one save.
	/// </summary>
	public void AddEvolutionStone()
	{
		List<StoneInventoryEntity> stones = LoadStones();
		foreach (StoneInventoryEntity stone in stones)
		{
			stone.count += 10;
		}
		SaveStones(stones);
	}
	#endregion
}
