/*
 * Loads and saves the TutorialEntity record in the Siaqodb database: GetEntity returns the first
 * stored one or null, and SaveEntity stores one in a committed transaction.
 */
using System;
using System.Linq;
using Sqo;
using Sqo.Transactions;
using GameTables;

namespace CrazyTowerDatabase
{
	public class TutorialEntityManager
	{
		public TutorialEntityManager()
		{
		}

		public static TutorialEntity GetEntity()
		{
			Siaqodb instance = DatabaseFactory.GetInstance();
			TutorialEntity tutorialEntity = null;
			var entityList = instance.Cast<TutorialEntity>().Select(entity => entity);

			// If reading the first entity throws, the whole TutorialEntity type is dropped from
			// the database and null is returned, so the caller sees the same result as an empty
			// store.
			try {
				tutorialEntity = entityList.FirstOrDefault();
			} catch(Exception) {
				instance.DropType<TutorialEntity>();
				tutorialEntity = null;
			}

			return tutorialEntity;
		}

		public static void SaveEntity(TutorialEntity tutorialEntity)
		{
			// A null entity is ignored and no transaction is opened.
			if(tutorialEntity != null)
			{
				Siaqodb instance = DatabaseFactory.GetInstance();
				Transaction tran = instance.BeginTransaction();
				instance.StoreObject(tutorialEntity, tran);
				tran.Commit();
			}
		}
	}
}
