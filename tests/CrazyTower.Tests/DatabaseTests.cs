using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using CrazyTowerDatabase;
using EncryptControl;
using GameTables;
using UnityEngine;
using Xunit;

namespace CrazyTower.Tests
{
	public class DatabaseTests
	{
		// A run of the game as far as its data goes: the title scene's ApplicationDataManager root, whose Awake adds the
		// database helper and reads the application data. The database of the run before is closed first.
		static CrazyTowerDatabaseHelper Run()
		{
			EngineHost.Reset();
			// Closed, so the new run reads the stored files rather than an open database.
			DatabaseFactory.CloseDatabase();
			new GameObject(Constants.PrefabName.PrefabNameForApplicationData).AddComponent<ApplicationDataManager>();
			return CrazyTowerDatabaseHelper.Instance;
		}

		static string TableFile<T>()
		{
			return Path.Combine(Application.persistentDataPath, "Database", typeof(T).FullName + ".GameTables.esqo");
		}

		// The store keeps a table as JSON rows: the last row stored gets a value of the wrong kind and cannot be read.
		static void SpoilLastRow<T>(string field)
		{
			JsonObject table = JsonNode.Parse(File.ReadAllText(TableFile<T>())).AsObject();
			JsonArray rows = table["rows"].AsArray();
			// A string where a number is stored, so the row cannot be read.
			rows[rows.Count - 1][field] = "?";
			File.WriteAllText(TableFile<T>(), table.ToJsonString());
		}

		static void StoreCoins(CrazyTowerDatabaseHelper helper, double coin, int jewel)
		{
			ApplicationDataManager.AppData.CurrentCoin = coin;
			ApplicationDataManager.AppData.CurrentJewel = jewel;
			// Adds nothing, so the values set just above are the ones stored.
			helper.UpdateCoinJewel(0, 0);
		}

		static void StoreMonster(CrazyTowerDatabaseHelper helper, int id, int level, string name, int floorId)
		{
			MonsterStatus monster = new MonsterStatus(id);
			monster.level = level;
			monster.name = name;
			helper.UpdateMonsterStatus(monster, floorId);
		}

		// J3: coins and jewels, a shop floor, its clerk and a monster stored in one run are what the next run reads.
		[Fact]
		public void WhatOneRunStoresTheNextRunReads()
		{
			GameData.NewFolder();
			CrazyTowerDatabaseHelper helper = Run();
			int exceptions = EngineHost.ExceptionCount;
			StoreCoins(helper, 12345, 67);
			CommercialFloorData shop = new CommercialFloorData();
			shop.Setup(1, "S001", 2, 1, "Shop");
			shop.ItemStatus[0] = FloorData.FLOORITEM_ONSALE;
			shop.Sales[0] = 5;
			helper.InsertFloorInfo("S001", shop, shop.Floor, 0);
			AvatarData clerk = new AvatarData();
			clerk.DataKey = "A1";
			clerk.WorkFloor = shop.Floor;
			helper.InsertAvatarInfo(clerk, clerk.DressColor);
			StoreMonster(helper, 3, 4, "Pochi", 9);

			Assert.Equal(exceptions, EngineHost.ExceptionCount);
			// Zeroed, so the asserts below prove the values come from the store.
			ApplicationDataManager.AppData.CurrentCoin = 0;
			ApplicationDataManager.AppData.CurrentJewel = 0;
			helper = Run();

			Assert.Equal((12345d, 67), (ApplicationDataManager.AppData.CurrentCoin, ApplicationDataManager.AppData.CurrentJewel));
			Assert.Equal(1, helper.FloorEntiryListCount);
			CommercialFloorData floor = Assert.IsType<CommercialFloorData>(helper.SelectFloorData(0));
			Assert.Equal(("S001", 11, FloorData.FLOORITEM_ONSALE, 5), (floor.FloorId, floor.Floor, floor.ItemStatus[0], floor.Sales[0]));
			Assert.Equal(11, helper.SelectAvatarList(0)["A1"].WorkFloor);
			List<int> rooms = new List<int>();
			MonsterStatus read = Assert.Single(helper.SelectMonsterStatusDataList(ref rooms, false));
			// rooms[0] is the room given to StoreMonster, 9.
			Assert.Equal((3, 4, "Pochi", 9), (read.id, read.level, read.name, rooms[0]));
			Assert.Equal(0, EngineHost.ExceptionCount);
		}

		// J4: the tables that cannot be read come back from the PlayerPrefs backups, read in the boot's order (application
		// data, picture book, monster rooms, a monster's name whole even with a comma); they are written anew, so that later
		// saves and the run after read them without the backups. When the backups are refused (the tutorial table cannot be
		// read either), the application data starts anew in a table that takes saves again.
		[Fact]
		public void UnreadableTablesAreRebuiltFromThePlayerPrefsBackups()
		{
			GameData.NewFolder();
			CrazyTowerDatabaseHelper helper = Run();
			StoreCoins(helper, 12345, 67);
			// The comma checks that the backup keeps the name whole.
			StoreMonster(helper, 3, 4, "Po,chi", 9);
			helper.UnlockNewMonster(3, false);
			helper.UnlockMonsterInfo(5);
			DatabaseFactory.CloseDatabase();
			// Three NUL characters leave these tables unreadable.
			File.WriteAllText(TableFile<MiscellEntity>(), "\0\0\0");
			File.WriteAllText(TableFile<MonsterEntity>(), "\0\0\0");
			File.WriteAllText(TableFile<OpenMonsterEntity>(), "\0\0\0");

			helper = Run();
			int exceptions = EngineHost.ExceptionCount;
			// The monster rooms come back from their backup only through this call.
			helper.InitMonsterTable();
			List<int> rooms = new List<int>();
			MonsterStatus monster = Assert.Single(helper.SelectMonsterStatusDataList(ref rooms, false));

			Assert.Equal((12345d, 67), (ApplicationDataManager.AppData.CurrentCoin, ApplicationDataManager.AppData.CurrentJewel));
			Assert.Equal((3, 4, "Po,chi", 9), (monster.id, monster.level, monster.name, rooms[0]));
			Assert.False(monster.isEgg);
			Assert.Equal(new[] { 3 }, helper.SelectOpenMonsters().Keys);
			// A save after recovery must go into the rewritten table; the run below reads its
			// level 5.
			StoreMonster(helper, 3, 5, "Pochi", 9);
			Assert.Equal(exceptions, EngineHost.ExceptionCount);

			// With the backups gone, the next run can read only the rewritten tables.
			PlayerPrefs.DeleteAll();
			helper = Run();
			helper.InitMonsterTable();
			Assert.Equal(12345d, ApplicationDataManager.AppData.CurrentCoin);
			Assert.Equal(5, Assert.Single(helper.SelectMonsterStatusDataList(ref rooms, false)).level);
			Assert.Equal(new[] { 3 }, helper.SelectOpenMonsters().Keys);
			// Monster 3 (unlocked) and 5 (info only); sorted, since the key order is not fixed.
			Assert.Equal(new[] { 3, 5 }, helper.SelectInfoOpenMonsters().Keys.OrderBy(id => id));

			DatabaseFactory.CloseDatabase();
			File.WriteAllText(TableFile<MiscellEntity>(), "\0\0\0");
			// The tutorial table is unreadable too, so the backups are refused and the application
			// data starts anew.
			File.WriteAllText(TableFile<TutorialEntity>(), "\0\0\0");
			helper = Run();
			StoreCoins(helper, 7, 1);
			Assert.Equal(0, EngineHost.ExceptionCount);
			helper = Run();
			Assert.Equal((7d, 1), (ApplicationDataManager.AppData.CurrentCoin, ApplicationDataManager.AppData.CurrentJewel));
		}

		// J4: a backup that the device wrote (DES with the first 8 bytes of the 16-byte IV, as Mono used them) is read,
		// and a backup written here is read there.
		[Fact]
		public void BackupsAreEncryptedAsOnTheDevice()
		{
			DES des = DES.Create();
			des.Key = Encoding.ASCII.GetBytes("zL4mqI4M");
			des.IV = Encoding.ASCII.GetBytes("mL4mqI4M");
			// DES takes an 8-byte key and IV; the 9 bytes of text pad to 16 under EncryptCbc's
			// default PKCS7.
			string device = System.Convert.ToBase64String(des.EncryptCbc(Encoding.UTF8.GetBytes("110111000"), des.IV));
			EncryptController controller = new EncryptController();

			Assert.Equal("110111000", controller.Decrypt(device));
			// The other way: what the controller writes, plain DES reads back.
			Assert.Equal("peer", Encoding.UTF8.GetString(des.DecryptCbc(System.Convert.FromBase64String(controller.Encrypt("peer")), des.IV)));
		}

		// Read-error path: a row of the floor and avatar tables cannot be read. The managers scan the OIDs, drop the type and
		// write back what they could read; the boot (SelectAvatarList, then the floors) gets this dimension's rows only, in
		// floor order, a tenant of the other dimension keeps its job, and the run after reads the tables without recovery.
		[Fact]
		public void AnUnreadableRowIsDroppedAndTheRestOfTheDimensionKept()
		{
			GameData.NewFolder();
			Run();
			// S04 and C are the last rows stored, so they are the ones spoilt below, both of
			// dimension 0.
			FloorEntityManager.SaveEntities(new List<FloorEntity>
			{
				new FloorEntity { floor_id = "S01", floor_seq = 12, dimension = 0, floor_type = 2 },
				new FloorEntity { floor_id = "R01", floor_seq = 11, dimension = 0, floor_type = 1 },
				new FloorEntity { floor_id = "R02", floor_seq = 11, dimension = 1, floor_type = 1 },
				new FloorEntity { floor_id = "S03", floor_seq = 13, dimension = 1, floor_type = 2 },
				new FloorEntity { floor_id = "S04", floor_seq = 13, dimension = 0, floor_type = 2 },
			});
			AvatarEntityManager.SaveEntities(new List<AvatarEntity>
			{
				new AvatarEntity { avatar_name_id = "A", dimension = 0, residential_floor = 11, work_floor = 12 },
				new AvatarEntity { avatar_name_id = "B", dimension = 1, residential_floor = 11, work_floor = 13 },
				new AvatarEntity { avatar_name_id = "C", dimension = 0, residential_floor = 11, work_floor = 13 },
			});
			DatabaseFactory.CloseDatabase();
			SpoilLastRow<FloorEntity>("floor_seq");
			SpoilLastRow<AvatarEntity>("work_floor");

			CrazyTowerDatabaseHelper helper = Run();
			Dictionary<string, AvatarData> avatars = helper.SelectAvatarList(0);

			Assert.True(helper.didAvatarRecovery);
			// C is dropped with its spoilt row; B belongs to dimension 1 and is not returned.
			Assert.Equal(new[] { "A" }, avatars.Keys);
			Assert.Equal(12, avatars["A"].WorkFloor);
			// B keeps floor 13, which is S03 of its own dimension, though S04 of dimension 0 was
			// dropped.
			Assert.Equal(13, AvatarEntityManager.GetEntity("B", 1).work_floor);
			// R01 comes first for its floor 11, though S01 was stored first.
			Assert.Equal(new[] { "R01", "S01" }, new[] { helper.SelectFloorData(0).FloorId, helper.SelectFloorData(1).FloorId });
			Assert.Equal(2, helper.FloorEntiryListCount);

			helper = Run();
			Assert.Equal(new[] { "A" }, helper.SelectAvatarList(0).Keys);
			// The tables written back read without recovery.
			Assert.False(helper.didAvatarRecovery);
		}
	}
}
