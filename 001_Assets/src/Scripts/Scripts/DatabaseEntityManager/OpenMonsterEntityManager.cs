/*
 * Reads and writes monster unlock records in the Siaqodb store, and mirrors every save into the
 * backup kept by MonsterBackupController. Each reader runs a LINQ query over the stored type. If
 * running the query throws, most readers drop the stored type, load the list from the backup and
 * store it again through SaveEntities, which also rewrites the backup. GetInfoOpenEntities only
 * reads the backup and leaves the store as it is. Saves store objects inside one transaction,
 * commit, and only then write the backup.
 */
using UnityEngine;
using System.Collections.Generic;
using Sqo;
using Sqo.Transactions;
using GameTables;
using System;
using MonsterBackup;
using System.Linq;

namespace CrazyTowerDatabase
{
    /// <summary>
    /// 데이타베이스 몬스터개방 클래스 관리자
    /// </summary>
    public class OpenMonsterEntityManager
    {

        /// <summary>
        /// 몬스터 Id로 몬스터 개방 엔티티를 얻는다.
        /// </summary>
        public static GameTables.OpenMonsterEntity GetEntity(int monsterId)
        {
            Siaqodb siaqodb = DatabaseFactory.GetInstance();
            var ret
                = from openMonEntity in siaqodb.Cast<GameTables.OpenMonsterEntity>()
                  where openMonEntity.monster_id == monsterId
                  select openMonEntity;

            GameTables.OpenMonsterEntity monsterOpenEntity = null;
            try
            {
                // The query is deferred, so a read failure surfaces here. FirstOrDefault gives
                // null when no record has this id.
                monsterOpenEntity = ret.FirstOrDefault();
            }
            catch (System.Exception e)
            {
                // Removes every stored record of this type, so the backup list below is stored
                // into an empty type.
                siaqodb.DropType<GameTables.OpenMonsterEntity>();
                MonsterBackupController backupController = new MonsterBackupController();
                List<GameTables.OpenMonsterEntity> openMonBackupList = backupController.LoadOpenMonsterBackup();
                // With no backup, the type stays empty and the method returns null.
                if(openMonBackupList != null) 
                    OpenMonsterEntityManager.SaveEntities(openMonBackupList);
                // Searches the backup list for the id. Setting n to Count at the match ends the
                // loop, so the first match wins: with backup ids [3, 5, 5] and monsterId 5, index
                // 1 is returned.
                for (int n = 0; openMonBackupList != null && n < openMonBackupList.Count; n++)
                {
                    if (openMonBackupList[n].monster_id == monsterId)
                    {
                        monsterOpenEntity = openMonBackupList[n];
                        n = openMonBackupList.Count;
                    }
                }
            }
            return monsterOpenEntity;
        }

        public static List<GameTables.OpenMonsterEntity> GetEntities()
        {
            Siaqodb siaqodb = DatabaseFactory.GetInstance();
            var ret
                = from openMonEntity in siaqodb.Cast<GameTables.OpenMonsterEntity>()
                  orderby openMonEntity.monster_id
                  select openMonEntity;

            List<GameTables.OpenMonsterEntity> monsterOpenEntityList = null;
            try
            {
                // Results come out sorted by monster_id in ascending order.
                monsterOpenEntityList = ret.ToList();
            }
            catch (System.Exception e)
            {
                siaqodb.DropType<GameTables.OpenMonsterEntity>();
                MonsterBackupController backupController = new MonsterBackupController();
                // The fallback list keeps whatever order the backup gives, because the orderby
                // applies only to the query.
                monsterOpenEntityList = backupController.LoadOpenMonsterBackup();
                if(monsterOpenEntityList != null) 
                    OpenMonsterEntityManager.SaveEntities(monsterOpenEntityList);
            }
            return monsterOpenEntityList;
        }

        /// <summary>
        /// 획득 중인 몬스터 리스트 얻기
        /// </summary>
        public static List<GameTables.OpenMonsterEntity> GetOpenEntities()
        {
            Siaqodb siaqodb = DatabaseFactory.GetInstance();
            var ret =
                from openMonEntity in siaqodb.Cast<GameTables.OpenMonsterEntity>()
                where openMonEntity.is_open == true
                orderby openMonEntity.monster_id
                select openMonEntity;

            List<GameTables.OpenMonsterEntity> monsterOpenEntityList = null;
            try
            {
                // Only entries with is_open true are returned, sorted by monster_id.
                monsterOpenEntityList = ret.ToList();
            }
            catch (System.Exception e)
            {
                siaqodb.DropType<GameTables.OpenMonsterEntity>();
                MonsterBackupController backupController = new MonsterBackupController();
                // The whole backup list is returned on this path, without the is_open filter.
                monsterOpenEntityList = backupController.LoadOpenMonsterBackup();
                if(monsterOpenEntityList != null) 
                    OpenMonsterEntityManager.SaveEntities(monsterOpenEntityList);
            }
            return monsterOpenEntityList;
        }

        /// <summary>
        /// 발견된 몬스터 리스트 얻기
        /// </summary>
        public static List<GameTables.OpenMonsterEntity> GetInfoOpenEntities()
        {
            Siaqodb siaqodb = DatabaseFactory.GetInstance();
            var ret =
                from openMonEntity in siaqodb.Cast<GameTables.OpenMonsterEntity>()
                where (openMonEntity.is_open == true || openMonEntity.is_info_open == true )
                orderby openMonEntity.monster_id
                select openMonEntity;

            List<GameTables.OpenMonsterEntity> monsterOpenEntityList = null;
            try
            {
                monsterOpenEntityList = ret.ToList();
            }
            catch (System.Exception e)
            {
                // Unlike the other readers, this one neither drops the type nor stores again. It
                // returns the backup list unfiltered and unsorted, or null.
                MonsterBackupController backupController = new MonsterBackupController();
                monsterOpenEntityList = backupController.LoadOpenMonsterBackup();
            }
            return monsterOpenEntityList;
        }

        /// <summary>
        /// 몬스터 개방 엔티티를 저장한다.
        /// </summary>
        public static void SaveEntity(GameTables.OpenMonsterEntity entity)
        {
            // A null entity is ignored, so nothing is stored or backed up.
            if (entity == null)
                return;

            Siaqodb siaqodb = DatabaseFactory.GetInstance();
            Transaction tr = siaqodb.BeginTransaction();
            // 저장
            siaqodb.StoreObject(entity, tr);
            // The backup below is written only after the commit returns, so a commit that throws
            // leaves the backup unchanged.
            tr.Commit();

            MonsterBackupController backupController = new MonsterBackupController();
            backupController.SaveOpenMonsterBackup(entity);
        }
        /// <summary>
        /// 몬스터 개방 엔티티 목록을 저장한다.
        /// </summary>
        public static void SaveEntities(List<GameTables.OpenMonsterEntity> list)
        {
            // A null list is ignored. An empty list still commits an empty transaction and saves
            // an empty backup list.
            if (list == null)
                return;

            Siaqodb siaqodb = DatabaseFactory.GetInstance();
            Transaction tr = siaqodb.BeginTransaction();
            // 저장
            for (int n = 0; n < list.Count; n++)
            {
                // All items go into one transaction, so the commit stores them together.
                siaqodb.StoreObject(list[n], tr);
            }
            tr.Commit();

            MonsterBackupController backupController = new MonsterBackupController();
            backupController.SaveOpenMonsterBackupList(list);
        }
    }
}
