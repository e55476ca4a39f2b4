using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace CrazyTower.Tests
{
	// Player's commands: the device's input and display, typed on its standard input.
	public class PlayerTests
	{
		// The back key opens the quit popup; a tap by the number that `show` lists closes it; a tap by path opens the menu.
		[Fact]
		public void TypedCommandsReachWhatTheScreenShows()
		{
			PatchTests.StartAtTheTower();
			TutorialManager.Finish("t_FinishBusiness");
			string screen = Type("key Escape", "frames 5", "show");
			Assert.Contains(LanguageLibrary.GetText("QuitApplicationMsg"), screen);
			string back = screen.Split('\n').First(l => l.Contains("/PopUpMenu/Base/Button/BackButton"));

			Type("tap " + back.Substring(0, back.IndexOf('.')), "frames 5");
			Assert.True(UIController.Instance.popup.IsHidden);
			Assert.False(Application.Quitting);

			Type("tap /UIController/MenuBar/MenuButton", "frames 10");
			Assert.Equal("MainMenuPanel", UIController.Instance.CurrentPanel);
		}

		// The lines go through Player's reader; what it prints comes back.
		internal static string Type(params string[] lines)
		{
			TextWriter console = Console.Out;
			StringWriter output = new StringWriter();
			Console.SetOut(output);
			try
			{
				Assert.False(Commands.Run(new StringReader(string.Join("\n", lines)), false));
			}
			finally
			{
				Console.SetOut(console);
			}
			return output.ToString();
		}

		// A tap on what the last `show` listed with that text (the first of its kind).
		internal static string TapShown(string screen, string text)
		{
			string line = screen.Split('\n').First(l => l.Contains(text));
			return Type("tap " + line.Substring(0, line.IndexOf('.')), "frames 2", "show");
		}
	}
}
