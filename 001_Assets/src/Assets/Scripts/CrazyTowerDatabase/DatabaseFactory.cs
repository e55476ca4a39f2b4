/*
 * Lazily opens and caches two Siaqodb databases under the app's persistent data folder: the user's
 * in "Database" and a friend's in "DatabaseTemp". The getters hand out the shared handle and open
 * it on first use. The Close methods close the handle and clear it, so the next getter call
 * reopens it. The Switch methods close both databases and then reopen only the one asked for.
 */
using System;
using System.IO;
using Sqo;
using UnityEngine;

namespace CrazyTowerDatabase
{
	public class DatabaseFactory
	{
		public static string siaoqodbPath = null;
		public static string siaoqodbPathFriend;
		/// <summary>
		/// Cached handles; null means not yet opened or closed since.
		/// </summary>
		private static Siaqodb instance;
		private static Siaqodb friendInstance;
		/// <summary>
		/// Counts reopen attempts after a failed user-database open; GetInstance retries only while
		/// this is below 2.
		/// </summary>
		private static int recursiveCalls;

		public static Siaqodb GetInstance()
		{
			if (instance == null)
			{
				SiaqodbConfigurator.SetLicense("YOUR_SIAQODB_LICENSE_KEY");
				siaoqodbPath = Application.persistentDataPath + "/Database/";

				if (!Directory.Exists(siaoqodbPath))
				{
					Directory.CreateDirectory(siaoqodbPath);
				}

				try
				{
					instance = new Siaqodb(siaoqodbPath);
				}
				catch (Exception)
				{
					// After an open failure, two table files are deleted and the open is retried.
					// If it keeps failing, the retries stop once the counter reaches 2 and
					// instance stays null, so null is returned.
					File.Delete(siaoqodbPath + "/GameTables.AnalyticEntity. GameTables.esqo");
					File.Delete(siaoqodbPath + "/GameTables.EventEntity. GameTables.esqo");

					if (recursiveCalls < 2)
					{
						recursiveCalls++;
						// The nested call assigns instance itself, so this assignment stores the
						// same value.
						instance = DatabaseFactory.GetInstance();
					}
				}
			}

			return instance;
		}

		public static Siaqodb GetFriendInstance()
		{
			if (friendInstance == null)
			{
				SiaqodbConfigurator.SetLicense("YOUR_SIAQODB_LICENSE_KEY");
				siaoqodbPathFriend = Application.persistentDataPath + "/DatabaseTemp/";

				if (!Directory.Exists(siaoqodbPathFriend))
				{
					Directory.CreateDirectory(siaoqodbPathFriend);
				}

				// There is no retry here, so a failed open throws to the caller.
				friendInstance = new Siaqodb(siaoqodbPathFriend);
			}

			return friendInstance;
		}

		public static void CloseDatabase()
		{
			if (instance != null)
			{
				instance.Close();
				instance = null;
			}
		}

		public static void CloseFriendDatabase()
		{
			if (friendInstance != null)
			{
				friendInstance.Close();
				friendInstance = null;
			}
		}

		public static void SwitchToFriendDatabase()
		{
			DatabaseFactory.CloseDatabase();
			DatabaseFactory.CloseFriendDatabase();
			// The return value is dropped; the call only opens and caches the friend database.
			GetFriendInstance();
		}

		public static void SwitchToUserDatabase()
		{
			DatabaseFactory.CloseDatabase();
			DatabaseFactory.CloseFriendDatabase();
			GetInstance();
		}
	}
}
