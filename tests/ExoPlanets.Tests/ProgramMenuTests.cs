/*
 * Drives the program's menu, timer and tray handlers on a freshly started instance per test, then
 * checks the forms, labels, key file and flags those handlers leave behind. Each test calls Start
 * first and then reaches controls and handlers by their lowercase names.
 */
using System.IO;
using Dbasic;
using Dbasic.EnhancedControls;
using Xunit;

namespace ExoPlanets.Tests {
	public class ProgramMenuTests : App {
		[Fact]
		public void AboutShowsTheDatabaseAndTheRegistrationState() {
			b4p b = Start();
			Ctl<CEnhancedMenu>(b, "mnuabout").PerformClick();
			Assert.True(Ctl<CEnhancedForm>(b, "frmabout").Visible);
			string text = Ctl<CEnhancedLabel>(b, "lababout").Text;
			// The count of 19 matches the number of rows the table view lists.
			Assert.Contains("Planets in the database: 19", text);
			Assert.Contains("Latest discovery: CoRoT-7 b (2009)", text);
			Assert.Contains("Unregistered copy", text);
		}

		[Fact]
		public void UnregisteredCopyIsRemindedAndRefusesAWrongKeyOrNoName() {
			b4p b = Start();
			Assert.False(b.var__main_registered);
			Assert.True(Ctl<CEnhancedTimer>(b, "timerreg").Enabled);
			Sub(b, "timerreg_tick");
			Assert.True(Ctl<CEnhancedForm>(b, "frmabout").Visible);
			// An empty name gives answer 2 and stops before any key file is written.
			Assert.Equal(2, Answer(() => Sub(b, "mnuregister_click"), ""));
			Assert.False(File.Exists(Path.Combine(dir, "exo.key")));
			// Once a name and key are given, the pair is saved as two lines. Even so, the flag,
			// the reminder timer and registration all stay unregistered.
			Assert.Equal(3, Answer(() => Sub(b, "mnuregister_click"), "Tester", "0123AB"));
			Assert.Equal(new[] {"Tester", "0123AB"}, File.ReadAllLines(Path.Combine(dir, "exo.key")));
			Assert.False(b.var__main_registered);
			Assert.True(Ctl<CEnhancedTimer>(b, "timerreg").Enabled);
			Assert.Equal("0", Sub(b, "registration"));
		}

		[Fact]
		public void BacklightMenuTogglesTheBacklight() {
			b4p b = Start();
			CEnhancedMenu menu = Ctl<CEnhancedMenu>(b, "mnubacklight");
			menu.PerformClick();
			Assert.True(menu.Checked);
			Assert.True(Backlight.On);
			menu.PerformClick();
			Assert.False(menu.Checked);
			Assert.False(Backlight.On);
		}

		[Fact]
		public void MinimizeToTheTrayAndBack() {
			b4p b = Start();
			CEnhancedForm main = Ctl<CEnhancedForm>(b, "frmexo");
			Ctl<CEnhancedMenu>(b, "mnuminimize").PerformClick();
			Assert.False(main.Visible);
			// The tray icon and the main form take turns being visible: minimizing shows the icon,
			// and clicking the icon hides it again.
			Assert.True(b.__main_ni.Visible);
			Sub(b, "ni_click");
			Assert.True(main.Visible);
			Assert.False(b.__main_ni.Visible);
		}
	}
}
