using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace CrazyTower.Tests
{
	public class DimensionTests
	{
		// count different floors (the database keeps one floor of an id per dimension): residential, food, entertainment...
		internal static string[] Floors(int count)
		{
			string[] kinds = { "residential00", "food0", "enter0", "service0", "retail0" };
			// i / 7 picks the kind and i % 7 + 1 the number: i = 0 gives "residential001", i = 8
			// "food02". Five kinds give at most 35 floors; a larger count runs off the array.
			return Enumerable.Range(0, count).Select(i => kinds[i / 7] + (i % 7 + 1)).ToArray();
		}

		static MoveTowerDimension Dimension
		{
			get { return MoveTowerDimension.Instance; }
		}

		// A tap on a cloud button (the one over the roof goes up, the one under the entrance down), run until the tower is loaded.
		static void TapCloud(CloudLayer cloud)
		{
			cloud.CloudBtn.Tap();
			// Two frames first, so the move has begun and IsDimMovable has gone false; otherwise
			// the wait would end at once on the state before the tap.
			EngineHost.RunFrames(2);
			Assert.True(EngineHost.RunUntil(() => Dimension.IsDimMovable, 600));
			EngineHost.RunFrames(2);
		}

		// J16: a tower of 30 floors (a dimension's most) offers the next dimension on its roof: the build button asks, the
		// player says yes, the tower loads (a waiting popup) and shows the new dimension's empty tower with a cloud under its
		// entrance (its little clouds drift in one by one); that cloud goes back down to the 30 floors, now with a cloud over the
		// roof in place of the build button (the lower one's clouds gone with it).
		[Fact]
		public void TheRoofOpensTheNextDimensionAndACloudLeadsBack()
		{
			string[] floors = Floors(30);
			EventTests.TowerWith(floors);
			FloorManager tower = FloorManager.Instance;
			RoofController roof = tower.roofObject.GetComponent<RoofController>();
			UIPopUpMenu popup = UIController.Instance.popup;
			int exceptions = EngineHost.ExceptionCount;

			roof.build.button.Tap();
			EngineHost.RunFrames(2);
			Assert.False(popup.IsHidden);
			Assert.Equal("Create Next Dim Title", popup.titleLabel.Text);
			// Asking alone does not create the dimension.
			Assert.Equal(0, Dimension.MaxDimension);

			popup.nextButton.button.Tap();
			EngineHost.RunFrames(2);
			// Once confirmed, the tower is loading and can't move until it has finished.
			Assert.False(Dimension.IsDimMovable);
			Assert.False(popup.IsHidden);
			Assert.Equal("Wait Tower Load Title", popup.titleLabel.Text);
			Assert.Equal("Wait Tower Load Text", popup.messageLabel.Text);
			Assert.True(EngineHost.RunUntil(() => Dimension.IsDimMovable, 600));
			EngineHost.RunFrames(2);

			Assert.Equal(1, Dimension.CurrentDimension);
			Assert.Equal(1, Dimension.MaxDimension);
			Assert.Equal(1, CrazyTowerDatabaseHelper.Instance.SelectMaxDimension());
			Assert.True(popup.IsHidden);
			// FloorCount counts one more than the built floors: the empty new tower gives 1, the
			// 30 floors give 31.
			Assert.Equal(1, FloorManager.FloorCount);
			Assert.False(tower.CloudDimButtonDN.IsHide());
			Assert.Equal("Move Tower Dim Label 1", tower.CloudDimButtonDN.CloudLable.Text);
			Assert.True(tower.CloudDimButtonUP.IsHide());
			Assert.False(roof.build.IsHidden());
			CloudActivity[] clouds = tower.CloudDimButtonDN.GetComponentsInChildren<CloudActivity>();
			Assert.Equal(4, clouds.Length);
			HashSet<CloudActivity> drifted = new HashSet<CloudActivity>();
			// The clouds drift in one by one, so no single frame shows all four; the set gathers
			// each cloud seen playing and shown, within 700 frames.
			Assert.True(EngineHost.RunUntil(() => { drifted.UnionWith(clouds.Where(c => c.IsPlaying() && !c.CloudImg.IsHidden())); return drifted.Count == 4; }, 700));

			TapCloud(tower.CloudDimButtonDN);

			Assert.Equal(0, Dimension.CurrentDimension);
			Assert.Equal(31, FloorManager.FloorCount);
			// The floors come back in build order on floors 11 to 40.
			Assert.Equal(floors, Enumerable.Range(11, 30).Select(f => FloorManager.GetFloorData(f).FloorId));
			Assert.NotNull(FloorManager.GetFloorController(40));
			Assert.True(tower.CloudDimButtonDN.IsHide());
			Assert.False(tower.CloudDimButtonUP.IsHide());
			Assert.Equal("Move Tower Dim Label 2", tower.CloudDimButtonUP.CloudLable.Text);
			Assert.True(roof.build.IsHidden());
			// Every lower cloud has stopped and is hidden.
			Assert.All(clouds, c => Assert.False(c.IsPlaying() || !c.CloudImg.IsHidden()));
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}
			// A new dimension needs a yes: "no" leaves the tower as it is. A floor built in a dimension belongs to it: the cloud
		// over the roof takes the player up again (no question, the dimension exists) to that floor alone, and back down to the 30.
		[Fact]
		public void EachDimensionKeepsItsOwnFloors()
		{
			EventTests.TowerWith(Floors(30));
			FloorManager tower = FloorManager.Instance;
			UIPopUpMenu popup = UIController.Instance.popup;
			RoofController roof = tower.roofObject.GetComponent<RoofController>();
			roof.build.button.Tap();
			EngineHost.RunFrames(2);
			// "No" closes the popup without creating a dimension or moving.
			popup.backButton.button.Tap();
			EngineHost.RunFrames(2);
			Assert.True(popup.IsHidden);
			Assert.Equal(0, Dimension.MaxDimension);
			Assert.Equal(0, Dimension.CurrentDimension);

			roof.build.button.Tap();
			EngineHost.RunFrames(2);
			popup.nextButton.button.Tap();
			// Waiting on the dimension number too, since IsDimMovable alone is true before the
			// move begins.
			Assert.True(EngineHost.RunUntil(() => Dimension.CurrentDimension == 1 && Dimension.IsDimMovable, 600));
			Assert.True(tower.BuildFloor("food01", false));
			EngineHost.RunFrames(30);
			TapCloud(tower.CloudDimButtonDN);
			Assert.Equal(31, FloorManager.FloorCount);
			Assert.Equal("residential001", FloorManager.GetFloorData(11).FloorId);

			TapCloud(tower.CloudDimButtonUP);

			Assert.Equal(1, Dimension.CurrentDimension);
			Assert.True(popup.IsHidden);
			Assert.Equal(2, FloorManager.FloorCount);
			Assert.Equal("food01", FloorManager.GetFloorData(11).FloorId);
			// The floor is stored under dimension 1.
			Assert.NotNull(CrazyTowerDatabase.FloorEntityManager.GetEntity("food01", 1));
		}

		// While a tower loads, a second tap on the cloud does not move again: once loaded, a popup asks the player to wait.
		[Fact]
		public void ATapWhileTheTowerLoadsAsksToWait()
		{
			EventTests.TowerWith(Floors(30));
			UIPopUpMenu popup = UIController.Instance.popup;
			FloorManager.Instance.roofObject.GetComponent<RoofController>().build.button.Tap();
			EngineHost.RunFrames(2);
			popup.nextButton.button.Tap();
			Assert.True(EngineHost.RunUntil(() => Dimension.CurrentDimension == 1 && Dimension.IsDimMovable, 600));
			EngineHost.RunFrames(2);
			int exceptions = EngineHost.ExceptionCount;

			FloorManager.Instance.CloudDimButtonDN.CloudBtn.Tap();
			EngineHost.RunFrames(2);
			Assert.False(Dimension.IsDimMovable);
			// This second tap comes while the tower is still loading; the move that follows ends
			// in dimension 0 with 31 floors, not back in dimension 1.
			FloorManager.Instance.CloudDimButtonDN.CloudBtn.Tap();
			Assert.True(EngineHost.RunUntil(() => Dimension.IsDimMovable, 600));
			EngineHost.RunFrames(2);

			Assert.Equal(0, Dimension.CurrentDimension);
			Assert.Equal(31, FloorManager.FloorCount);
			Assert.False(popup.IsHidden);
			// The wait popup shows "Text2", not the loading popup's "Text".
			Assert.Equal("Wait Tower Load Text2", popup.messageLabel.Text);
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}
	}
}
