using System.Linq;
using CrazyTowerDatabase;
using UnityEngine;
using Xunit;
using static CrazyTower.Tests.MonsterTests;

namespace CrazyTower.Tests
{
	public class PictureBookTests
	{
		static string Label(UIListButton item)
		{
			return item.transform.Find("Label").GetComponent<SpriteText>().Text;
		}

		// Puchimon hatched in the first room, past the business tutorial (the main menu opens).
		static void StartWithPuchimon()
		{
			StartWithRoom(Hatched(0), () => TutorialManager.Finish("t_FinishBusiness"));
		}

		// The picture book's monster list, opened from its top panel, which the main menu's picture-book button opens.
		static UIScrollList OpenList()
		{
			Tap(SocialTests.OpenMenu<UIPictureBookTop>("PictureBookButton").monster.button);
			UIScrollList list = Panel<UIPictureBookMonsterList>("PictureBookMonsterListPanel").uiScrollList;
			// The list fills over several frames. Wait up to 300 for its first item, then two more
			// frames so the labels hold their text before they are read.
			Assert.True(EngineHost.RunUntil(() => list.Count > 0, 300));
			EngineHost.RunFrames(2);
			return list;
		}

		// J23: with Puchimon hatched, the picture book lists the table's monsters, Puchimon by name and the others unknown;
		// Puchimon's page shows it (its model in the page) with its comment and support skill; its evolution list holds
		// Grandmon and Fluffy, unknown until the player pays 5 jewels to read Grandmon's conditions.
		[Fact]
		public void AHatchedMonsterHasItsPageAndHintsForSale()
		{
			StartWithPuchimon();
			int exceptions = EngineHost.ExceptionCount;
			ApplicationData app = ApplicationDataManager.AppData;
			// Sets the jewels to exactly 6, whatever the start gave, so the 5-jewel hint leaves 1,
			// as checked after the purchase.
			app.AddJewel(6 - app.CurrentJewel);

			UIScrollList list = OpenList();
			Assert.Equal(new[] { "No.1 プチモン", "Unknown Symbol", "Unknown Symbol", "Unknown Symbol" },
				Enumerable.Range(0, 4).Select(i => Label(list.GetItem(i))));
			Assert.Equal("1/4", Panel<UIPictureBookMonsterList>("PictureBookMonsterListPanel").numberLabel.Text);

			Tap(list.GetItem(0));
			UIPictureBookMonster page = Panel<UIPictureBookMonster>("PictureBookMonsterPanel");
			Assert.True(EngineHost.RunUntil(() => page.monsterPoint.childCount > 0, 300));
			EngineHost.RunFrames(2);
			Assert.Equal("No.1 プチモン", page.monsterNameLabel.Text);
			Assert.Equal("プチモンです", page.monsterCommentLabel.Text);
			Assert.Equal("ガード", page.supportSkillName.Text);
			Assert.Equal("プチモン", page.monsterPoint.GetComponentInChildren<MonsterController>().RaceName);
			Assert.True(page.questionMark.IsHidden());

			Tap(page.evolListButton.button);
			// Opening the evolution list must take Puchimon's model off the page's monster point.
			// No controller may be left under it.
			Assert.Null(Object.FindObjectsOfType<MonsterController>().FirstOrDefault(m => m.transform.parent == page.monsterPoint));
			UIScrollList evolved = Panel<UIPictureBookEvolvedList>("PictureBookEvolvedListPanel").uiScrollList;
			EngineHost.RunFrames(2);
			// The items are read once and kept. The assertions after the purchase check that these
			// same items change their text.
			UIEvolvedItem[] items = Enumerable.Range(0, evolved.Count).Select(i => evolved.GetItem(i).GetComponent<UIEvolvedItem>()).ToArray();
			Assert.Equal(new[] { "???", "???" }, items.Select(i => i.raceName.Text));

			Tap(items[0].GetComponent<UISpriteGroupButton>().button);
			// The confirmation names the hint's price of 5 jewels.
			Assert.Equal("Evolution Cond Confirm Msg 5", Popup.nowData.mes);
			Read();
			Assert.Equal(new[] { "グランモン", "???" }, items.Select(i => i.raceName.Text));
			Assert.Equal("タマゴから生まれる", items[0].evolvedLabel.Text);
			Assert.Equal(1, app.CurrentJewel);
			// The bought hint is stored in entity 3's is_info_open, so it outlasts the panel.
			Assert.True(OpenMonsterEntityManager.GetEntity(3).is_info_open);
			Assert.Equal(exceptions, EngineHost.ExceptionCount);
		}

		// A monster not met yet: its page hides its name, skills and support (its model black, a question mark over it) and
		// its evolution list stays closed (a popup says so); a hint the player cannot pay for is not given.
		[Fact]
		public void AnUnmetMonsterStaysHidden()
		{
			StartWithPuchimon();
			ApplicationData app = ApplicationDataManager.AppData;
			// 4 jewels, one short of the 5-jewel hint, so the purchase must be refused and the
			// count must stay 4.
			app.AddJewel(4 - app.CurrentJewel);
			UIScrollList list = OpenList();

			Tap(list.GetItem(1));
			UIPictureBookMonster page = Panel<UIPictureBookMonster>("PictureBookMonsterPanel");
			Assert.True(EngineHost.RunUntil(() => page.monsterPoint.childCount > 0, 300));
			EngineHost.RunFrames(2);
			Assert.Equal("Unknown Symbol", page.monsterNameLabel.Text);
			Assert.Equal(new[] { "Unknown Symbol", "Unknown Symbol", "Unknown Symbol" }, page.skillNames.Select(t => t.Text));
			Assert.Equal("Unknown Symbol", page.supportSkillName.Text);
			Assert.False(page.questionMark.IsHidden());
			Assert.True(page.monsterPoint.GetComponentsInChildren<tk2dSprite>().All(s => s.color == Color.black));
			Tap(page.evolListButton.button);
			Assert.Equal("PictureBookMonsterPanel", UIController.Instance.CurrentPanel);
			Assert.Equal("Not Able Refer Next Mon Title", Read());

			// The page's button refuses an unmet monster, so the evolution list is opened through
			// the UI controller directly. Its items need three frames to appear.
			UIController.Instance.CallMenu("PictureBookEvolvedListPanel", 0);
			EngineHost.RunFrames(3);
			UIScrollList evolved = Panel<UIPictureBookEvolvedList>("PictureBookEvolvedListPanel").uiScrollList;
			Tap(evolved.GetItem(0).GetComponent<UISpriteGroupButton>().button);
			// Read accepts the hint's confirmation. The insufficient-jewel popup that follows is
			// declined, and nothing is taken.
			Read();
			Assert.Equal("Insufficient Jewel Title", Decline());
			Assert.Equal("???", evolved.GetItem(0).GetComponent<UIEvolvedItem>().raceName.Text);
			Assert.Equal(4, app.CurrentJewel);
			Assert.False(OpenMonsterEntityManager.GetEntity(3).is_info_open);
		}
	}
}
