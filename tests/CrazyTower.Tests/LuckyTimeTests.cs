using CrazyTowerDatabase;
using UnityEngine;
using Xunit;

namespace CrazyTower.Tests
{
	public class LuckyTimeTests
	{
		// The tower with one shop, so that its slot can be played (the lucky-time button is enabled only then).
		static void TowerWithAShop(params string[] done)
		{
			SlotTests.StartAtTheTower(done);
			Assert.True(FloorManager.Instance.BuildFloor("food01", false));
			// IsPlaySlot turns true only once the built shop is up. The wait is bounded at 60
			// frames.
			Assert.True(EngineHost.RunUntil(() => ApplicationDataManager.AppData.IsPlaySlot, 60));
		}

		static UILuckyTimeButton Button()
		{
			return Object.FindObjectOfType<UILuckyTimeButton>();
		}

		static string TimeShown()
		{
			return Button().transform.Find("Time").GetComponent<SpriteText>().Text;
		}

		static void TapTheButton()
		{
			Button().transform.Find("Button").GetComponent<UIButton>().Tap();
			// The tap first moves the camera to the entrance, and lucky time starts after that,
			// hence a wait of up to 600 frames.
			Assert.True(EngineHost.RunUntil(() => LuckyTimeController.Instance.IsPlay, 600));
		}

		internal static void ReadPopup()
		{
			Assert.False(UIController.Instance.popup.IsHidden);
			UIController.Instance.popup.nextButton.button.Tap();
			// Two frames let the popup close and any next one open.
			EngineHost.RunFrames(2);
		}

		// The menu bar wears its gold frame while lucky time runs.
		static bool IsGold()
		{
			tk2dSprite frame = UIMenuBar.Instance.GetComponent<tk2dSprite>();
			return frame.spriteId == frame.GetSpriteIdByName("under_flamegold");
		}

		// J14: the lucky-time tutorial step gives 10 s of lucky time: its button comes down showing "10:00" while the step's
		// popup is read; a tap on it brings the camera to the entrance and starts lucky time: the step is done, the next step's
		// popup holds the clock, the menu bar turns gold and the database keeps it running. Once it and the two steps after it
		// are read, the clock runs out in its 10 s of game time; then lucky time ends: the button goes, the bar is plain,
		// the database keeps it ended.
		[Fact]
		public void ATapStartsTheGivenLuckyTimeWhichRunsOut()
		{
			TowerWithAShop("t_Battle01", "t_Sellstart", "t_Slothowto");
			ApplicationData app = ApplicationDataManager.AppData;
			int exceptions = EngineHost.ExceptionCount;

			TutorialManager.Instance.StartTutorial("t_LuckyTime1");
			EngineHost.RunFrames(10);
			Assert.False(Button().IsHidden);
			Assert.Equal("10:00", TimeShown());
			ReadPopup();
			TapTheButton();

			Assert.Equal(EntranceController.FocusPosY, Camera.main.transform.position.y, 1);
			Assert.True(TutorialManager.IsFinish("t_LuckyTime1"));
			Assert.True(TutorialManager.Instance.IsCurrentHelp("t_LuckyTime2"));
			Assert.True(IsGold());
			Assert.True(MiscellEntityManager.GetEntity().is_lucky_time_running);
			Assert.Equal(10f, MiscellEntityManager.GetEntity().lucky_time_duration);
			EngineHost.RunFrames(60);
			// After 60 more frames the clock still reads 10, because it holds while the next
			// step's popup is open.
			Assert.Equal(10f, app.LuckyTime);

			for (int i = 0; i < 3; i++)
			{
				ReadPopup();
			}
			float start = Time.time;
			Assert.True(EngineHost.RunUntil(() => !LuckyTimeController.Instance.IsPlay, 2000));
			// Precision 0 rounds both values to whole seconds, so the run must last 10 s of game
			// time to the nearest second.
			Assert.Equal(10f, Time.time - start, 0);
			EngineHost.RunFrames(60);

			Assert.True(Button().IsHidden);
			Assert.False(IsGold());
			Assert.Equal(0f, app.LuckyTime);
			Assert.False(MiscellEntityManager.GetEntity().is_lucky_time_running);
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}

		// Lucky time running when the player leaves the game (its pause stores the time left) goes on at the next start with
		// that time, and then ends when it runs out; the start after that finds none.
		[Fact]
		public void ARestartResumesTheStoredLuckyTimeUntilItRunsOut()
		{
			TowerWithAShop("t_Battle01", "t_Sellstart", "t_Slothowto", "t_LuckyTime1", "t_LuckyTime2");
			LuckyTimeController.Instance.AddTime(30f);
			TapTheButton();
			// Lucky time runs for 10 * 30 frames, then the pause stores the time left, as leaving
			// the game does. The 19 to 21 s range allows for that run.
			EngineHost.RunFrames(10 * 30);
			EngineHost.Pause(true);
			float left = MiscellEntityManager.GetEntity().lucky_time_duration;
			Assert.InRange(left, 19f, 21f);

			EventTests.Restart();

			Assert.True(LuckyTimeController.Instance.IsPlay);
			Assert.False(Button().IsHidden);
			Assert.True(IsGold());
			// Start is moved back by the time already used since the restart. For example, with 20
			// s stored and 19.5 s left now, start is 0.5 s ago, so the measured run covers the
			// whole stored time.
			float start = Time.time - (left - ApplicationDataManager.AppData.LuckyTime);
			Assert.True(EngineHost.RunUntil(() => !LuckyTimeController.Instance.IsPlay, 2000));
			Assert.Equal(left, Time.time - start, 0);
			Assert.False(MiscellEntityManager.GetEntity().is_lucky_time_running);

			EventTests.Restart();

			Assert.False(LuckyTimeController.Instance.IsPlay);
			Assert.Equal(0f, ApplicationDataManager.AppData.LuckyTime);
		}
	}
}
