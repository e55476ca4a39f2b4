/*
 * Loads the single MiscellEntity kept in the main Siaqodb store, taking the first object found.
 * When the query throws or finds nothing, GetEntity rebuilds the entity from the PlayerPrefs
 * backup read by MiscellBackupController and stores it back. It returns null only when the backup
 * also yields nothing. GetFriendEntity reads the friend instance with no fallback.
 */
using System;
using System.Linq;
using Sqo;
using Sqo.Transactions;
using UnityEngine;
using GameTables;
using MiscellBackup;
using CrazyTowerDatabase;
namespace CrazyTowerDatabase
{
	public class MiscellEntityManager
	{
		public MiscellEntityManager ()
		{
		}

		public static MiscellEntity GetEntity()
		{
			Siaqodb siaqodb = DatabaseFactory.GetInstance();
			ISqoQuery<MiscellEntity> query = from MiscellEntity miscellEntity in siaqodb.Cast<MiscellEntity>()
								select miscellEntity;
			
			MiscellEntity miscellEntity2 = null;
			try
			{
				miscellEntity2 = query.FirstOrDefault ();
			}
			catch (Exception)
			{
				miscellEntity2 = RecoverMiscellEntity();
				
			}
			// Reached both when the store holds no MiscellEntity and when recovery inside the
			// catch returned null, so recovery can run twice in one call.
			if (miscellEntity2 == null)
			{
				miscellEntity2 = RecoverMiscellEntity();
			}
			return miscellEntity2;
		}

		public static MiscellEntity GetFriendEntity()
		{
			Siaqodb siaqodb = DatabaseFactory.GetFriendInstance();
			ISqoQuery<MiscellEntity> query = from MiscellEntity miscellEntity in siaqodb.Cast<MiscellEntity>()
				select miscellEntity;
			return query.FirstOrDefault ();
		}

        private static MiscellEntity RecoverMiscellEntity()
        {
            MiscellBackupController miscellBackupController = new MiscellBackupController();
            MiscellEntity miscellEntity = miscellBackupController.LoadMiscell();
            if(miscellEntity != null)
            {
                Siaqodb siaqodb = DatabaseFactory.GetInstance();
                Transaction transaction = siaqodb.BeginTransaction();
                siaqodb.StoreObject(miscellEntity);
                transaction.Commit();
            }
            

            return miscellEntity;
        }
	}
}
