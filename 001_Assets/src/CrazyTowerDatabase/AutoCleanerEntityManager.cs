/*
 * Reads and writes AutoCleanerEntity records, keyed by floor_seq, in the shared Siaqodb instance.
 * A lookup returns the first record for that floor or null. If the query throws, every
 * AutoCleanerEntity is dropped and null is returned. Saving ignores null and commits each entity
 * in its own transaction.
 */
using System;
using System.Linq;
using Sqo;
using Sqo.Transactions;
using GameTables;

namespace CrazyTowerDatabase
{
	public class AutoCleanerEntityManager
	{
		public AutoCleanerEntityManager()
		{
		}

		public static AutoCleanerEntity GetEntity(int floorSeq)
		{
			Siaqodb instance = DatabaseFactory.GetInstance();
			AutoCleanerEntity anEntity = null;

			var enttityList = instance.Cast<AutoCleanerEntity>().Where(autoEntity => autoEntity.floor_seq == floorSeq);
			
			try {
				anEntity = enttityList.FirstOrDefault ();
			} catch(Exception) {
				instance.DropType<AutoCleanerEntity> ();
				anEntity = null;
			}

			return anEntity;
		}
		
		public static void SaveEntity(AutoCleanerEntity acEntity)
		{
			if(acEntity != null)
			{
				Siaqodb instance = DatabaseFactory.GetInstance();
				Transaction tran = instance.BeginTransaction();
				instance.StoreObject(acEntity, tran);
				tran.Commit();
			}
		}

	}
}
