using System;
using System.IO;
using System.Linq;
using CrazyTowerDatabase;
using GameTables;
using UnityEngine;
using Xunit;

namespace CrazyTower.Tests
{
	// Player's commands: the device's input and display, typed on its standard input.
	public class PlayerTests
	{
		// The back key opens the quit popup, whose background takes a touch meant for what lies under it; a tap by the number
		// that `show` lists closes it. A name typed into the monster's field names it; a coin wiped away in the breeding room
		// is gone for the next start once the quit has told the room (OnApplicationQuit); a slider moved on the palette
		// recolours the tenant.
		[Fact]
		public void TypedCommandsReachWhatTheScreenShows()
		{
			MonsterTests.StartWithRoom(MonsterTests.Hatched(0), () =>
			{
				CrazyTowerDatabaseHelper.Instance.InsertMonsterFeces(9, 2, 2, 0);
				MonsterFecesEntity coin = MonsterFecesEntityManager.GetEntity(9, 2);
				coin.birth_date = DateTime.Now.AddHours(-49);
				MonsterFecesEntityManager.SaveEntity(coin);
			});
			TutorialManager.AllFinish();
			Assert.True(FloorManager.Instance.BuildFloor("residential001", false, true));
			Assert.True(EngineHost.RunUntil(() => FloorManager.GetFloorData(11) != null && FloorManager.GetFloorData(11).IsBelong(), 600));
			Assert.True(AvatarManager.Instance.AddAvatar(11));
			// The screen text is kept because the back button's line is taken from this listing
			// below.
			string screen = Type("key Escape", "frames 5", "show");
			Assert.Contains("Quit Application Msg", screen);
			Assert.DoesNotContain("/MenuBar/MenuButton", screen);
			// The quit popup's background takes this tap, so the menu must stay closed.
			Type("tap /UIController/MenuBar/MenuButton", "frames 10");
			Assert.False(UIController.IsOpenMenu);
			// Each `show` line starts with the number that `tap` takes, followed by a '.'. The
			// text before the first '.' is that number.
			string back = screen.Split('\n').First(l => l.Contains("/PopUpMenu/Base/Button/BackButton"));
			Type("tap " + back.Substring(0, back.IndexOf('.')), "frames 5");
			Assert.True(UIController.Instance.popup.IsHidden);
			// Closing the popup through its back button must not start the quit.
			Assert.False(Application.Quitting);

			screen = Type("drag 320 200 320 900", "frames 30", "tap /FloorManager/MonsterRoom1/FloorButton", "frames 10",
				"tap /UIController/BreedingModeMenu(Clone)/ManagementButton", "frames 10", "show");
			Assert.Contains("/MonsterMenuPanel/Base/NameField  (text field) \"Mochi\"", screen);
			Type("type /UIController/MenuSystem/MonsterMenuPanel/Base/NameField Pochi", "tap /UIController/CloseButton", "frames 10");
			Assert.Equal("Lv.1 Pochi", FloorManager.GetFloorController(9).transform.Find("FloorName").GetComponent<SpriteText>().Text);
			Type("tap /FloorManager/MonsterRoom1/FloorButton", "frames 10", "tap /FloorManager/MonsterRoom1/Feces2/Sprite", "frames 60");
			Assert.Equal(0, ((MonsterRoomController)FloorManager.GetFloorController(9)).CountFeces());
			// Commands.Run is called directly here because "quit" makes it return true, and Type
			// asserts false.
			Assert.True(Commands.Run(new StringReader("quit"), false));
			EventTests.Restart();
			Assert.Empty(CrazyTowerDatabaseHelper.Instance.SelectMonsterFeces(9, false));
			Assert.Equal("Pochi", MonsterEntityManager.GetEntity(9).name);

			// The key of the tenant added to floor 11 above. It is read only after the restart,
			// from the reloaded floor data.
			string key = ((ResidentialFloorData)FloorManager.GetFloorData(11)).stayList[0];
			screen = Type("tap /FloorManager/" + FloorManager.GetFloorController(11).name + "/FloorButton", "frames 10", "tap /UIController/MenuSystem/ApartmentMenuPanel/Item0",
				"frames 10", "tap /UIController/MenuSystem/AvatarMenuPanel/Dressup", "frames 10", "tap /UIController/MenuSystem/DressupMenuPanel/Color", "frames 10", "show");
			Assert.Contains("/PaletteMenuPanel/Red  (slider)", screen);
			Type("slide /UIController/MenuSystem/PaletteMenuPanel/Red 0", "tap /UIController/MenuSystem/PaletteMenuPanel/Decide", "frames 10");
			Assert.Equal(0, AvatarManager.GetAvatarController(key).DressColor.r);
		}

		// The lines go through Player's reader; what it prints comes back.
		internal static string Type(params string[] lines)
		{
			// Console.Out is swapped for a StringWriter so that what the commands print can be
			// returned.
			TextWriter console = Console.Out;
			StringWriter output = new StringWriter();
			Console.SetOut(output);
			try
			{
				// Run returns true only when the input quits; the lines passed here must never
				// quit.
				Assert.False(Commands.Run(new StringReader(string.Join("\n", lines)), false));
			}
			finally
			{
				// Restored in finally, so a failed assert or a throw in Run does not leave later
				// tests writing into this StringWriter.
				Console.SetOut(console);
			}
			return output.ToString();
		}

		// A tap on what the last `show` listed with that text (the first of its kind).
		internal static string TapShown(string screen, string text)
		{
			string line = screen.Split('\n').First(l => l.Contains(text));
			// Two frames let the tap take effect before the next `show`.
			return Type("tap " + line.Substring(0, line.IndexOf('.')), "frames 2", "show");
		}
	}
}
