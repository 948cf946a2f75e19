/*
 * Handles the About box, registration, the backlight and the tray icon. __main_registration
 * compares the second line of exo.key with a code derived from the name on its first line and sets
 * var__main_registered. While the copy is unregistered, timerreg keeps reopening the About box.
 * Minimize hides the main form behind the tray icon, and clicking the icon shows the form again.
 */
using System.IO;
using System.Windows.Forms;
using Dbasic.EnhancedControls;
using Microsoft.VisualBasic;

namespace Dbasic {
	public partial class b4p {
		public string var__main_keyfile, var__main_regname = "";
		public bool var__main_registered;

		public string __main_mnuabout_click() {
			// A result of -1 means no row has a year, and the latest discovery is shown as "-".
			int latest = int.Parse(__main_getnewdbindex(), cul);
			__main_lababout.Text = __main_frmexo.Text + " " + __main_labgtop.Text + "\n\n"
				+ "Planets in the database: " + __main_tbltr.RowCount + "\n"
				+ "Latest discovery: " + (latest < 0 ? "-" : __main_tbltr.Cell("name", latest) + " (" + __main_tbltr.Cell("year", latest) + ")") + "\n\n"
				+ (var__main_registered ? "Registered to " + var__main_regname : "Unregistered copy: Program > Registration");
			__main_frmabout.Show();
			return "";
		}

		public string __main_registerpath() {
			var__main_keyfile = Path.Combine(b4pdir, "exo.key");
			return var__main_keyfile;
		}

		// The copy is registered when exo.key holds a name and the check code computed from it.
		public string __main_registration() {
			var__main_registered = false;
			var__main_regname = "";
			if (File.Exists(var__main_keyfile)) {
				string[] lines = File.ReadAllLines(var__main_keyfile);
				if (lines.Length >= 2 && lines[0].Trim() != "") {
					// The name is trimmed and upper-cased before hashing, so case and surrounding
					// spaces do not change the expected code. The key's second line is compared as
					// trimmed text against at least six uppercase hex digits.
					long code = 7919;
					foreach (char c in lines[0].Trim().ToUpperInvariant()) code = (code * 131 + c) % 99999989;
					var__main_registered = lines[1].Trim() == (code ^ 0x2F5A3C).ToString("X6", cul);
					if (var__main_registered) var__main_regname = lines[0].Trim();
				}
			}
			// The reminder timer runs only while the copy is unregistered.
			__main_timerreg.Enabled = !var__main_registered;
			return var__main_registered ? "1" : "0";
		}

		public string __main_mnuregister_click() {
			string name = Interaction.InputBox("Name", __main_frmexo.Text, "", -1, -1).Trim();
			if (name == "") {
				MessageBox.Show("Please enter a name.", __main_frmexo.Text);
				return "";
			}
			string key = Interaction.InputBox("Key for " + name, __main_frmexo.Text, "", -1, -1).Trim();
			// The pair is written to exo.key before it is checked, so a wrong key also replaces
			// the file.
			File.WriteAllLines(var__main_keyfile, new string[] {name, key});
			__main_registration();
			MessageBox.Show(var__main_registered ? "Registered to " + name + ". Thank you." : "The key does not fit the name: the copy stays unregistered.", __main_frmexo.Text);
			return "";
		}

		public string __main_timerreg_tick() {
			if (!var__main_registered) __main_mnuabout_click();
			return "";
		}

		public string __main_mnubacklight_click() {
			__main_mnubacklight.Checked = !__main_mnubacklight.Checked;
			// The menu check mark and the backlight state are switched together.
			Backlight.On = __main_mnubacklight.Checked;
			return "";
		}

		public string __main_mnuminimize_click() {
			__main_frmexo.Hide();
			__main_ni.Visible = true;
			return "";
		}

		public string __main_ni_click() {
			__main_ni.Visible = false;
			__main_frmexo.Show();
			return "";
		}
	}
}
