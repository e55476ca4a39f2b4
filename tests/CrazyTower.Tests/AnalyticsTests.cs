using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using GameTables;
using UnityEngine;
using Xunit;

namespace CrazyTower.Tests
{
	public class AnalyticsTests
	{
		static void Tap(UIButton button)
		{
			button.Tap();
			EngineHost.RunFrames(2);
		}

		// The player buys the shop's row as billing reports paid (AccountTests: UIJewelMenuController.BuyJewel).
		static void Buy(int row)
		{
			GoogleIAB.TestPayNext = true;
			new GameObject("JewelMenuPanel").AddComponent<UIJewelMenuController>().BuyJewel(row);
			EngineHost.RunFrames(2);
		}

		static UIElvMenuController ElevatorMenu()
		{
			UIController.Instance.CallMenu("ElvMenuPanel");
			EngineHost.RunFrames(2);
			return (UIElvMenuController)UnityEngine.Object.FindObjectOfType(typeof(UIElvMenuController));
		}

		// J33: each start of the tower posts the tally to analytic/post (SendAnalyticData), then starts a new tally that carries
		// only the charged pool and notes the time. Jewel spending is tallied against the bought (charged) pool first: 100
		// bought, then three elevator upgrades (the first below 100, all three above it: the one that empties the pool counts
		// what was left as charged, the rest as free), and 10 bought after; the next start posts that tally.
		[Fact]
		public void JewelSpendingIsTalliedAndPostedAtTheNextStart()
		{
			PatchTests.StartAtTheTower();
			// Waits for the first start's post, so the tally built below is the one the next start
			// posts.
			Assert.True(GameServer.RunUntilAnswered(() => PlayerPrefs.HasKey("LastAnalyticTime")), "the start posted nothing");
			int exceptions = EngineHost.ExceptionCount;
			int[] prices = ElevatorMenu().prices;
			int spent = prices[0] + prices[1] + prices[2];
			Assert.True(prices[0] < 100 && spent > 100);
			UIController.Instance.EndMenu();
			// The wallet first holds exactly the upgrades' price, so with the 100 bought the
			// charged pool is 100 of spent + 100. Prices 30, 50 and 70 would give 150 spent: 30
			// and 50 charged, then 20 charged and 50 free.
			ApplicationDataManager.AppData.CurrentJewel = spent;
			Buy(2);
			for (int i = 0; i < 3; i++)
			{
				Tap(ElevatorMenu().menu.buyButton);
				Tap(UIController.Instance.popup.nextButton.button);
			}
			Buy(0);

			AnalyticEntity tally = CrazyTowerDatabaseHelper.Instance.GetAnalyticEntity();
			// Row 2 counts in jewel_buy_cat2, row 0 in jewel_buy_cat0; row 0 brings the 10 charged
			// jewels.
			Assert.Equal(new[] { 1, 1 }, new[] { tally.jewel_buy_cat2, tally.jewel_buy_cat0 });
			Assert.Equal(new[] { 100, spent - 100, 10 }, new[] { tally.jewel_elvC, tally.jewel_elvF, tally.jewelsC });
			Assert.Equal(exceptions, EngineHost.ExceptionCount);

			// Removed, so the wait below sees the restart's post and not the first one.
			PlayerPrefs.DeleteKey("LastAnalyticTime");
			EventTests.Restart();
			Assert.True(GameServer.RunUntilAnswered(() => PlayerPrefs.HasKey("LastAnalyticTime")), "the analytics were not posted");

			// The server files the post under "unknown" when the tower has no code.
			string code = string.IsNullOrEmpty(CrazyTowerDatabaseHelper.UserTowerCode) ? "unknown" : CrazyTowerDatabaseHelper.UserTowerCode;
			JsonNode posted = JsonNode.Parse(File.ReadAllLines(Path.Combine(GameServer.DataPath, "analytics", code + ".jsonl")).Last());
			Assert.Equal(1, (int)posted["jw_by2"]);
			// The elevator's level after the three upgrades.
			Assert.Equal(4, (int)posted["lv_elv"]);
			Assert.Equal(100, (int)posted["jw_elvC"]);
			Assert.Equal(spent - 100, (int)posted["jw_elvF"]);
			Assert.Equal(10, (int)posted["jw_cg"]);

			tally = CrazyTowerDatabaseHelper.Instance.GetAnalyticEntity();
			// After the post, only the 10 charged jewels that were not spent carry into the new
			// tally.
			Assert.Equal(new[] { 0, 0, 10 }, new[] { tally.jewel_buy_cat2, tally.jewel_elvC, tally.jewelsC });
			Assert.Equal(0, EngineHost.ExceptionCount);
		}
	}
}
