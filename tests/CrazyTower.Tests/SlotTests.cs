using System.Linq;
using UnityEngine;
using Xunit;

namespace CrazyTower.Tests
{
	public class SlotTests
	{
		// The game started on a fresh device with the given tutorial steps done as soon as the tables are loaded (before the
		// title picks the next scene), run until the main scene shows the tower whose entrance made its slot (Resources "Slot").
		internal static EntranceController StartAtTheTower(params string[] done)
		{
			GameServer.EnsureStarted();
			GameData.NewFolder();
			LibraryTests.LoadTables();
			foreach (string key in done)
			{
				TutorialManager.Finish(key);
			}
			// Scene index 2 is the main scene. The tower counts as shown only once it has a floor
			// and the slot exists.
			Assert.True(EngineHost.RunUntil(() => Application.loadedLevel == 2 && FloorManager.FloorList.Count > 0 && Slot.Instance != null, 600));
			// Two more frames after the condition holds, before the entrance instance is read.
			EngineHost.RunFrames(2);
			return EntranceController.Instance;
		}

		// The tower past the slot's tutorial with one floor built (the slot plays only above an empty tower): a shop still under
		// construction, or else the floor given, finished; at the given slot level, its slot set to draw the one result given,
		// as its inspector rates would.
		static Slot ReadyToPlay(int slotLevel, string yaku, string floor = "food01")
		{
			StartAtTheTower("t_Battle01", "t_Sellstart", "t_Slothowto");
			// The third argument is true for every floor but "food01", so only the shop is left
			// under construction.
			Assert.True(FloorManager.Instance.BuildFloor(floor, false, floor != "food01"));
			ApplicationDataManager.AppData.SlotLevel = slotLevel;
			// The slot becomes playable only after the tutorials and the built floor have been
			// taken in, so setting its rates before this wait would be too early.
			Assert.True(EngineHost.RunUntil(() => ApplicationDataManager.AppData.IsPlaySlot, 60));
			// With one entry at rate 1, every draw gives that result.
			Slot.Instance.vipRate = new[] { new CVipRate { yaku = yaku, rate = 1 } };
			return Slot.Instance;
		}

		// What the entrance's floor button delivers when tapped (its button stays disabled here: no CullingPoint becomes visible).
		static void TapTheEntrance()
		{
			EntranceController.Instance.TapFloorButton();
		}

		static AvatarController[] Visitors()
		{
			return Object.FindObjectsOfType(typeof(AvatarController)).Cast<AvatarController>().ToArray();
		}

		// J14: a tap on the entrance at slot level 1 (one line) spins the slot, which draws "jewel": the reels stop left to
		// right, each after its spin time (0.7 s per reel), on three jewels in the center line; the coin pile shows one paid
		// line and the entrance sends the jewelry VIP; the slot stays taken until the visitor is on its way.
		[Fact]
		public void AWinningLineSendsAVisitorToTheEntrance()
		{
			Slot slot = ReadyToPlay(1, "jewel");
			// Taken after setup, so only exceptions raised by the spin itself fail the test.
			int exceptions = EngineHost.ExceptionCount;

			TapTheEntrance();
			float start = Time.time;
			// A zero entry means that reel has not been seen stopped yet.
			float[] stopped = new float[3];
			Assert.True(EngineHost.RunUntil(() =>
			{
				for (int i = 0; i < 3; i++)
				{
					if (stopped[i] == 0f && slot.reels[i].IsStop)
					{
						stopped[i] = Time.time - start;
					}
				}
				// Only the last reel's stop ends the wait. The earlier reels are recorded on the
				// frames where they are first seen stopped.
				return stopped[2] > 0f;
			}, 600));
			// Gives the coin animation and the visitor time to appear after the last reel stops.
			EngineHost.RunFrames(30);

			for (int i = 0; i < 3; i++)
			{
				// Reel i may stop no earlier than 0.7 s × (i + 1), which is 0.7, 1.4 and 2.1 s.
				// The 0.001 absorbs float rounding of Time.time.
				Assert.True(stopped[i] >= 0.7f * (i + 1) - 0.001f, "reel " + i + " stopped after " + stopped[i] + " s");
				// Row 1 is the center line, the only line paid at slot level 1.
				Assert.Equal("jewel", slot.reels[i].GetDispPattern(1));
			}
			Assert.True(stopped[2] >= stopped[1] && stopped[2] >= stopped[0]);
			Assert.True(slot.mtCoin.GetComponent<Animation>().IsPlaying("Coin_S"));
			Assert.Equal(new[] { "Jeweler" }, Visitors().Select(v => v.AvatarId));
			// The slot stays started and unplayable while its visitor travels, not just while the
			// reels turn.
			Assert.True(slot.IsStart);
			Assert.False(ApplicationDataManager.AppData.IsPlaySlot);
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}

		// A blank draw at slot level 3 (five lines) pays nothing: no open line shows three equal symbols, no visitor comes,
		// no coins show, and the slot can be played again.
		[Fact]
		public void ABlankSpinPaysNothing()
		{
			Slot slot = ReadyToPlay(3, "blank");

			TapTheEntrance();
			Assert.True(slot.IsStart);
			Assert.True(EngineHost.RunUntil(() => !slot.IsStart, 600));
			EngineHost.RunFrames(30);

			string[,] shown = new string[3, 3];
			for (int reel = 0; reel < 3; reel++)
			{
				for (int row = 0; row < 3; row++)
				{
					shown[reel, row] = slot.reels[reel].GetDispPattern(row);
				}
			}
			// Each array gives the row read on reels 0, 1 and 2: the three rows, then the two
			// diagonals.
			int[][] lines = { new[] { 0, 0, 0 }, new[] { 1, 1, 1 }, new[] { 2, 2, 2 }, new[] { 0, 1, 2 }, new[] { 2, 1, 0 } };
			foreach (int[] rows in lines)
			{
				Assert.False(shown[0, rows[0]] == shown[1, rows[1]] && shown[1, rows[1]] == shown[2, rows[2]],
					"rows " + string.Join(",", rows) + " show three " + shown[0, rows[0]]);
			}
			Assert.False(slot.mtCoin.GetComponent<Animation>().isPlaying);
			Assert.Empty(Visitors());
			Assert.True(ApplicationDataManager.AppData.IsPlaySlot);
		}

		// J13/J26: "coin" sends a normal customer, who rides up and moves into the apartment and stays; a later "cat" sends no
		// visitor, and the slot is playable again once its reels stop, not held for the visitor of the earlier spin.
		[Fact]
		public void ACatAfterATenantMovedInLeavesTheSlotPlayable()
		{
			Slot slot = ReadyToPlay(1, "coin", "residential001");
			TapTheEntrance();
			AvatarController tenant = null;
			// The customer has moved in once it is no longer a visitor and has left the elevator.
			// The slot must also be playable again before the second spin.
			Assert.True(EngineHost.RunUntil(() => (tenant = Visitors().FirstOrDefault()) != null && !tenant.IsVisitor
				&& !tenant.IsInElevator && ApplicationDataManager.AppData.IsPlaySlot, 3000));

			slot.vipRate = new[] { new CVipRate { yaku = "cat", rate = 1 } };
			TapTheEntrance();
			Assert.True(slot.IsStart);
			Assert.True(EngineHost.RunUntil(() => ApplicationDataManager.AppData.IsPlaySlot, 3000));
			// The cat draw added no avatar; the tenant is still the only one.
			Assert.Equal(new[] { tenant }, Visitors());
		}
	}
}
