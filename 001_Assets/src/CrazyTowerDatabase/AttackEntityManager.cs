/*
 * Loads, finds and stores AttackEntity records in the shared Siaqodb instance. GetEntities reads
 * every record. If that read throws, GetRecoveredAttack fetches records one OID at a time and
 * skips any lookup that fails. RebuildArrackTable then drops the type and stores the recovered
 * records again in one transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sqo;
using Sqo.Transactions;
using GameTables;

namespace CrazyTowerDatabase
{
	public class AttackEntityManager
	{
		public AttackEntityManager()
		{
		}

		public static List<AttackEntity> GetEntities()
		{
			List<AttackEntity> attackList = null;

			Siaqodb instance = DatabaseFactory.GetInstance();

			var attackEntityList = instance.Cast<AttackEntity>().Select(attackEntity => attackEntity);
			try {
				attackList = attackEntityList.ToList();
			} catch (Exception) {
				attackList = GetRecoveredAttack ();
			}

			return attackList;
		}


		//데이터 파일에 심각한 문제가 발생할 것으로 예상되어 데이터 파일 복구할 것 (처음 데이터 파일 Flush 문제 제외)
		//오류가 발생한 부분을 건너 뛰고 정상적으로 처리된 것들만 모아 다시 데이터 파일을 구성하여 읽어 들이도록 처리함
		private static List<AttackEntity> GetRecoveredAttack()
		{
			List<AttackEntity> attackList = new List<AttackEntity>();

			// Probes OIDs 1 to 199 only. A lookup that throws or finds nothing is skipped, so the
			// list holds only records that could be read.
			for(int index = 1; index < 200; index++)
			{
				try {
					AttackEntity attTemp = GetAttackWithOID(index);
					if(attTemp != null)
						attackList.Add(attTemp);
					else
						continue;

				} catch(Exception) {
					continue;
				}
			}

			RebuildArrackTable (attackList);

			return attackList;
		}

		private static void RebuildArrackTable(List<AttackEntity> list)
		{
			Siaqodb instance = DatabaseFactory.GetInstance();
			// Dropping removes every stored AttackEntity, readable ones included, so the recovered
			// list becomes the whole table once SaveEntities runs.
			instance.DropType<AttackEntity> ();

			SaveEntities (list);
		}

		private static AttackEntity GetAttackWithOID(int oid)
		{
			Siaqodb instance = DatabaseFactory.GetInstance();

			var attackEntityList = instance.Cast<AttackEntity>().Where(attackEn => attackEn.OID == oid);

			AttackEntity entity = attackEntityList.FirstOrDefault();

			return entity;
		}

		public static AttackEntity GetEntity(int rival_id)
		{
			Siaqodb instance = DatabaseFactory.GetInstance();
			
			// Returns the first record with this rival_id, or null when none matches.
			var enttityList = instance.Cast<AttackEntity>().Where(attackEntity => attackEntity.rival_id == rival_id);
			
			AttackEntity attackEntity = enttityList.FirstOrDefault();
			
			return attackEntity;
		}
		
		public static void SaveEntity(AttackEntity attackEntity)
		{
			Siaqodb instance = DatabaseFactory.GetInstance();
			Transaction tran = instance.BeginTransaction();
			instance.StoreObject(attackEntity, tran);
			tran.Commit();

		}

		/// <summary>
		/// Every item is stored under one transaction, which is committed only after the loop
		/// finishes.
		/// </summary>
		private static void SaveEntities(List<AttackEntity> list)
		{
			Siaqodb instance = DatabaseFactory.GetInstance();
			Transaction tran = instance.BeginTransaction();

			for(int index = 0; index < list.Count; index++)
			{
				instance.StoreObject(list[index], tran);
			}

			tran.Commit();
			
		}
		
	}
}
