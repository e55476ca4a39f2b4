using System;
using System.Collections.Generic;
using CrazyTowerDatabase;
using GameTables;
using Sqo;
using Sqo.Transactions;
using UnityEngine;
using Xunit;

namespace CrazyTower.Tests
{
	public class FloorDataTests
	{
		// The tower's parameters as the game scene holds them (GameParameter's inspector fields).
		static GameParameter Parameters(params int[] upgradeJewel)
		{
			GameParameter parameter = new GameObject("GameParameter").AddComponent<GameParameter>();
			parameter.floorUpgradeJewel = upgradeJewel;
			return parameter;
		}

		// J8: a tower of n floors pays GenerateFloorTable row n to build the next one (FloorManager.BuildFloor), the new
		// floor builds for that row's minutes, and finishing it at once costs a jewel per 10 minutes left, rounded up.
		// The rank shown and the bonus for the next floor come from the same table (UIBuildMenuController).
		[Fact]
		public void BuildCostTimeAndQuickBuildJewelFollowTheFloorCount()
		{
			GameData.NewFolder();
			LibraryTests.LoadTables();

			// Each case is {floor count, coins, minutes, jewels}. The rows shown cost n × n × 100
			// coins; 11 minutes cost ceil(11 / 10) = 2 jewels and 25 minutes cost 3.
			int[][] cases = { new[] { 1, 100, 1, 1 }, new[] { 10, 10000, 10, 1 }, new[] { 11, 12100, 11, 2 }, new[] { 25, 62500, 25, 3 } };
			foreach (int[] c in cases)
			{
				Assert.Equal(c[1], GenerateFloorLibrary.GetData(c[0]).coin);
				CommercialFloorData floor = new CommercialFloorData();
				floor.Setup(c[0], "food01", 2, 1, "Restaurant 1");
				Assert.True(floor.IsBuilding());
				// One decimal of tolerance allows for the time since Setup.
				Assert.Equal(c[2], (floor.buildEndTime - DateTime.Now).TotalMinutes, 1);
				Assert.Equal(c[3], floor.CalcQuickBuildJewel());
			}
			FloorData built = new ResidentialFloorData();
			built.Setup(3, "residential001", 1, 0, "Apartment 1");
			// An end time already passed costs no jewel.
			built.buildEndTime = DateTime.Now.AddSeconds(-1);
			Assert.Equal(0, built.CalcQuickBuildJewel());

			Assert.Equal(1, GenerateFloorLibrary.GetTowerRank(5));
			Assert.Equal(6, GenerateFloorLibrary.GetNextTowerRankFloor(5));
			Assert.Equal(5, GenerateFloorLibrary.GetBonusJewel(5));
			// At 32 floors no rank follows, which gives 0.
			Assert.Equal(0, GenerateFloorLibrary.GetNextTowerRankFloor(32));
		}

		// J10: a shop's upgrade costs GameParameter.floorUpgradeJewel at its level, up to the shop level cap; an apartment's costs nothing.
		[Fact]
		public void UpgradeJewelFollowsTheShopLevelUpToTheCap()
		{
			GameData.NewFolder();
			GameParameter parameter = Parameters(3, 5, 8);
			parameter.commercialFloorMaxLevel = 3;

			CommercialFloorData shop = new CommercialFloorData();
			// A new shop is at level 1 and costs floorUpgradeJewel[level - 1]: 3, then 5 at level
			// 2, and 8 at the cap.
			Assert.Equal(3, shop.CalcNeedUpgradeJewel());
			Assert.Equal(2, shop.Upgrade());
			Assert.Equal(5, shop.CalcNeedUpgradeJewel());
			Assert.True(shop.IsUpgrade());
			Assert.Equal(3, shop.Upgrade());
			Assert.False(shop.IsUpgrade());
			// An upgrade at the cap leaves the level at 3.
			Assert.Equal(3, shop.Upgrade());
			Assert.Equal(8, shop.CalcNeedUpgradeJewel());
			Assert.Equal(0, new ResidentialFloorData().CalcNeedUpgradeJewel());
		}

		// J9: stocking takes the goods' cost (ShopTable stock + 15 a level) over GameParameter.StockMinute() minutes and
		// brings cost x stock rate goods (what FloorController.GetItemStock shows); selling starts now, and quick sale
		// costs a jewel per 10 goods left, only while on sale.
		[Fact]
		public void StockingAndSellingSetGoodsTimesAndQuickSaleJewel()
		{
			GameData.NewFolder();
			LibraryTests.LoadTables();
			// With no upgrade jewels, the parameters still give the stock minutes.
			Parameters();

			CommercialFloorData shop = new CommercialFloorData();
			shop.Setup(2, "food01", 2, 1, "Restaurant 1");
			shop.Normal();
			shop.Upgrade();
			Assert.True(shop.AddWorkList(0, "clerk"));
			Assert.True(shop.InPreparation());
			Assert.Equal(360, shop.GetTimeSecond(0));
			Assert.Equal(840, shop.GetTimeSecond(3));

			DateTime end = DateTime.Now.AddSeconds(360);
			shop.SetupDelivering(0, end, 1.5f);
			Assert.True(shop.IsDelivering(0));
			// While delivering, StartTime holds the delivery's end.
			Assert.Equal(end, shop.StartTime[0]);
			Assert.Equal(67, shop.Sales[0]);
			// Quick sale costs nothing while delivering; it is charged only on sale.
			Assert.Equal(0, shop.CalcQuickSaleJewel(0));
			Assert.False(shop.InPreparation());

			shop.SetupSale(0);
			Assert.True(shop.IsOnSale(0));
			Assert.InRange(shop.StartTime[0], DateTime.Now.AddSeconds(-5), DateTime.Now);
			// 67 goods cost ceil(67 / 10) = 7 jewels, 60 cost 6 and 0 cost 0.
			Assert.Equal(7, shop.CalcQuickSaleJewel(0));
			shop.Sales[0] = 60;
			Assert.Equal(6, shop.CalcQuickSaleJewel(0));
			shop.Sales[0] = 0;
			Assert.Equal(0, shop.CalcQuickSaleJewel(0));
		}

		// J9: on start, goods on sale while the game was away sell one per GenerateFloorTable visitor interval (of the tower's
		// floor count), never more than the stock; the coins are credited once (the floors are stored back), and a popup says how much.
		[Fact]
		public void SalesWhileAwayAreCreditedOnTheNextStart()
		{
			GameServer.EnsureStarted();
			GameData.NewFolder();
			// Stored by an earlier run: tutorials over, 1000 coins, the next event an hour away; a restaurant selling 500
			// goods since 980 s (200 visitors at 4.9 s, the row of a 2-floor tower) and a hall whose 50 goods sold out long ago.
			DateTime now = DateTime.Now;
			TutorialEntity tutorial = new TutorialEntity();
			// Every tutorial field set true means every step is done, so no tutorial runs at the
			// start.
			foreach (System.Reflection.FieldInfo field in typeof(TutorialEntity).GetFields())
			{
				field.SetValue(tutorial, true);
			}
			TutorialEntityManager.SaveEntity(tutorial);
			FloorEntityManager.SaveEntities(new List<FloorEntity>
			{
				new FloorEntity { floor_id = "food01", floor_seq = 11, floor_type = 2, industry_type = 1, level = 1,
					item_status = new[] { 0, 3, 0, 0 }, sales = new[] { 0, 500, 0, 0 }, start_time = new[] { now, now.AddSeconds(-980.2), now, now } },
				new FloorEntity { floor_id = "enter01", floor_seq = 12, floor_type = 2, industry_type = 2, level = 1,
					item_status = new[] { 0, 0, 3, 0 }, sales = new[] { 0, 0, 50, 0 }, start_time = new[] { now, now, now.AddHours(-1), now } },
			});
			Siaqodb db = DatabaseFactory.GetInstance();
			Transaction tr = db.BeginTransaction();
			db.StoreObject(new MiscellEntity { coin = 1000, elv_level = 1, slot_level = 1, weapon_level_damage = 1, weapon_level_poison = 1,
				weapon_level_sink = 1, weapon_level_slower = 1, energy_level_speed = 1, next_event_time = now.AddHours(1) }, tr);
			tr.Commit();
			// Closing the database lets the game open it again and read what was stored.
			DatabaseFactory.CloseDatabase();

			LibraryTests.LoadTables();
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevel == 2 && FloorManager.GetFloorData(12) != null, 3000));

			CommercialFloorData restaurant = (CommercialFloorData)FloorManager.GetFloorData(11);
			CommercialFloorData hall = (CommercialFloorData)FloorManager.GetFloorData(12);
			int sold = 500 - restaurant.Sales[1];
			// 980.2 s at 4.9 s a visitor is 200; the time until the game reads the floors can add
			// one more.
			Assert.InRange(sold, 200, 201);
			Assert.True(restaurant.IsOnSale(1));
			Assert.Equal(0, hall.Sales[2]);
			// The sold-out hall goes back to no goods.
			Assert.Equal(FloorData.FLOORITEM_NONE, hall.ItemStatus[2]);
			int credited = sold * GameParameter.Instance.GoodsUnitPrice(1) + 50 * GameParameter.Instance.GoodsUnitPrice(2);
			Assert.Equal(1000 + credited, ApplicationDataManager.AppData.CurrentCoin);
			Assert.Equal(string.Format(LanguageLibrary.GetText("ResumeSale_Text"), credited), UIController.Instance.popup.nowData.mes);
			// The sales left are stored back, so the next start does not credit them again.
			Assert.Equal(restaurant.Sales[1], FloorEntityManager.GetEntities(0).Find(f => f.floor_seq == 11).sales[1]);
			Assert.Equal(0, EngineHost.ExceptionCount);
		}
	}
}
