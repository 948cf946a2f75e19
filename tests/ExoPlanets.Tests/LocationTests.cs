/*
 * Checks the observer location: values taken from the location form when it closes, saved to
 * exo.ini and read back at the next start, a time zone that does not parse, and Exit or closing
 * the main form saving settings and ending the message loop.
 */
using System;
using System.IO;
using Thread = System.Threading.Thread;
using System.Windows.Forms;
using Dbasic;
using Dbasic.EnhancedControls;
using Xunit;

namespace ExoPlanets.Tests {
	public class LocationTests : App {
		[Fact]
		public void LocationIsTakenOnCloseSavedAndReadBackAtStart() {
			b4p b = Start();
			CEnhancedForm location = Ctl<CEnhancedForm>(b, "frmlocation");
			Assert.Equal(Ctl<CEnhancedForm>(b, "frmexo").Text, location.Text);
			Ctl<CEnhancedMenu>(b, "mnulocation").PerformClick();
			Assert.True(location.Visible);
			// A clean start, with no exo.ini, gives longitude 10 degrees.
			Assert.Equal(10m, Ctl<CEnhancedNumUpDown>(b, "numlondeg").Value);
			// East/west index 1 makes the longitude negative: 5° 30′ becomes -5.5.
			Ctl<CEnhancedCombo>(b, "cmbgmew").SelectedIndex = 1;
			Ctl<CEnhancedNumUpDown>(b, "numlondeg").Value = 5;
			Ctl<CEnhancedNumUpDown>(b, "numlonmin").Value = 30;
			// North/south index 1 makes the latitude negative: 33 + 36/3600 = 33.01 becomes
			// -33.01.
			Ctl<CEnhancedCombo>(b, "cmbgmns").SelectedIndex = 1;
			Ctl<CEnhancedNumUpDown>(b, "numlatdeg").Value = 33;
			Ctl<CEnhancedNumUpDown>(b, "numlatsec").Value = 36;
			Ctl<CEnhancedTextBox>(b, "txtzt").Text = "-3.5";
			Ctl<CEnhancedNumUpDown>(b, "numsv").Value = 1;
			location.Close();
			Assert.False(location.Visible);
			Assert.Equal(-5.5, b.var__main_lon, 9);
			Assert.Equal(-33.01, b.var__main_lat, 9);
			Assert.True(File.Exists(Path.Combine(dir, "exo.ini")));

			// A second program in the same folder reads the saved exo.ini back into both the
			// variables and the controls.
			b4p again = Start();
			Assert.Equal(-5.5, again.var__main_lon, 9);
			Assert.Equal(-33.01, again.var__main_lat, 9);
			Assert.Equal(-3.5, again.var__main_zone);
			Assert.Equal(1, again.var__main_dst);
			Assert.Equal(1, Ctl<CEnhancedCombo>(again, "cmbgmew").SelectedIndex);
			Assert.Equal(30m, Ctl<CEnhancedNumUpDown>(again, "numlonmin").Value);
			Assert.Equal(36m, Ctl<CEnhancedNumUpDown>(again, "numlatsec").Value);
			Assert.Equal("-3.5", Ctl<CEnhancedTextBox>(again, "txtzt").Text);
		}

		[Fact]
		public void TimeZoneThatIsNotANumberGivesAMessageAndZoneZero() {
			b4p b = Start();
			Ctl<CEnhancedTextBox>(b, "txtzt").Text = "nine";
			// Exactly one message box is shown and answered.
			Assert.Equal(1, Answer(() => Sub(b, "gettimezone")));
			Assert.Equal(0, b.var__main_zone);
			Assert.Equal("0", Ctl<CEnhancedTextBox>(b, "txtzt").Text);
		}

		// Runs the program's message loop as Main does, on a thread of its own, with one action done
		// from inside it; true when the program ends.
		static bool Ends(Action<b4p> action) {
			// Application.Run blocks, so the loop gets its own thread; the timer is created on
			// that thread so that its Tick runs inside that loop.
			Thread thread = new Thread(() => {
				b4p b = Start();
				Timer timer = new Timer();
				timer.Interval = 100;
				timer.Tick += delegate {
					// Stopped first so the action runs only once.
					timer.Stop();
					action(b);
				};
				timer.Start();
				Application.Run(Ctl<CEnhancedForm>(b, "frmexo"));
			});
			thread.Start();
			// False when the loop has not ended within 20 seconds.
			return thread.Join(20000);
		}

		[Fact]
		public void ExitAndClosingTheMainFormSaveTheSettingsAndEnd() {
			string ini = Path.Combine(dir, "exo.ini");
			Assert.True(Ends(b => {
				b.var__main_lat = 48.25;
				Ctl<CEnhancedMenu>(b, "mnuexit").PerformClick();
			}));
			Assert.Contains("lat=48.25", File.ReadAllLines(ini));
			// Deleted so the next check proves that closing writes the file again.
			File.Delete(ini);
			Assert.True(Ends(b => Ctl<CEnhancedForm>(b, "frmexo").Close()));
			Assert.Contains("lon=10", File.ReadAllLines(ini));
		}
	}
}
