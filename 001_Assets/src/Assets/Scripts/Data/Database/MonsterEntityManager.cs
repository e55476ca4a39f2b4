/*
 * Reads and writes monster entities in a Siaqodb object database, with MonsterBackupController as
 * a fallback store. The floor lookup and the full-list read catch any exception and return the
 * backup copy instead, while the empty-entity lookup ignores the exception and returns null.
 * Saving one entity commits it in a transaction and then writes a backup. Saving a list commits to
 * the database without touching the backup. Friend entities come from a separate database instance
 * and have no fallback.
 */
using UnityEngine;
using Sqo;
using Sqo.Transactions;
using System;
using System.Collections.Generic;
using System.Linq;
using MonsterBackup;

namespace CrazyTowerDatabase
{
    public class MonsterEntityManager
    {
        /*
         *get monster entity.
         */
        public static GameTables.MonsterEntity GetEntity(int floorId)
        {
            Siaqodb siaqodb = DatabaseFactory.GetInstance();
            // FirstOrDefault returns null when no entity has this floor_id, and that null is
            // returned as is. The backup is consulted only when the query throws.
            ISqoQuery<GameTables.MonsterEntity> query = siaqodb.Cast<GameTables.MonsterEntity>().Where(monEntity => monEntity.floor_id == floorId);
            GameTables.MonsterEntity monster = null;
            try
            {
                monster = query.FirstOrDefault();
            }
            catch (Exception e)
            {
              
                //load backup.
                MonsterBackupController monBack = new MonsterBackupController();
                monster = monBack.LoadMonsterBackup(floorId);
                
            }

            return monster;
        }

        /*
         *get monster entities.
         */
        public static List<GameTables.MonsterEntity> GetEntities()
        {
            Siaqodb siaqodb = DatabaseFactory.GetInstance();
            var query = from monEntity in siaqodb.Cast<GameTables.MonsterEntity>()
                        select monEntity;
            List<GameTables.MonsterEntity> entities = null;
            try
            {
                entities = query.ToList();
            }
            catch (Exception e)
            {
                MonsterBackupController monBack = new MonsterBackupController();
                entities = monBack.LoadMonsterBackupList();
            }
            return entities;
        }

        /*
      *get empty monster entity.
      */
        public static GameTables.MonsterEntity GetEmptyEntity()
        {
            Siaqodb siaqodb = DatabaseFactory.GetInstance();
            // A monster_id of -1 is what this lookup treats as the empty entity. A failed query
            // leaves the result null, because the catch block does nothing.
            ISqoQuery<GameTables.MonsterEntity> query = siaqodb.Cast<GameTables.MonsterEntity>().Where(monEntity => monEntity.monster_id == -1);
            GameTables.MonsterEntity monster = null;
            try
            {
                monster = query.FirstOrDefault();
            }
            catch (Exception e)
            {
            }

            return monster;
        }

        /*
         *get monster entities for friend.
         */
        public static List<GameTables.MonsterEntity> GetFriendEntities()
        {
            Siaqodb siaqodb = DatabaseFactory.GetFriendInstance();
            var query = from monEntity in siaqodb.Cast<GameTables.MonsterEntity>()
                        orderby monEntity.OID
                        select monEntity;
            // With no try block here, a read failure reaches the caller.
            return query.ToList();
        }

        /*
         *save data.
         */
        public static void SaveEntity(GameTables.MonsterEntity monEntity)
        {
            Siaqodb siaqodb = DatabaseFactory.GetInstance();
            Transaction transaction = siaqodb.BeginTransaction();
            siaqodb.StoreObject(monEntity, transaction);
            transaction.Commit();

            //save backup.
            MonsterBackupController backCont = new MonsterBackupController();
            // The backup is written only after a successful commit, so if Commit throws, no backup
            // is saved.
            backCont.SaveMonsterBackup(monEntity);

        }

        /*
         *save datas.
         */
        public static void SaveEntities(List<GameTables.MonsterEntity> monList)
        {
            Siaqodb siaqodb = DatabaseFactory.GetInstance();
            Transaction transaction = siaqodb.BeginTransaction();
            // All stores share one transaction that is committed once after the loop. An empty
            // list commits an empty transaction.
            for (int i = 0; i < monList.Count; i++)
            {
                siaqodb.StoreObject(monList[i], transaction);
            }
            transaction.Commit();

        }

    }
}
