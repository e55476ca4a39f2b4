/*
 * Reads and writes records of monster feces per floor in the local object database
 * (DatabaseFactory.GetInstance), with one read path from the separate friend database. Reads
 * filter on floor_seq, and on index and the is_deleted flag. Every read on the local database that
 * throws calls DropType for the entity type and returns null. Deletion is soft: DeleteAll sets
 * is_deleted, saves the records back, then adds the count to a per-floor counter on the analytic
 * record.
 */
using System.Collections.Generic;
using System.Linq;
using Sqo;
using GameTables;
namespace CrazyTowerDatabase
{
	public class MonsterFecesEntityManager
	{
		/// <summary>
		/// Returns the first record matching both floor and index, or null when none matches;
		/// deleted records are not excluded.
		/// </summary>
		public static GameTables.MonsterFecesEntity GetEntity(int floor_seq, int index)
		{
			var db = DatabaseFactory.GetInstance();
			GameTables.MonsterFecesEntity monEntity = null;
			try
			{
				monEntity = db.Cast<GameTables.MonsterFecesEntity>().Where((GameTables.MonsterFecesEntity monfe) => monfe.floor_seq == floor_seq && monfe.index == index).FirstOrDefault<GameTables.MonsterFecesEntity>();
			}
			catch (System.Exception errorMsg)
			{
				db.DropType< GameTables.MonsterFecesEntity >();
				monEntity = null;
			}
			return monEntity;
		}
		
		public static List<GameTables.MonsterFecesEntity> GetEntities()
		{
			var db = DatabaseFactory.GetInstance();
			List<GameTables.MonsterFecesEntity> monEntities = null;
			// Orders every record, deleted or not, by floor only; order within a floor is not set
			// here.
			System.Collections.Generic.IEnumerable<GameTables.MonsterFecesEntity> iMonEntities = db.Cast<GameTables.MonsterFecesEntity>().OrderBy((GameTables.MonsterFecesEntity monEntity) => monEntity.floor_seq);
			try
			{
				monEntities = System.Linq.Enumerable.ToList<GameTables.MonsterFecesEntity>(iMonEntities);
			}
			catch (System.Exception errorMsg)
			{
				db.DropType< GameTables.MonsterFecesEntity >();
				monEntities = null;
			}
			return monEntities;
		}
		
		public static List<GameTables.MonsterFecesEntity> GetEntities(int floor_seq)
		{
			var db = DatabaseFactory.GetInstance();
			List<GameTables.MonsterFecesEntity> monEntities = null;
			// Only records not yet deleted are kept, ordered by index within the floor.
			System.Collections.Generic.IEnumerable<GameTables.MonsterFecesEntity> iMonEntities = db.Cast<GameTables.MonsterFecesEntity>().Where((GameTables.MonsterFecesEntity monfe) => monfe.floor_seq == floor_seq && monfe.is_deleted == false).OrderBy((GameTables.MonsterFecesEntity monEntity) => monEntity.index);
			try
			{
				monEntities = System.Linq.Enumerable.ToList<GameTables.MonsterFecesEntity>(iMonEntities);
			}
			catch (System.Exception errorMsg)
			{
				db.DropType< GameTables.MonsterFecesEntity >();
				monEntities = null;
			}
			return monEntities;
		}
		
		public static List<GameTables.MonsterFecesEntity> GetWholeEntities(int floor_seq)
		{
			var db = DatabaseFactory.GetInstance();
			List<GameTables.MonsterFecesEntity> monEntities = null;
			// Unlike GetEntities(floor_seq), deleted records are included.
			System.Collections.Generic.IEnumerable<GameTables.MonsterFecesEntity> iMonEntities = db.Cast<GameTables.MonsterFecesEntity>().Where((GameTables.MonsterFecesEntity monfe) => monfe.floor_seq == floor_seq).OrderBy((GameTables.MonsterFecesEntity monEntity) => monEntity.index);
			try
			{
				monEntities = System.Linq.Enumerable.ToList<GameTables.MonsterFecesEntity>(iMonEntities);
			}
			catch (System.Exception errorMsg)
			{
				db.DropType< GameTables.MonsterFecesEntity >();
				monEntities = null;
			}
			return monEntities;
		}

		public static List<GameTables.MonsterFecesEntity> GetFriendEntities(int floor_seq)
		{
			// Reads the friend database; a failure here returns null without dropping anything.
			var db = DatabaseFactory.GetFriendInstance();
			List<GameTables.MonsterFecesEntity> monEntities = null;
			System.Collections.Generic.IEnumerable<GameTables.MonsterFecesEntity> iMonEntities = db.Cast<GameTables.MonsterFecesEntity>().Where((GameTables.MonsterFecesEntity monfe) => monfe.floor_seq == floor_seq && monfe.is_deleted == false).OrderBy((GameTables.MonsterFecesEntity monEntity) => monEntity.index);
			try
			{
				monEntities = System.Linq.Enumerable.ToList<GameTables.MonsterFecesEntity>(iMonEntities);
			}
			catch (System.Exception errorMsg)
			{
				monEntities = null;
			}
			return monEntities;
		}

		public static GameTables.MonsterFecesEntity GetDeletedEntity(int floorSeq, int ins_idx)
		{
			var db = DatabaseFactory.GetInstance();
			GameTables.MonsterFecesEntity monEntity = null;
			try
			{
				// Matches the same way as GetEntity, with no is_deleted filter.
				monEntity = db.Cast<GameTables.MonsterFecesEntity>().Where((GameTables.MonsterFecesEntity monfe) => monfe.floor_seq == floorSeq &&  monfe.index == ins_idx).FirstOrDefault<GameTables.MonsterFecesEntity>();
			}
			catch (System.Exception errorMsg)
			{
				db.DropType< GameTables.MonsterFecesEntity >();
				monEntity = null;
			}
			return monEntity;
		}

		/// <summary>
		/// A null entity is ignored; otherwise it is stored in its own committed transaction.
		/// </summary>
		public static void SaveEntity(GameTables.MonsterFecesEntity monFeEntity)
		{
			if (monFeEntity != null)
			{
				Sqo.Siaqodb db = DatabaseFactory.GetInstance();
				var tx = db.BeginTransaction();
				db.StoreObject(monFeEntity, tx);
				tx.Commit();
			}
		}

		public static void SaveEntities(List<GameTables.MonsterFecesEntity> monFeEntities)
		{
			// A null or empty list writes nothing; otherwise all entries are stored and committed
			// together in one transaction.
			if (monFeEntities != null && monFeEntities.Count > 0)
			{
				Sqo.Siaqodb db = DatabaseFactory.GetInstance();
				var tx = db.BeginTransaction();
				for(int i = 0; i < monFeEntities.Count; i++)
				{
					db.StoreObject(monFeEntities[i], tx);
				}
				tx.Commit();
			}
		}
		public static void DeleteAll(int floorSeq)
		{
			// Delete하면서 증가되는 Analytic은 pet_clean으로 한다
			List<GameTables.MonsterFecesEntity> monFeEntities = GetEntities(floorSeq);
			// Counts only entries that change from not deleted to deleted, so the analytic counter
			// grows by the number newly marked.
			int delCount = 0;
			for(int i = 0; i < monFeEntities.Count; i++)
			{
				if (!monFeEntities[i].is_deleted)
				{
					delCount++;
				}
				monFeEntities[i].is_deleted = true;
			}
			// Saving after the loop writes every entry, including ones already marked.
			SaveEntities(monFeEntities);
			if (delCount > 0)
			{
				GameTables.AnalyticEntity analyticEntity = AnalyticEntityManager.GetEntity();
				// Only floors 9, 8 and 7 map to a counter; for example, three newly deleted
				// entries on floor 8 add 3 to pet_clean1, while other floors save the analytic
				// record unchanged.
				if (floorSeq == 9)
				{
					analyticEntity.pet_clean0 += delCount;
				}	
				else if (floorSeq == 8)
				{
					analyticEntity.pet_clean1 += delCount;
				}
				else if (floorSeq == 7)
				{
					analyticEntity.pet_clean2 += delCount;
				}
				
				AnalyticEntityManager.SaveEntity(analyticEntity);
			}			
		}
	}
}
