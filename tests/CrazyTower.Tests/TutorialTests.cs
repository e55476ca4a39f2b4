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
	}
}
