using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace CrazyTower.Tests
{
	public class TimerAndPoolTests
	{
		// J8: a new floor's build timer (its UIElapsedTime, set by FloorController) counts down the minute that the first
		// floor takes; the Thanks VIP's effect (FloorManager.ShorteningBuild, three hours) brings the end past now, and with
		// the next frame the timer ends: the floor's EndBuilding runs, the floor is built (in the save too) and the label goes.
		[Fact]
		public void ABuildTimerEndsWhenItsEndIsBroughtForward()
		{
			SlotTests.StartAtTheTower("t_Battle01");
			Assert.True(FloorManager.Instance.BuildFloor("food01", false));
			Assert.True(EngineHost.RunUntil(() => FloorManager.GetFloorController(11) != null, 300));
			EngineHost.RunFrames(2);
			FloorData floor = FloorManager.GetFloorData(11);
			UIElapsedTime timer = FloorManager.GetFloorController(11).transform.Find("ElapsedTime").GetComponent<UIElapsedTime>();
			int exceptions = EngineHost.ExceptionCount;

			Assert.True(floor.IsBuilding());
			Assert.False(timer.IsTimeOver());
			// A one-minute build reads 00:01:00 at the start, or 00:00:ss once a second has
			// passed.
			Assert.Matches(new Regex(@"^00:0[01]:\d\d$"), timer.label.Text);

			FloorManager.ShorteningBuild(1);
			// The end has moved, but the floor finishes only when the timer runs on a later frame.
			Assert.True(floor.IsBuilding());
			EngineHost.RunFrames(2);

			Assert.False(floor.IsBuilding());
			Assert.True(timer.IsTimeOver());
			Assert.True(timer.label.IsHidden());
			CrazyTowerDatabase.DatabaseFactory.CloseDatabase();
			Assert.Equal(floor.FloorState, CrazyTowerDatabase.FloorEntityManager.GetEntity("food01", 0).floor_state);
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}

		// The pool that visitors and bullets come from (ObjectPoolManager): each request gets its own active copy, never the
		// prefab; a copy given back is gone, as the game expects of what it still holds (it equals null), and the next
		// request gets another copy.
		[Fact]
		public void APooledCopyIsHandedOutOnceAndGoneWhenGivenBack()
		{
			GameData.NewFolder();
			GameObject prefab = new GameObject("Bullet");
			ObjectPoolManager.EnablePoolManager();
			// Only one copy is pre-pooled, yet two requests are served.
			ObjectPoolManager.PrePooled(prefab, 1);

			GameObject first = ObjectPoolManager.CreatePooled(prefab);
			GameObject second = ObjectPoolManager.CreatePooled(prefab);
			Assert.NotSame(first, second);
			Assert.NotSame(prefab, first);
			Assert.True(first.activeSelf && second.activeSelf);

			ObjectPoolManager.DestroyPooled(first, true);
			EngineHost.RunFrames(1);
			// Unity's == reports a destroyed object as null. Assert.Null would check the C#
			// reference, which is still set.
			Assert.True(first == null);
			GameObject third = ObjectPoolManager.CreatePooled(prefab);
			Assert.True(third.activeInHierarchy);
			// A new request does not hand back a copy that is still out.
			Assert.NotSame(second, third);
		}
	}
}
