/*
 * Reads and writes FloorEntity objects in the Siaqodb store returned by DatabaseFactory, filtering
 * by dimension, floor_seq, floor_id or floor_type. GetEntities and GetAllEntities run their query
 * inside a try. If reading throws, they fall back to GetRecoveredFloor, which reads objects one
 * OID at a time, drops the FloorEntity type and stores the readable ones again through
 * SaveEntities. GetFriendEntities reads the separate friend instance and has no fallback. Every
 * method is static and fetches the database instance on each call, so the class holds no state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sqo;
using Sqo.Transactions;
using UnityEngine;
using GameTables;

namespace CrazyTowerDatabase
{
    public class FloorEntityManager
    {
		public FloorEntityManager ()
		{
		}

		/// <summary>
		/// Gets the entities.
		/// </summary>
		/// <returns>The entities.</returns>
		/// <param name="dim">0 = normal dim, 1 = dream dim</param>
		public static List<FloorEntity> GetEntities(int dim)
		{
			List<FloorEntity> returnList = null;
			Siaqodb siaqodb = DatabaseFactory.GetInstance();
			// The query is deferred and nothing is read until ToList below, which is why only that
			// call sits inside the try.
			var query = from FloorEntity floorEntities in siaqodb.Cast<FloorEntity>() 
				where floorEntities.dimension == dim
					orderby floorEntities.floor_seq
						select floorEntities;
            try
            {
                returnList = query.ToList<FloorEntity>();
            }
            catch (Exception)
            {
                // Any failure while building the list, such as one unreadable stored object,
                // replaces the whole result with the recovered set instead of propagating.
                returnList = GetRecoveredFloor();
            }
			
			return returnList;
		}
		/// <summary>
		/// Gets all entities.
		/// </summary>
		/// <returns>The all entities.</returns>
		public static List<FloorEntity> GetAllEntities()
		{
			List<FloorEntity> returnList = null;
			Siaqodb siaqodb = DatabaseFactory.GetInstance();
			var query = from FloorEntity floorEntities in siaqodb.Cast<FloorEntity>()
								select floorEntities;
            try
            {
                returnList = query.ToList<FloorEntity>();    
            }
            catch (Exception)
            {
                // Same fallback as GetEntities, so a failed read here also rebuilds the stored
                // table as a side effect.
                returnList = GetRecoveredFloor();
            }

            
            return returnList;
		}

        /// <summary>
        /// Reads floors one by one by OID, so an object that fails to read does not stop the others
        /// from loading.
        /// </summary>
        private static List<FloorEntity> GetRecoveredFloor()
        {
            List<FloorEntity> recoveredFloorList = new List<FloorEntity>();
            // Probes OIDs 1 through 699 only, one query each, so objects outside that range are
            // not read back.
            for (int i = 1; i < 700; i++)
            {
                try
                {
                    // A missing OID gives null and is skipped, and a read that throws is swallowed
                    // by the empty catch so the loop moves on to the next OID.
                    FloorEntity floorEntity = GetFloorWithOID(i);
                    if (floorEntity != null)
                    {
                        recoveredFloorList.Add(floorEntity);
                       
                    }
                }
                catch (Exception)
                {
                    
                }
                
            }
            // Rewrites the table from the objects that were read, so later queries no longer reach
            // the failing data. This also runs when the list is empty, which leaves no FloorEntity
            // stored.
            RebuildFloorTable(recoveredFloorList);
            
            
            
            return recoveredFloorList;
        }

        private static FloorEntity GetFloorWithOID(int oid)
        {
            Siaqodb siaqodb = DatabaseFactory.GetInstance();
            ISqoQuery<FloorEntity> query = from FloorEntity floorEn in siaqodb.Cast<FloorEntity>()
                where floorEn.OID == oid
                               select floorEn;
             // FirstOrDefault yields null when no object has this OID, and GetRecoveredFloor
             // treats that as a gap.
             FloorEntity floorEntity = query.FirstOrDefault();
            return floorEntity;
        }

        private static void RebuildFloorTable(List<FloorEntity> list)
        {
            Siaqodb db = DatabaseFactory.GetInstance();
            // Dropping the type first removes every stored FloorEntity, so after SaveEntities the
            // table holds only the objects in the list.
            db.DropType<FloorEntity>();
            SaveEntities(list);
        }
        

        /// <summary>
        /// Gets the entities.
        /// </summary>
        /// <returns>The entities.</returns>
        /// <param name="dim">0 = normal dim, 1 = dream dim</param>
        public static List<FloorEntity> GetFriendEntities(int dim)
        {
            // Uses the friend database instance and has no recovery path, so a read failure
            // reaches the caller.
            Siaqodb siaqodb = DatabaseFactory.GetFriendInstance();
            var query = from FloorEntity floorEntities in siaqodb.Cast<FloorEntity>()
                where floorEntities.dimension == dim
                    orderby floorEntities.floor_seq
                        select floorEntities;
            return query.ToList<FloorEntity>();
        }

		/// <summary>
		/// Gets the floor entity.
		/// </summary>
		/// <returns>The floor entity.</returns>
		/// <param name="floor_id">Floor identifier.</param>
		/// <param name="dim">0 = normal dim, 1 = dream dim</param>
		public static FloorEntity GetEntity(string floor_id, int dim)
		{
			Siaqodb siaqodb = DatabaseFactory.GetInstance();
			ISqoQuery<FloorEntity> query = from FloorEntity floorEntity in siaqodb.Cast<FloorEntity>() 
								where floorEntity.floor_id == floor_id &&
									floorEntity.dimension == dim
									select floorEntity;
			// Returns null when no floor matches both floor_id and dim.
			return query.FirstOrDefault ();
		}

		/// <summary>
		/// Gets the floor entity by floor seq.
		/// </summary>
		/// <returns>The floor entity by floor seq.</returns>
		/// <param name="floorSeq">Floor seq.</param>
		/// <param name="dim">0 = normal dim, 1 = dream dim</param>
		public static FloorEntity GetEntityByFloorSeq(int floorSeq, int dim)
		{
			Siaqodb siaqodb = DatabaseFactory.GetInstance();
			ISqoQuery<FloorEntity> query = from FloorEntity floorEntity in siaqodb.Cast<FloorEntity>() 
				where floorEntity.floor_seq == floorSeq &&
					floorEntity.dimension == dim
					select floorEntity;
			return query.FirstOrDefault ();
		}

		/// <summary>
		/// Gets the lover floor.
		/// </summary>
		/// <returns>The lover floor.</returns>
		public static List<FloorEntity> GetLoverFloor()
		{
			Siaqodb siaqodb = DatabaseFactory.GetInstance();
			var query = from FloorEntity floorEntities in siaqodb.Cast<FloorEntity>() 
				where floorEntities.floor_type == 6
					select floorEntities;
			return query.ToList<FloorEntity>();
		}

		/// <summary>
		/// Gets the entities count.
		/// </summary>
		/// <returns>The entities count.</returns>
		public static List<string> GetEntitiesCount()
		{
			Siaqodb siaqodb = DatabaseFactory.GetInstance();
			// Returns the floor_id of every stored floor in both dimensions rather than a number,
			// and the list's Count is the total.
			var query = from FloorEntity floorEntities in siaqodb.Cast<FloorEntity>()
							select floorEntities.floor_id;
			return query.ToList<string>();
		}

		public static List<string> GetEntitiesResidentialCount()
		{
			Siaqodb siaqodb = DatabaseFactory.GetInstance();
			var query = from FloorEntity floorEntities in siaqodb.Cast<FloorEntity>()
				where floorEntities.floor_type == 1
					select floorEntities.floor_id;
			return query.ToList<string>();
		}

		/// <summary>
		/// Gets the residence floor seq.
		/// </summary>
		/// <returns>The residence floor seq.</returns>
		public static List<string> GetResidentialFloorSeq()
		{
			Siaqodb siaqodb = DatabaseFactory.GetInstance();
			var query = from FloorEntity floorEntities in siaqodb.Cast<FloorEntity>()
				where floorEntities.floor_type == 1
					select floorEntities.floor_seq.ToString();
			return query.ToList<string>();
		}

		/// <summary>
		/// Saves the entity.
		/// </summary>
		/// <param name="floorEntity">Floor entity.</param>
		public static void SaveEntity(FloorEntity floorEntity)
		{
			Siaqodb siaqodb = DatabaseFactory.GetInstance();
			// Each call opens and commits its own transaction for a single object.
			Transaction transaction = siaqodb.BeginTransaction();
			siaqodb.StoreObject (floorEntity, transaction);
			transaction.Commit ();
		}

		/// <summary>
		/// Saves the entities.
		/// </summary>
		/// <param name="floorEntities">Floor entities.</param>
		public static void SaveEntities(List<FloorEntity> floorEntities)
		{
			Siaqodb siaqodb = DatabaseFactory.GetInstance();
			Transaction transaction = siaqodb.BeginTransaction();
			// All objects are stored in one transaction that is committed once after the loop, and
			// an empty list commits a transaction with nothing in it.
			for(int index =0; index < floorEntities.Count; index ++)
			{
				siaqodb.StoreObject(floorEntities[index], transaction);
			}
			transaction.Commit ();
		}
	}
}
