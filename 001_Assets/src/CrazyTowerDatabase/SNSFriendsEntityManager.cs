/*
 * Reads and stores friend records in the Siaqodb database from DatabaseFactory. The three public
 * getters each return the stored SNSFriendsEntity objects of one sns_type, and SaveEntity writes
 * one object in its own committed transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sqo;
using Sqo.Transactions;
using GameTables;

namespace CrazyTowerDatabase
{
	public class SNSFriendsEntityManager
	{
		public const int TypeFacebook = 0;
		public const int TypeTwitter = 1;
		public const int TypeTower = 2;

		public static List<SNSFriendsEntity> GetFacebookFriendCount()
		{
			return GetEntities(TypeFacebook);
		}

		public static List<SNSFriendsEntity> GetTwitterFriendCount()
		{
			return GetEntities(TypeTwitter);
		}

		public static List<SNSFriendsEntity> GetTowerFriendCount()
		{
			return GetEntities(TypeTower);
		}

		/// <summary>
		/// Filters every stored SNSFriendsEntity by sns_type and copies the matches into a new
		/// list; a type with no rows gives an empty list.
		/// </summary>
		private static List<SNSFriendsEntity> GetEntities(int snsType)
		{
			Siaqodb instance = DatabaseFactory.GetInstance();
			var entityList = instance.Cast<SNSFriendsEntity>().Where(friend => friend.sns_type == snsType);
			return entityList.ToList();
		}

		public static void SaveEntity(SNSFriendsEntity friendEntity)
		{
			Siaqodb instance = DatabaseFactory.GetInstance();
			Transaction tran = instance.BeginTransaction();
			instance.StoreObject(friendEntity, tran);
			tran.Commit();
		}
	}
}
