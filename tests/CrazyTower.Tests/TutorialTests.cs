using CrazyTowerDatabase;
using UnityEngine;
using Xunit;

namespace CrazyTower.Tests
{
	public class TutorialTests
	{
		// J32: the business tutorial's end (UITutorialEndMenuController.Init) marks its step done and pays the table's reward
		// (5000 coins, 10 jewels) once; the flag and the wallet are in the save database when it is opened again.
		[Fact]
		public void AFinishedStepLastsInTheDatabaseAndPaysOnce()
		{
			SlotTests.StartAtTheTower("t_Battle01");
			ApplicationData app = ApplicationDataManager.AppData;
			double coin = app.CurrentCoin;
			int jewel = app.CurrentJewel;
			Assert.False(TutorialManager.IsFinishBusinessTutorial());

			TutorialManager.Finish("t_FinishBusiness");
			TutorialManager.Finish("t_FinishBusiness");

			Assert.Equal(coin + 5000, app.CurrentCoin);
			Assert.Equal(jewel + 10, app.CurrentJewel);
			DatabaseFactory.CloseDatabase();
			Assert.True(TutorialManager.IsFinishBusinessTutorial());
			Assert.False(TutorialManager.IsFinish("t_Slothowto"));
			Assert.Equal(jewel + 10, MiscellEntityManager.GetEntity().jewel);
			Assert.Equal(coin + 5000, (double)MiscellEntityManager.GetEntity().coin);
		}

		// The slot's tutorial as the entrance runs it: once the first sale's step is done, the main scene's entrance starts the
		// step on its slot (EntranceController.Start), its popup pausing the game; the player's tap on the entrance ends it as
		// done, the popup goes and the game runs again, and the step stays done.
		[Fact]
		public void TheSlotTutorialEndsWithTheEntranceTap()
		{
			EntranceController entrance = SlotTests.StartAtTheTower("t_Battle01", "t_Sellstart");
			int exceptions = EngineHost.ExceptionCount;
			Assert.True(TutorialManager.Instance.IsCurrentHelp("t_Slothowto"));
			Assert.False(UIController.Instance.popup.IsHidden);
			Assert.True(ApplicationDataManager.AppData.IsPause);

			entrance.TapFloorButton();
			EngineHost.RunFrames(2);

			Assert.False(TutorialManager.Instance.IsTutorial);
			Assert.True(UIController.Instance.popup.IsHidden);
			Assert.False(ApplicationDataManager.AppData.IsPause);
			DatabaseFactory.CloseDatabase();
			Assert.True(TutorialManager.IsFinish("t_Slothowto"));
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}

		// The business tutorial's end as its steps lead on (the table's Next): the lucky-time step's popup read and its button
		// tapped, lucky time starts with its second step; each popup read ends its step and starts the next, the fourth's end
		// opening the end panel, which marks the business tutorial done.
		[Fact]
		public void TheLuckyTimeStepsLeadToTheBusinessTutorialsEnd()
		{
			SlotTests.StartAtTheTower("t_Battle01", "t_Sellstart", "t_Slothowto");
			Assert.True(FloorManager.Instance.BuildFloor("food01", false));
			Assert.True(EngineHost.RunUntil(() => ApplicationDataManager.AppData.IsPlaySlot, 60));
			int exceptions = EngineHost.ExceptionCount;

			TutorialManager.Instance.StartTutorial("t_LuckyTime1");
			EngineHost.RunFrames(10);
			ReadPopup();
			Object.FindObjectOfType<UILuckyTimeButton>().transform.Find("Button").GetComponent<UIButton>().Tap();
			Assert.True(EngineHost.RunUntil(() => LuckyTimeController.Instance.IsPlay, 600));
			foreach (string step in new[] { "t_LuckyTime2", "t_LuckyTime3", "t_LuckyTime4" })
			{
				Assert.True(TutorialManager.Instance.IsCurrentHelp(step));
				Assert.False(TutorialManager.IsFinishBusinessTutorial());
				ReadPopup();
				Assert.True(TutorialManager.IsFinish(step));
			}

			Assert.Equal("TutorialEndMenuPanel", UIController.Instance.CurrentPanel);
			Assert.True(TutorialManager.IsFinishBusinessTutorial());
			Assert.False(TutorialManager.Instance.IsTutorial);
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}

		static void ReadPopup()
		{
			Assert.False(UIController.Instance.popup.IsHidden);
			UIController.Instance.popup.nextButton.button.Tap();
			EngineHost.RunFrames(2);
		}
	}
}
