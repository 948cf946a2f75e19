/*
 * Handles the location form and shutdown. Closing the form reads longitude, latitude, time zone
 * and daylight offset from its controls into the shared fields, then writes them to exo.ini, which
 * __main_app_start reads at start. Both exit paths save that file before ending the message loop.
 */
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace Dbasic {
	public partial class b4p {
		public string __main_mnulocation_click() {
			__main_frmlocation.Show();
			return "";
		}

		public string __main_frmlocation_close() {
			__main_computelocation();
			__main_gettimezone();
			__main_saveinifile();
			return "";
		}

		public string __main_computelocation() {
			// Degrees, minutes and seconds are joined with spaces so __main_sexagesimal2decimal
			// sums them; 8 30 36 becomes 8.51. The second entry of each combo makes the value
			// negative.
			var__main_lon = double.Parse(__main_sexagesimal2decimal(__main_numlondeg.Value.ToString(cul) + " " + __main_numlonmin.Value.ToString(cul) + " " + __main_numlonsec.Value.ToString(cul), "d"), cul);
			if (__main_cmbgmew.SelectedIndex == 1) var__main_lon = -var__main_lon;
			var__main_lat = double.Parse(__main_sexagesimal2decimal(__main_numlatdeg.Value.ToString(cul) + " " + __main_numlatmin.Value.ToString(cul) + " " + __main_numlatsec.Value.ToString(cul), "d"), cul);
			if (__main_cmbgmns.SelectedIndex == 1) var__main_lat = -var__main_lat;
			return "";
		}

		public string __main_gettimezone() {
			// On text that is not a number, the zone is reset to 0 in both the field and the text
			// box, so the ini file gets 0. The return value is the total offset from UT in hours.
			if (!double.TryParse(__main_txtzt.Text, NumberStyles.Float, cul, out var__main_zone)) {
				MessageBox.Show("The time zone \"" + __main_txtzt.Text + "\" is not a number: 0 is used.", __main_frmlocation.Text);
				var__main_zone = 0;
				__main_txtzt.Text = "0";
			}
			var__main_dst = (double)__main_numsv.Value;
			return (var__main_zone + var__main_dst).ToString(cul);
		}

		public string __main_saveinifile() {
			File.WriteAllLines(Path.Combine(b4pdir, "exo.ini"), new string[] {
				"lon=" + var__main_lon.ToString(cul),
				"lat=" + var__main_lat.ToString(cul),
				"zone=" + var__main_zone.ToString(cul),
				"dst=" + var__main_dst.ToString(cul),
				"counturl=" + var__main_counturl});
			return "";
		}

		public string __main_exitprogram() {
			__main_saveinifile();
			// The tray icon is hidden before the message loop ends.
			__main_ni.Visible = false;
			Application.ExitThread();
			return "";
		}

		public string __main_mnuexit_click() {
			return __main_exitprogram();
		}

		public string __main_frmexo_close() {
			return __main_exitprogram();
		}
	}
}
