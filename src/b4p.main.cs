/*
 * Starts the program and holds the state the other parts share: the controls, the planet table
 * __main_tbltr, and var__main_idx, the row every screen shows. The constructor runs initialize and
 * then __main_app_start, which reads exo.ini, fills the location controls, loads exo.csv and shows
 * the newest planet. Moving to a planet means setting var__main_idx, then calling __main_physparam
 * for the derived values, then __main_drawimage. Numbers pass between methods as text in one fixed
 * culture.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Dbasic.EnhancedControls;

namespace Dbasic {
	/// <summary>
	/// Handler signatures with zero, one or two string arguments, each returning a string.
	/// </summary>
	public delegate string del0();
	public delegate string del1(string a);
	public delegate string del2(string a, string b);

	public partial class b4p {
		public Hashtable htSubs = new Hashtable();
		public Hashtable htControls = new Hashtable();
		public int screenX, screenY;
		public string icon, b4pdir;
		/// <summary>
		/// Used for every number parse and format, so the ini file and the table read the same
		/// under any system locale.
		/// </summary>
		static CultureInfo cul = new CultureInfo("en-US");
		public CEnhancedButton __main_buttupdate;
		public CEnhancedCombo __main_cmbgmew, __main_cmbgmns, __main_cmbtransit;
		public CEnhancedForm __main_frmabout, __main_frmview, __main_frmtransitview, __main_frmexomass, __main_frmdetails, __main_frmlocation, __main_frmpcount, __main_frmexolist, __main_frmexotransit, __main_frmexo;
		public CEnhancedImage __main_imgpc;
		public CEnhancedImageButton __main_labplview, __main_buttexoaphe, __main_buttexosemi, __main_buttexoperi, __main_butttraddsun, __main_labview, __main_labgraph, __main_buttgradii, __main_buttgperiod, __main_buttgsma, __main_buttgmass, __main_labdetails, __main_imagebutton136, __main_imgbuttpcount, __main_imagebutton138, __main_labtrname, __main_butttransitview, __main_butttransitdata, __main_buttswapimage, __main_labgtop, __main_buttexoview, __main_buttview, __main_buttexograph, __main_buttexodata, __main_buttnext, __main_buttprev;
		public CEnhancedLabel __main_lababout, __main_labauwide, __main_labwhich, __main_labfov, __main_label191, __main_label192, __main_label193, __main_label194, __main_labpcount, __main_labe, __main_labnext, __main_label236, __main_label235, __main_prgbar, __main_label225, __main_labupdate;
		public CEnhancedListBox __main_lstb;
		public CEnhancedMenu __main_mnuswitchplanet, __main_mnuswitchstar, __main_mnuswitchunits, __main_mnuselect, __main_mnufile, __main_mnuabout, __main_mnuregister, __main_mnusep1, __main_mnulocation, __main_mnusep2, __main_mnubacklight, __main_mnuminimize, __main_mnusep3, __main_mnuexit, __main_mnudata, __main_mnulistview, __main_mnugraph, __main_mnutransits, __main_mnusep4, __main_mnusavegskyoverlay, __main_mnusavegskyplacemark, __main_mnupcount;
		public CEnhancedNumUpDown __main_numexofov, __main_numlondeg, __main_numlonmin, __main_numlonsec, __main_numlatdeg, __main_numlatmin, __main_numlatsec, __main_numsv;
		public CEnhancedPanel __main_pantrdata, __main_panupdate;
		public CEnhancedTable __main_tbltr;
		public CEnhancedTextBox __main_txtzt;
		public CEnhancedTimer __main_timerreg;
		public NotifyIcon __main_ni;
		/// <summary>
		/// The table row that the main, details, graph and export screens all show.
		/// </summary>
		public int var__main_idx;
		public double var__main_lon, var__main_lat, var__main_zone, var__main_dst;
		public string var__main_counturl;
		public Font var__main_font, var__main_fontbold;
		public double var__main_starradius, var__main_teq, var__main_speed, var__main_gravity, var__main_peri, var__main_aphe;
		public bool var__main_radiusestimated;

		public b4p(string[] args) {
			// The ini, database, key, count and export files are all located beside the program
			// assembly.
			b4pdir = Path.GetDirectoryName(new Uri(typeof(b4p).Assembly.CodeBase).LocalPath);
			initialize();
			__main_app_start();
		}

		[STAThread]
		static void Main(string[] args) {
			// The program runs as long as the main form's message loop does.
			Application.Run(new b4p(args).__main_frmexo);
		}

		// The value of a column of the table in a row as a number; NaN when it is empty.
		double cellvalue(string column, int row) {
			double v;
			// Any text that does not parse as a number, not only empty text, gives NaN.
			return double.TryParse(__main_tbltr.Cell(column, row), NumberStyles.Float, cul, out v) ? v : double.NaN;
		}

		public string __main_app_start() {
			__main_registerpath();
			// Defaults for a missing exo.ini or for keys it lacks.
			var__main_lon = 10;
			var__main_lat = 10;
			var__main_zone = 0;
			var__main_dst = 0;
			var__main_counturl = "http://planetquest.jpl.nasa.gov/count.xml";
			string ini = Path.Combine(b4pdir, "exo.ini");
			if (File.Exists(ini)) {
				foreach (string line in File.ReadAllLines(ini)) {
					// Each line is split at its first '=' only, so a value such as a URL may
					// itself contain '='. Lines without '=' and unknown keys are ignored.
					string[] kv = line.Split(new char[] {'='}, 2);
					if (kv.Length < 2) continue;
					string v = kv[1].Trim();
					switch (kv[0].Trim()) {
						case "lon": var__main_lon = double.Parse(v, cul); break;
						case "lat": var__main_lat = double.Parse(v, cul); break;
						case "zone": var__main_zone = double.Parse(v, cul); break;
						case "dst": var__main_dst = double.Parse(v, cul); break;
						case "counturl": var__main_counturl = v; break;
					}
				}
			}
			// Rounds to whole arcseconds to fill the controls: 8.51 gives 30636 s, shown as 8, 30
			// and 36. The sign goes to the hemisphere combo.
			long s = (long)Math.Round(Math.Abs(var__main_lon) * 3600);
			__main_cmbgmew.SelectedIndex = var__main_lon < 0 ? 1 : 0;
			__main_numlondeg.Value = s / 3600;
			__main_numlonmin.Value = s % 3600 / 60;
			__main_numlonsec.Value = s % 60;
			s = (long)Math.Round(Math.Abs(var__main_lat) * 3600);
			__main_cmbgmns.SelectedIndex = var__main_lat < 0 ? 1 : 0;
			__main_numlatdeg.Value = s / 3600;
			__main_numlatmin.Value = s % 3600 / 60;
			__main_numlatsec.Value = s % 60;
			__main_txtzt.Text = var__main_zone.ToString(cul);
			__main_numsv.Value = (decimal)var__main_dst;
			__main_changefont();
			// The table must be loaded before __main_displaylatestplanet picks a row, and the tray
			// icon must exist before minimize or exit use it.
			__main_loadexodatabase();
			__main_registration();
			__main_ni = new NotifyIcon();
			__main_ni.Icon = __main_frmexo.Icon;
			__main_ni.Text = __main_frmexo.Text;
			__main_ni.Click += delegate { __main_ni_click(); };
			__main_displaylatestplanet();
			__main_frmexo.Show();
			return "";
		}

		public string __main_changefont() {
			var__main_font = new Font(FontFamily.GenericSansSerif, 8);
			var__main_fontbold = new Font(FontFamily.GenericSansSerif, 9, FontStyle.Bold);
			return "";
		}

		public string __main_loadexodatabase() {
			string file = Path.Combine(b4pdir, "exo.csv");
			if (!File.Exists(file)) {
				MessageBox.Show("The planet database " + file + " is missing.", __main_frmexo.Text);
				return "";
			}
			__main_tbltr.LoadCSV(file, ',', true, true);
			return "";
		}

		/// <summary>
		/// Ties go to the last row because of &gt;=. An empty year is NaN and never compares true,
		/// so an empty table, or one with no years, returns -1.
		/// </summary>
		public string __main_getnewdbindex() {
			int best = -1;
			double year = double.MinValue;
			for (int i = 0; i < __main_tbltr.RowCount; i++) {
				if (cellvalue("year", i) >= year) {
					year = cellvalue("year", i);
					best = i;
				}
			}
			return best.ToString(cul);
		}

		public string __main_displaylatestplanet() {
			// A result of -1 falls back to row 0.
			var__main_idx = Math.Max(0, int.Parse(__main_getnewdbindex(), cul));
			__main_physparam();
			__main_drawimage();
			return "";
		}

		public string __main_drawimage() {
			Graphics g = __main_frmexo.graphics;
			g.FillRectangle(Brushes.Black, 0, 20, 240, 228);
			int n = __main_tbltr.RowCount, i = var__main_idx;
			// With an empty table, only the background is cleared.
			if (n == 0) {
				__main_frmexo.Refresh();
				return "";
			}
			Brush orange = new SolidBrush(Color.FromArgb(-32768));
			g.DrawString(__main_tbltr.Cell("name", i), var__main_fontbold, Brushes.White, 5, 24);
			g.DrawString((i + 1) + "/" + n, var__main_font, Brushes.Silver, 190, 26);
			string[] rows = {
				"Star", __main_tbltr.Cell("star", i),
				"Spectral type", __main_tbltr.Cell("sptype", i),
				"Distance", __main_field2lightyears(__main_tbltr.Cell("dist", i), "1") + " ly",
				"Mass", __main_roundvalue(__main_tbltr.Cell("mass", i)) + " MJ",
				"Period", __main_roundvalue(__main_tbltr.Cell("period", i)) + " d",
				"a", __main_roundvalue(__main_tbltr.Cell("sma", i)) + " AU",
				"e", __main_roundvalue(__main_tbltr.Cell("ecc", i)),
				"Discovered", __main_tbltr.Cell("year", i)};
			// Pairs are 14 pixels apart, with labels at x 5 and values at x 90.
			for (int r = 0; r < rows.Length; r += 2) {
				g.DrawString(rows[r], var__main_font, Brushes.White, 5, 44 + r * 7);
				g.DrawString(rows[r + 1], var__main_font, orange, 90, 44 + r * 7);
			}
			// A filled t0 cell marks a planet that has transit data.
			if (__main_tbltr.Cell("t0", i) != "") g.DrawString("transiting", var__main_fontbold, Brushes.Red, 165, 100);
			// The orbit to scale in the box below the facts, the star at a focus.
			double a = cellvalue("sma", i), e = cellvalue("ecc", i);
			if (double.IsNaN(e)) e = 0;
			// b = a·sqrt(1-e²). k is the smaller of the scales that fit a into 110 pixels and b
			// into 45, so a 1 AU circular orbit gets k = 45 and is drawn 90 pixels across. An
			// empty e counts as 0.
			double b = a * Math.Sqrt(1 - e * e), k = Math.Min(110 / a, 45 / b);
			float cx = 120, cy = 197;
			g.DrawEllipse(new Pen(orange), (float)(cx - a * k), (float)(cy - b * k), (float)(2 * a * k), (float)(2 * b * k));
			// The star sits at the focus, a·e·k left of centre. The planet's dot is at the right
			// end of the major axis, a(1+e) from the star, which is its apoastron.
			float sx = (float)(cx - a * e * k);
			g.FillEllipse(new SolidBrush(Color.FromArgb(int.Parse(__main_getspectralcolor(__main_tbltr.Cell("sptype", i)), cul))), sx - 4, cy - 4, 8, 8);
			g.FillEllipse(Brushes.White, (float)(cx + a * k) - 2, cy - 2, 4, 4);
			__main_frmexo.Refresh();
			return "";
		}

		public string __main_buttnext_click() {
			int n = __main_tbltr.RowCount;
			if (n == 0) return "";
			// Past the last row it wraps to 0. Previous adds n before subtracting, so row 0 of 5
			// goes to 4.
			var__main_idx = (var__main_idx + 1) % n;
			__main_physparam();
			__main_drawimage();
			return "";
		}

		public string __main_buttprev_click() {
			int n = __main_tbltr.RowCount;
			if (n == 0) return "";
			var__main_idx = (var__main_idx + n - 1) % n;
			__main_physparam();
			__main_drawimage();
			return "";
		}

		public string __main_roundvalue(string x) {
			double v;
			// Unparsable, NaN or infinite text gives "-".
			if (!double.TryParse(x, NumberStyles.Float, cul, out v) || double.IsNaN(v) || double.IsInfinity(v)) return "-";
			if (v == 0) return "0";
			// Keeps three significant digits: digits = 2 - floor(log10|v|). For 0.04567 digits is
			// 4, giving 0.0457. For 12345 digits is -2, which rounds to 12300 through m = 100. 15
			// is the most places Math.Round takes.
			int digits = 2 - (int)Math.Floor(Math.Log10(Math.Abs(v)));
			if (digits >= 0) return Math.Round(v, Math.Min(digits, 15)).ToString(cul);
			double m = Math.Pow(10, -digits);
			return (Math.Round(v / m) * m).ToString(cul);
		}

		public string __main_getspectralcolor(string sptype) {
			Color c = Color.Yellow;
			// Picks a colour by the first letter of the type. G, other letters and empty text stay
			// yellow. The colour is returned as its ARGB integer in text, and callers parse it
			// back.
			switch (sptype == "" ? ' ' : char.ToUpper(sptype[0])) {
				case 'O': c = Color.Blue; break;
				case 'B': c = Color.LightBlue; break;
				case 'A': c = Color.White; break;
				case 'F': c = Color.LightYellow; break;
				case 'K': c = Color.Orange; break;
				case 'M': c = Color.OrangeRed; break;
			}
			return c.ToArgb().ToString(cul);
		}

		public string __main_field2lightyears(string parsec, string decimals) {
			double pc;
			if (!double.TryParse(parsec, NumberStyles.Float, cul, out pc)) return "-";
			// Multiplies by 3.2616 light years per parsec and rounds to the given number of
			// places: "10" with "1" gives 32.6.
			return Math.Round(pc * 3.2616, int.Parse(decimals, cul)).ToString(cul);
		}

		public string __main_physparam() {
			// The order matters, because __main_equilibrium uses the star radius set just before
			// it. An empty eccentricity counts as 0, but an empty sma leaves periastron and
			// apoastron at NaN.
			if (__main_tbltr.RowCount == 0) return "";
			__main_computestarradius();
			__main_equilibrium();
			__main_orbitgravity();
			double a = cellvalue("sma", var__main_idx), e = cellvalue("ecc", var__main_idx);
			if (double.IsNaN(e)) e = 0;
			var__main_peri = a * (1 - e);
			var__main_aphe = a * (1 + e);
			return "";
		}

		public string __main_computestarradius() {
			var__main_starradius = cellvalue("sradius", var__main_idx);
			var__main_radiusestimated = double.IsNaN(var__main_starradius);
			// Without a catalogued radius, the radius is mass to the power 0.8, so 1.5 Msun gives
			// about 1.38 Rsun.
			if (var__main_radiusestimated) var__main_starradius = Math.Pow(cellvalue("smass", var__main_idx), 0.8);
			return double.IsNaN(var__main_starradius) ? "" : var__main_starradius.ToString(cul);
		}

		public string __main_equilibrium() {
			double teff = cellvalue("teff", var__main_idx), a = cellvalue("sma", var__main_idx);
			// Teq = Teff·sqrt(R/2a)·(1-0.3)^¼, where 0.00465047 converts solar radii to AU so R
			// and a share a unit. Teff 5800 K, 1 Rsun and 0.05 AU give about 1144 K.
			var__main_teq = teff * Math.Sqrt(var__main_starradius * 0.00465047 / (2 * a)) * Math.Pow(1 - 0.3, 0.25);
			return double.IsNaN(var__main_teq) ? "" : var__main_teq.ToString(cul);
		}

		public string __main_orbitgravity() {
			double a = cellvalue("sma", var__main_idx), p = cellvalue("period", var__main_idx);
			double m = cellvalue("mass", var__main_idx), r = cellvalue("radius", var__main_idx);
			// Circular speed is 2πa/P, with a in km and P in seconds: 0.05 AU in 3 days gives
			// about 181 km/s.
			var__main_speed = 2 * Math.PI * a * 149597870.7 / (p * 86400);
			// Scales 24.79 m/s² by M/R² in Jupiter units, then divides by 9.81 for Earth g; 2 MJ
			// and 1.2 RJ give about 3.5 g.
			var__main_gravity = 24.79 * m / (r * r) / 9.81;
			return double.IsNaN(var__main_gravity) ? "" : var__main_gravity.ToString(cul);
		}
	}
}
