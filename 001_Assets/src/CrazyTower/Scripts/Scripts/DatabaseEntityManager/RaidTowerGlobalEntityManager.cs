/*
 * Reads and writes RaidTowerGlobalEntity records in the shared Siaqodb database from
 * DatabaseFactory: GetEntity returns the first record whose index matches, and SaveEntity stores
 * one inside a committed transaction.
 */
using UnityEngine;
using GameTables;
using System;
using Sqo;
using Sqo.Transactions;
using System.Linq;

namespace CrazyTowerDatabase
{
    public class RaidTowerGlobalEntityManager
    {
        public static GameTables.RaidTowerGlobalEntity GetEntity(int idx)
        {
            Siaqodb siaqodb = DatabaseFactory.GetInstance();
            GameTables.RaidTowerGlobalEntity raidTowerGlobalEntity = null ;
            var ret = from entity in siaqodb.Cast<GameTables.RaidTowerGlobalEntity>()
                      where entity.index == idx
                      select entity;

            try
            {
                raidTowerGlobalEntity = ret.FirstOrDefault<GameTables.RaidTowerGlobalEntity>();
            }
            catch (System.Exception e)
            {
                // If the query throws, the stored RaidTowerGlobalEntity type is dropped and null
                // is returned, which is the same result a caller gets when no index matches.
                siaqodb.DropType<GameTables.RaidTowerGlobalEntity>();
            }
            return raidTowerGlobalEntity;
        }

        public static void SaveEntity(GameTables.RaidTowerGlobalEntity entity)
        {
            // A null entity is ignored, so no transaction is opened.
            if (entity == null)
                return;

            Siaqodb siaqodb = DatabaseFactory.GetInstance();
            Transaction tr = siaqodb.BeginTransaction();
            // 저장
            siaqodb.StoreObject(entity, tr);
            tr.Commit();
        }
    }

}
