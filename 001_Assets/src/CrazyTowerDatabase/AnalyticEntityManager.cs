/*
 * Reads and writes the stored AnalyticEntity through the shared Siaqodb instance from
 * DatabaseFactory. Reading returns the first stored record or null. Saving ignores null and
 * commits the entity in its own transaction.
 */
using System;
using System.Linq;
using Sqo;
using Sqo.Transactions;
using GameTables;

namespace CrazyTowerDatabase
{
	public class AnalyticEntityManager
	{
		public AnalyticEntityManager()
		{
		}

		public static AnalyticEntity GetEntity()
		{
			Siaqodb instance = DatabaseFactory.GetInstance();
			AnalyticEntity anEntity = null;
			var enttityList = instance.Cast<AnalyticEntity>().Select(miscellEntity => miscellEntity);

			try {
				anEntity = enttityList.FirstOrDefault ();
			} catch(Exception) {
				// If reading throws, every stored AnalyticEntity is discarded, not just the
				// unreadable one, and callers get null.
				instance.DropType<AnalyticEntity> ();
				anEntity = null;
			}

			return anEntity;
		}

		public static void SaveEntity(AnalyticEntity anEntity)
		{
			if(anEntity != null)
			{
				Siaqodb instance = DatabaseFactory.GetInstance();
				Transaction tran = instance.BeginTransaction();
				instance.StoreObject(anEntity, tran);
				tran.Commit();
			}
		}
	}
}
