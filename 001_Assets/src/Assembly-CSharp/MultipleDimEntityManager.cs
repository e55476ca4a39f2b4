/*
 * Reads and writes records keyed by dimension_level in the local object database, plus one read of
 * the same type from the friend database. GetEntity returns null and drops the stored type when
 * its query fails. The list reads have no exception handling, so errors reach the caller.
 */
using System.Collections.Generic;
using System.Linq;
using Sqo;
using UnityEngine;
using GameTables;
namespace CrazyTowerDatabase
{
	public class MultipleDimEntityManager
	{
		public static GameTables.MultipleDimEntity GetEntity(int dim)
		{
			var db = DatabaseFactory.GetInstance();
			GameTables.MultipleDimEntity mdEntity = null;
			try
			{
				// Takes the first record with the given dimension_level, or null when none exists.
				mdEntity = db.Cast<GameTables.MultipleDimEntity>().Where((GameTables.MultipleDimEntity md) => md.dimension_level == dim).FirstOrDefault<GameTables.MultipleDimEntity>();
			}
			catch (System.Exception errorMsg)
			{
				db.DropType< GameTables.MultipleDimEntity >();
				mdEntity = null;
			}
			return mdEntity;
		}
		
		public static List<GameTables.MultipleDimEntity> GetEntities()
		{
			var db = DatabaseFactory.GetInstance();

			// The Select passes each record through unchanged, so this lists all stored records.
			System.Collections.Generic.IEnumerable<GameTables.MultipleDimEntity> iMultiDimEntities = db.Cast<GameTables.MultipleDimEntity>().Select((GameTables.MultipleDimEntity mdEntities) => mdEntities);

			List<GameTables.MultipleDimEntity> multiDimEntities = System.Linq.Enumerable.ToList<GameTables.MultipleDimEntity>(iMultiDimEntities);;
			return multiDimEntities;
		}

		public static List<GameTables.MultipleDimEntity> GetFriendEntity()
		{
			// Reads the friend database instead of the local one.
			var db = DatabaseFactory.GetFriendInstance();
			System.Collections.Generic.IEnumerable<GameTables.MultipleDimEntity> iMultiDimEntities = db.Cast<GameTables.MultipleDimEntity>().Select((GameTables.MultipleDimEntity mdEntities) => mdEntities);

			List<GameTables.MultipleDimEntity> multiDimEntities = System.Linq.Enumerable.ToList<GameTables.MultipleDimEntity>(iMultiDimEntities);;
			return multiDimEntities;
		}
		
		public static void SaveEntity(GameTables.MultipleDimEntity mdEntity)
		{
			// A null entity is ignored; otherwise it is stored and committed in one transaction.
			if (mdEntity != null)
			{
				Sqo.Siaqodb db = DatabaseFactory.GetInstance();
				var tx = db.BeginTransaction();
				db.StoreObject(mdEntity, tx);
				tx.Commit();
			}
		}
	}
}
