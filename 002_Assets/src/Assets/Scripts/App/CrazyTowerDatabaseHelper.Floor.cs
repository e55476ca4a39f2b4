// CrazyTowerDatabaseHelper: the tower's floors, their shop states and moves, floor events, dimensions.
using System;
using System.Collections.Generic;
using System.Linq;
using GameTables;
using CrazyTowerDatabase;

public partial class CrazyTowerDatabaseHelper
{
	// FloorData floor types and states that the table keeps
	private const int FloorTypeResidential = 1;
	private const int FloorTypeCommercial = 2;
	/// <summary>
	/// Written by CopyFloor for event floors in place of their current state, and by
	/// SetFloorStateToNormal.
	/// </summary>
	private const int FloorStateNormal = 0;
	private const int FloorStateBuilding = 1;

	// the floors of the dimension (or friend tower) being read, in floor order
	private List<FloorEntity> floorEntities;

	private static bool IsShopType(int floorType)
	{
		return floorType == FloorTypeCommercial;
	}

	/// <summary>
	/// Drops the cached floor list so the next FloorEntityAt reads it again. Without this call
	/// after switching dimension or friend tower, index lookups keep returning floors from the
	/// previous tower.
	/// </summary>
	public void ClearDBStaticObject()
	{
		floorEntities = null;
	}

	#region Reading floors
	/// <summary>
	/// Always reads afresh and replaces the cache. The friend flag decides whether the friend's
	/// dimension or CurrentDimension is read.
	/// </summary>
	private List<FloorEntity> LoadFloorEntities()
	{
		floorEntities = DisplayFriendTower.IsFriendTower
			? FloorEntityManager.GetFriendEntities(MoveTowerDimension.Instance.FriendDimension)
			: FloorEntityManager.GetEntities(CurrentDimension);
		return floorEntities;
	}

	private FloorEntity FloorEntityAt(int index)
	{
		// Uses the cached list whenever one exists, so the data can be stale. An index at or past
		// the end returns null, but a negative index throws from the List indexer.
		List<FloorEntity> floors = floorEntities ?? LoadFloorEntities();
		return (index < floors.Count) ? floors[index] : null;
	}

	public int FloorEntiryListCount
	{
		// Every read reloads the list and refreshes the cache. Reading the count just before
		// looping over SelectFloorData indexes therefore keeps both views of the tower the same.
		get { return LoadFloorEntities().Count; }
	}

	public FloorData SelectFloorData(int index)
	{
		FloorEntity entity = FloorEntityAt(index);
		if (entity == null)
		{
			return null;
		}
		return ToFloorData(entity, AvatarEntityManager.GetResidents(entity.floor_seq, entity.dimension), AvatarEntityManager.GetWorkers(entity.floor_seq, entity.dimension));
	}

	public FloorData SelectFriendFloorData(int index)
	{
		FloorEntity entity = FloorEntityAt(index);
		if (entity == null)
		{
			return null;
		}
		// Only the friend's avatars that have a name id are kept. They are then split into
		// residents and workers by matching residential_floor and work_floor against this floor's
		// key.
		List<AvatarEntity> avatars = AvatarEntityManager.GetFriendEntities(entity.dimension).Where(avatar => !string.IsNullOrEmpty(avatar.avatar_name_id)).ToList();
		return ToFloorData(entity, avatars.Where(avatar => avatar.residential_floor == entity.floor_seq).ToList(), avatars.Where(avatar => avatar.work_floor == entity.floor_seq).ToList());
	}

	// Rebuilds a floor; its tenants and clerks come from the avatars that live or work there.
	private static FloorData ToFloorData(FloorEntity entity, List<AvatarEntity> residents, List<AvatarEntity> workers)
	{
		FloorData data;
		// Type 1 builds a residential floor and type 2 a commercial one. Any other type becomes a
		// plain FloorData, which receives neither a stay list nor a work list below.
		if (entity.floor_type == FloorTypeResidential)
		{
			data = new ResidentialFloorData();
		}
		else if (entity.floor_type == FloorTypeCommercial)
		{
			data = new CommercialFloorData();
		}
		else
		{
			data = new FloorData();
		}
		// The shop library is consulted only when the floor has a shop id. An empty floor gets an
		// empty name.
		string name = string.IsNullOrEmpty(entity.floor_id) ? string.Empty : ShopLibrary.GetData(entity.floor_id).nameEn;
		data.Setup(entity.floor_seq - FloorManager.BaseFloor, entity.floor_id ?? string.Empty, entity.floor_type, entity.industry_type, name);
		data.Level = entity.level;
		data.FloorState = entity.floor_state;
		data.buildEndTime = entity.build_end_time;

		if (data is ResidentialFloorData residential)
		{
			// Ordering by OID keeps the stay list in the same order on every read.
			residential.CopyStayList(residents.OrderBy(avatar => avatar.OID).Select(avatar => avatar.avatar_name_id).ToArray());
		}
		else if (data is CommercialFloorData commercial)
		{
			// Only item_status is tested, so sales and start_time must be stored whenever it is.
			// CopyFloor writes all three together. CopyTo fills the floor's existing arrays and
			// throws if a stored array is longer than the target.
			if (entity.item_status != null)
			{
				entity.item_status.CopyTo(commercial.ItemStatus, 0);
				entity.sales.CopyTo(commercial.Sales, 0);
				entity.start_time.CopyTo(commercial.StartTime, 0);
			}
			// Each worker is placed at its localOrderInFloor slot, and the workers are added in
			// slot order.
			foreach (AvatarEntity worker in workers.OrderBy(avatar => avatar.localOrderInFloor))
			{
				commercial.AddWorkList(worker.localOrderInFloor, worker.avatar_name_id);
			}
		}
		return data;
	}
	#endregion

	#region Writing floors
	private static void CopyFloor(FloorData data, FloorEntity entity)
	{
		entity.floor_id = data.FloorId;
		entity.floor_type = data.FloorType;
		entity.industry_type = data.IndustryType;
		entity.level = data.Level;
		// an event comes back from the event table, not from the floor
		entity.floor_state = data.IsEvent() ? FloorStateNormal : data.FloorState;
		entity.build_end_time = data.buildEndTime;
		CommercialFloorData commercial = data as CommercialFloorData;
		if (commercial != null)
		{
			// The arrays are cloned, so later changes to the live floor do not reach the stored
			// entity until the floor is saved again.
			entity.item_status = (int[])commercial.ItemStatus.Clone();
			entity.sales = (int[])commercial.Sales.Clone();
			entity.start_time = (DateTime[])commercial.StartTime.Clone();
		}
	}

	/// <summary>
	/// Returns the stored row or, if none exists, a new unsaved entity keyed by floor and
	/// dimension. The caller is responsible for saving it.
	/// </summary>
	private static FloorEntity GetFloorEntity(int floorKey, int dim)
	{
		FloorEntity entity = FloorEntityManager.GetEntityByFloorSeq(floorKey, dim);
		if (entity == null)
		{
			entity = new FloorEntity();
			entity.floor_seq = floorKey;
			entity.dimension = dim;
		}
		return entity;
	}

	private static void SaveFloor(FloorData data, int floorKey, int dim)
	{
		FloorEntity entity = GetFloorEntity(floorKey, dim);
		CopyFloor(data, entity);
		FloorEntityManager.SaveEntity(entity);
	}

	// previousFloorId: the shop that stood on the floor before (the same one for a new floor)
	public void InsertFloorInfo(string previousFloorId, FloorData data, int floorKey, int dim)
	{
		SaveFloor(data, floorKey, dim);
		// Emptying a floor that had a shop counts as a deletion. A floor that is still under
		// construction counts as a construction. Any other write is not counted.
		if (string.IsNullOrEmpty(data.FloorId) && !string.IsNullOrEmpty(previousFloorId))
		{
			CountUpAnalytic("floor_deleted");
		}
		else if (data.IsBuilding())
		{
			CountUpAnalytic("count_construction");
		}
	}

	public void UpdateFloorListInfo(List<CommercialFloorData> list, int dim)
	{
		// A negative dimension means the current one, as UpdateAllTables uses by passing -1.
		if (dim < 0)
		{
			dim = CurrentDimension;
		}
		List<FloorEntity> entities = new List<FloorEntity>();
		foreach (CommercialFloorData data in list)
		{
			FloorEntity entity = GetFloorEntity(data.Floor, dim);
			CopyFloor(data, entity);
			entities.Add(entity);
		}
		FloorEntityManager.SaveEntities(entities);
	}

	public void UpdateAllTables(List<CommercialFloorData> list, bool isSuspend)
	{
		UpdateFloorListInfo(list, -1);
		UpdateCoinJewel(0, 0);
		// Lucky time is stored only on suspend, and only when its controller exists.
		if (isSuspend && LuckyTimeController.Instance != null)
		{
			UpdateLuckyTime(LuckyTimeController.Instance.IsPlay);
		}
	}

	public void UpdateFloorInfoDelivery(CommercialFloorData data, int index, int dim)
	{
		// The four delivery and sell writes store the floor the same way. Of these, only the
		// sell-out write below also counts an analytic.
		SaveFloor(data, data.Floor, dim);
	}

	public void UpdateFloorInfoDeliveryEnd(CommercialFloorData data, int index, int dim)
	{
		SaveFloor(data, data.Floor, dim);
	}

	public void UpdateFloorInfoSell(CommercialFloorData data, int index, int dim)
	{
		SaveFloor(data, data.Floor, dim);
	}

	public void UpdateFloorInfoSellEnd(CommercialFloorData data, int index, int dim)
	{
		SaveFloor(data, data.Floor, dim);
		CountUpAnalytic("count_sell_out");
	}

	// The deliveries of an auto delivery run, written together; false if they could not be written.
	public bool UpdateFloorInfoDeliveryList(List<CommercialFloorData> list, List<int> indexList, int dim)
	{
		try
		{
			List<FloorEntity> entities = new List<FloorEntity>();
			// Distinct drops repeated entries, so a floor listed twice is copied only once. Any
			// exception during copying or saving is logged and reported as false.
			foreach (CommercialFloorData data in list.Distinct())
			{
				FloorEntity entity = GetFloorEntity(data.Floor, dim);
				CopyFloor(data, entity);
				entities.Add(entity);
			}
			FloorEntityManager.SaveEntities(entities);
			return true;
		}
		catch (Exception e)
		{
			UnityEngine.Debug.LogException(e);
			return false;
		}
	}

	public void UpdateFloorBuildTime(FloorData data, int dim)
	{
		SaveFloor(data, data.Floor, dim);
	}

	public void UpdateFloorInfoFinishConstruction(FloorData data, int dim)
	{
		SaveFloor(data, data.Floor, dim);
	}

	// The new level of a stored floor (the first run's tutorial tower, whose floors a won battle levels up, is not stored).
	public void UpgradeFloor(FloorData data)
	{
		// Saves only a floor that already has a row and never creates one, but the upgrade is
		// counted either way.
		if (FloorEntityManager.GetEntityByFloorSeq(data.Floor, CurrentDimension) != null)
		{
			SaveFloor(data, data.Floor, CurrentDimension);
		}
		CountUpAnalytic("count_floor_upgrade");
	}

	public List<PushNotificationData> SelectDeliveringFloor()
	{
		int dim = CurrentDimension;
		List<PushNotificationData> list = new List<PushNotificationData>();
		foreach (FloorEntity entity in FloorEntityManager.GetEntities(dim))
		{
			string floorName = string.IsNullOrEmpty(entity.floor_id) ? string.Empty : ShopLibrary.GetData(entity.floor_id).GetName(dim);
			if (entity.floor_state == FloorStateBuilding)
			{
				list.Add(new PushNotificationData { PushTime = entity.build_end_time, NotificationType = PushNotification.NotificationTypeConstruction, FloorName = floorName });
			}
			// The null check in the condition skips floors without item slots. Each slot still
			// delivering adds one notification, timed by that slot's start_time.
			for (int i = 0; entity.item_status != null && i < entity.item_status.Length; i++)
			{
				if (entity.item_status[i] == FloorData.FLOORITEM_DELIVERING)
				{
					list.Add(new PushNotificationData { PushTime = entity.start_time[i], NotificationType = PushNotification.NotificationTypeDelivering, FloorName = floorName });
				}
			}
		}
		return list;
	}
	#endregion

	#region Moving floors
	// The display floor number of the tower's lowest floor key, as FloorController sets it up.
	private static int DisplayAdjust(int dim)
	{
		// For example, dimension 0 gives 1 and dimension 2 gives 2 × 129 + 2 = 260.
		return (dim > 0) ? dim * 129 + 2 : 1;
	}

	private static int DisplaySeq(FloorEntity entity)
	{
		// A disp_seq of 0 means the floor has not been moved, so its key is also its display
		// position.
		return (entity.disp_seq != 0) ? entity.disp_seq : entity.floor_seq;
	}

	// A move only changes where the floors show; the new order is written as disp_seq and becomes the floors'
	// keys the next time the dimension is read (ApplyFloorMoves), so that the keys in use stay valid until then.
	public void UpdateFloorMoveInfo(int dispFloor, int offset)
	{
		int dim = CurrentDimension;
		// Converts the display number back to a key. For example, in dimension 0, display floor 5
		// becomes key 4 + BaseFloor.
		int moved = dispFloor - DisplayAdjust(dim) + FloorManager.BaseFloor;
		int target = moved + offset;
		List<FloorEntity> floors = FloorEntityManager.GetEntities(dim);
		foreach (FloorEntity floor in floors)
		{
			int seq = DisplaySeq(floor);
			// Moving key k by +2: k becomes k+2, k+1 becomes k, and k+2 becomes k+1. The floors in
			// between close the gap, and a negative offset shifts them up by one instead.
			// Positions are compared through DisplaySeq, so earlier unapplied moves are taken into
			// account.
			if (seq == moved)
			{
				floor.disp_seq = target;
			}
			else if (offset > 0 && seq > moved && seq <= target)
			{
				floor.disp_seq = seq - 1;
			}
			else if (offset < 0 && seq < moved && seq >= target)
			{
				floor.disp_seq = seq + 1;
			}
		}
		// Every floor of the dimension is saved, including the ones that did not change.
		FloorEntityManager.SaveEntities(floors);
	}

	private static void ApplyFloorMoves(int dim)
	{
		List<FloorEntity> floors = FloorEntityManager.GetEntities(dim);
		// Nothing to do unless at least one move is pending.
		if (!floors.Any(floor => floor.disp_seq != 0))
		{
			return;
		}
		// The map is built from the old keys before any key changes, so every lookup below sees
		// old keys. ToDictionary throws if two floors share a floor_seq.
		Dictionary<int, int> keys = floors.ToDictionary(floor => floor.floor_seq, floor => DisplaySeq(floor));
		foreach (FloorEntity floor in floors)
		{
			floor.floor_seq = keys[floor.floor_seq];
			// Clearing disp_seq makes the next move start from the new keys.
			floor.disp_seq = 0;
		}
		FloorEntityManager.SaveEntities(floors);

		bool didRecovery = false;
		List<AvatarEntity> avatars = AvatarEntityManager.GetEntities(ref didRecovery, dim);
		foreach (AvatarEntity avatar in avatars)
		{
			// An avatar floor that is not in the map, such as an unset one, keeps its value.
			avatar.residential_floor = keys.TryGetValue(avatar.residential_floor, out int home) ? home : avatar.residential_floor;
			avatar.work_floor = keys.TryGetValue(avatar.work_floor, out int work) ? work : avatar.work_floor;
		}
		AvatarEntityManager.SaveEntities(avatars);

		List<EventEntity> events = LoadAll<EventEntity>().Where(ev => ev.dimension == dim).ToList();
		foreach (EventEntity ev in events)
		{
			// Events store their floor without BaseFloor, so it is added for the lookup and
			// subtracted again afterwards.
			int key = ev.floor_seq + FloorManager.BaseFloor;
			ev.floor_seq = (keys.TryGetValue(key, out int moved) ? moved : key) - FloorManager.BaseFloor;
			Store(ev);
		}
	}
	#endregion

	#region Events
	public void InsertNextEventTime(DateTime startTime)
	{
		UpdateMiscell(miscell => miscell.next_event_time = startTime);
	}

	// None stored yet (a new save): the next event is due now.
	public DateTime SelectNextEventTime()
	{
		DateTime next = LoadMiscell().next_event_time;
		// DateTime's default value stands for "never stored".
		return next == default(DateTime) ? DateTime.Now : next;
	}

	public int GetTotalEventCount()
	{
		int dim = CurrentDimension;
		return LoadAll<EventEntity>().Count(ev => ev.dimension == dim);
	}

	public List<EventData> SelectEventData(int dim)
	{
		List<EventData> list = new List<EventData>();
		foreach (EventEntity ev in LoadAll<EventEntity>().Where(ev => ev.dimension == dim))
		{
			EventData data = new EventData();
			data.ID = ev.event_id;
			data.FloorSeq = ev.floor_seq;
			list.Add(data);
		}
		return list;
	}

	public void InsertEventData(string eventId, string floorId, int floorNo, int dim)
	{
		// Inserts or updates by dimension and floor, so a floor keeps at most one event and a new
		// one replaces it.
		EventEntity entity = LoadAll<EventEntity>().FirstOrDefault(ev => ev.dimension == dim && ev.floor_seq == floorNo) ?? new EventEntity();
		entity.event_id = eventId;
		entity.floor_id = floorId;
		entity.floor_seq = floorNo;
		entity.dimension = dim;
		Store(entity);
	}

	public void DeleteEventData(string floorId, int dim)
	{
		// Removes every event of that shop in that dimension, not just one.
		foreach (EventEntity ev in LoadAll<EventEntity>().Where(ev => ev.dimension == dim && ev.floor_id == floorId))
		{
			Delete(ev);
		}
	}

	public void SetFloorStateToNormal(string floorId, int dim)
	{
		// Events are removed first. The floor is written only when its state actually changes, and
		// a shop with no row is skipped.
		DeleteEventData(floorId, dim);
		FloorEntity entity = FloorEntityManager.GetEntity(floorId, dim);
		if (entity != null && entity.floor_state != FloorStateNormal)
		{
			entity.floor_state = FloorStateNormal;
			FloorEntityManager.SaveEntity(entity);
		}
	}
	#endregion

	#region Dimensions
	private static MultipleDimEntity GetDimension(int dim)
	{
		// An unstored dimension gets levels of 1. The origin dimension instead takes its levels
		// from the miscellaneous record. The result is not saved here.
		MultipleDimEntity entity = MultipleDimEntityManager.GetEntity(dim);
		if (entity == null)
		{
			entity = new MultipleDimEntity();
			entity.dimension_level = dim;
			entity.elv_level = 1;
			entity.slot_level = 1;
			if (dim == Constants.TowerDimension.OriginDimension)
			{
				MiscellEntity miscell = LoadMiscell();
				entity.elv_level = miscell.elv_level;
				entity.slot_level = miscell.slot_level;
			}
		}
		return entity;
	}

	public int SelectMaxDimension()
	{
		List<MultipleDimEntity> dims = MultipleDimEntityManager.GetEntities();
		// Returns 0 when no dimension has been stored.
		return (dims.Count > 0) ? dims.Max(entity => entity.dimension_level) : 0;
	}

	public void InitTargetDimension(int dim)
	{
		// Saves only when the dimension is absent, so levels that are already stored are never
		// reset.
		if (MultipleDimEntityManager.GetEntity(dim) == null)
		{
			MultipleDimEntityManager.SaveEntity(GetDimension(dim));
		}
	}

	public MultipleDimEntity SelectMultipleDimension(int dim)
	{
		// Returns whatever is stored, or null if nothing is, without the defaults GetDimension
		// fills in.
		return MultipleDimEntityManager.GetEntity(dim);
	}
	#endregion
}
