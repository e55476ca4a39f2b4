/*
 * Reads and writes avatar residential floor records in the shared Siaqodb database from
 * DatabaseFactory. GetEntities loads every stored ResidentialFloorEntity, GetEntity returns the
 * one matching an avatar_name_id, and SaveEntity stores one in a transaction committed before
 * returning.
 */
using UnityEngine;
using GameTables;
using System.Collections.Generic;
using Sqo;
using Sqo.Transactions;
using System.Linq;

namespace CrazyTowerDatabase
{
    public class ResidentialFloorEntityManager
    {
        /// <summary>
        /// 아바타 거주층 설정들을 얻는다.
        /// </summary>
        public static List<GameTables.ResidentialFloorEntity> GetEntities()
        {
            Siaqodb siaqodb = DatabaseFactory.GetInstance();
            var ret = from residentialFloorEntity in siaqodb.Cast<GameTables.ResidentialFloorEntity>()
                                select residentialFloorEntity;

            // An empty database yields an empty list rather than null.
            return ret.ToList<GameTables.ResidentialFloorEntity>();
        }

        /// <summary>
        /// 아바타 이름 아이디에 대응하는 거주층 설정을 얻는다.
        /// </summary>
        public static GameTables.ResidentialFloorEntity GetEntity(string avatar_name_id)
        {
            Siaqodb siaqodb = DatabaseFactory.GetInstance();
            var ret = from residentialFloorEntity in siaqodb.Cast<GameTables.ResidentialFloorEntity>()
                            where residentialFloorEntity.avatar_name_id == avatar_name_id
                                select residentialFloorEntity;

            // Null comes back when nothing matches, so callers must check for it; if several
            // records share the id, only the first found is returned.
            return ret.FirstOrDefault();
        }


        public static void SaveEntity(GameTables.ResidentialFloorEntity residentialFloorEntity)
        {
            Siaqodb siaqodb = DatabaseFactory.GetInstance();
            Transaction tr = siaqodb.BeginTransaction();
            // 저장
            siaqodb.StoreObject(residentialFloorEntity, tr);
            tr.Commit();
        }
    }

}
