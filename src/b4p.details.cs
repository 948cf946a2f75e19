/*
 * Draws the details and histogram screens for the planet at var__main_idx. The menu handlers set
 * var__main_page and call one of three show methods. Each show method turns table cells and
 * derived values into label and value pairs and passes them to drawdetails. Coordinate helpers
 * convert between sexagesimal text and decimal degrees. The graph buttons all go through
 * drawgraph, which bins log10 of a column into var__main_bins and paints the bars on the graph
 * form.
 */
using System;
using System.Drawing;
using System.Globalization;

namespace Dbasic {
	public partial class b4p {
		/// <summary>
		/// The page that __main_buttexodata_click redraws: "star" and "units" pick those pages, and
		/// any other value picks the planet page.
		/// </summary>
		public string var__main_page = "planet";
		/// <summary>
		/// Bar counts from the last drawgraph call; each call replaces the array with a new one.
		/// </summary>
		public int[] var__main_bins = new int[10];

		/// <summary>
		/// Shows the details form and redraws the page last chosen from the menu.
		/// </summary>
		public string __main_buttexodata_click() {
			__main_frmdetails.Show();
			if (var__main_page == "star") return __main_showstardata();
			if (var__main_page == "units") return __main_showunitsdata();
			return __main_showplanetdata();
		}

		public string __main_mnuswitchplanet_click() {
			var__main_page = "planet";
			return __main_showplanetdata();
		}

		public string __main_mnuswitchstar_click() {
			var__main_page = "star";
			return __main_showstardata();
		}

		public string __main_mnuswitchunits_click() {
			var__main_page = "units";
			return __main_showunitsdata();
		}

		// Draws a details page: a title, then label and value pairs.
		void drawdetails(string title, string[] rows) {
			// rows must have an even length, each label followed by its value. The pair starting
			// at index r is drawn at y = 44 + r*8, so pairs are 16 pixels apart; the seventh pair
			// (r = 12) sits at y = 140.
			Graphics g = __main_frmdetails.graphics;
			g.FillRectangle(Brushes.Black, 0, 20, 240, 248);
			g.DrawString(title, var__main_fontbold, Brushes.White, 5, 24);
			Brush orange = new SolidBrush(Color.FromArgb(-32768));
			for (int r = 0; r < rows.Length; r += 2) {
				g.DrawString(rows[r], var__main_font, Brushes.Silver, 5, 44 + r * 8);
				g.DrawString(rows[r + 1], var__main_font, orange, 105, 44 + r * 8);
			}
			__main_frmdetails.Refresh();
		}

		/// <summary>
		/// Formats a computed double in the fixed culture, then applies the same
		/// three-significant-digit rounding used for table cells, so NaN and infinity show as "-".
		/// </summary>
		string number(double v) {
			return __main_roundvalue(v.ToString(cul));
		}

		/// <summary>
		/// Mass, radius and the other cells are rounded from their text, but periastron, apoastron,
		/// temperature, speed and gravity come from fields set by __main_physparam, so that must
		/// have run for the same var__main_idx.
		/// </summary>
		public string __main_showplanetdata() {
			int i = var__main_idx;
			drawdetails(__main_tbltr.Cell("name", i), new string[] {
				"Mass", __main_roundvalue(__main_tbltr.Cell("mass", i)) + " MJ",
				"Radius", __main_roundvalue(__main_tbltr.Cell("radius", i)) + " RJ",
				"Period", __main_roundvalue(__main_tbltr.Cell("period", i)) + " d",
				"Semi-major axis", __main_roundvalue(__main_tbltr.Cell("sma", i)) + " AU",
				"Eccentricity", __main_roundvalue(__main_tbltr.Cell("ecc", i)),
				"Periastron", number(var__main_peri) + " AU",
				"Apoastron", number(var__main_aphe) + " AU",
				"Equilibrium temp.", number(var__main_teq) + " K",
				"Orbital speed", number(var__main_speed) + " km/s",
				"Surface gravity", number(var__main_gravity) + " g",
				"Discovered", __main_tbltr.Cell("year", i),
				"Transit duration", __main_min2time(__main_tbltr.Cell("duration", i))});
			return "";
		}

		public string __main_showstardata() {
			int i = var__main_idx;
			// An empty or unreadable coordinate comes back as "" and is shown as "-", so
			// __main_degreera and __main_degreede only get numbers to parse.
			string ra = __main_sexagesimal2decimal(__main_tbltr.Cell("ra", i), "h"), de = __main_sexagesimal2decimal(__main_tbltr.Cell("dec", i), "d");
			// The item with an empty label puts the light-year distance on a second line under the
			// parsec value; "(est.)" marks a star radius that __main_computestarradius derived
			// from the mass.
			drawdetails(__main_tbltr.Cell("star", i), new string[] {
				"RA", ra == "" ? "-" : __main_degreera(ra),
				"Dec", de == "" ? "-" : __main_degreede(de),
				"Distance", __main_roundvalue(__main_tbltr.Cell("dist", i)) + " pc",
				"", __main_field2lightyears(__main_tbltr.Cell("dist", i), "1") + " ly",
				"Spectral type", __main_tbltr.Cell("sptype", i) == "" ? "-" : __main_tbltr.Cell("sptype", i),
				"V magnitude", __main_roundvalue(__main_tbltr.Cell("vmag", i)),
				"Mass", __main_roundvalue(__main_tbltr.Cell("smass", i)) + " Msun",
				"Radius", number(var__main_starradius) + " Rsun" + (var__main_radiusestimated ? " (est.)" : ""),
				"Temperature", __main_roundvalue(__main_tbltr.Cell("teff", i)) + " K"});
			return "";
		}

		public string __main_showunitsdata() {
			int i = var__main_idx;
			// Empty cells read as NaN, and NaN carries through every product below, so number()
			// shows "-" for it.
			double m = cellvalue("mass", i), r = cellvalue("radius", i);
			// Fixed factors convert Jupiter units, AU, days and parsecs; for example 2 MJ times
			// 317.83 is 635.66 Earth masses, which rounds to 636.
			drawdetails(__main_tbltr.Cell("name", i) + " in other units", new string[] {
				"Mass", number(m * 317.83) + " Earth masses",
				"", number(m * 1.898e27) + " kg",
				"Radius", number(r * 71492) + " km",
				"", number(r * 11.21) + " Earth radii",
				"Semi-major axis", number(cellvalue("sma", i) * 149.598) + " million km",
				"Period", number(cellvalue("period", i) / 365.25) + " years",
				"Distance", number(cellvalue("dist", i) * 3.0857e13) + " km"});
			return "";
		}

		/// <summary>
		/// Divides degrees by 15 to get hours, rounds to whole seconds and wraps at 86400, so 360
		/// degrees shows as 00 00 00. Example: 83.633 degrees gives 20071.92 s, rounded to 20072,
		/// shown as 05 34 32.
		/// </summary>
		public string __main_degreera(string deg) {
			long s = (long)Math.Round(double.Parse(deg, cul) / 15 * 3600) % 86400;
			return string.Format("{0:00} {1:00} {2:00}", s / 3600, s % 3600 / 60, s % 60);
		}

		/// <summary>
		/// The sign comes from the value before rounding, and only the absolute value is split, so
		/// -0.5 shows as -00 30 00 and keeps its minus.
		/// </summary>
		public string __main_degreede(string deg) {
			double d = double.Parse(deg, cul);
			long s = (long)Math.Round(Math.Abs(d) * 3600);
			return string.Format("{0}{1:00} {2:00} {3:00}", d < 0 ? "-" : "+", s / 3600, s % 3600 / 60, s % 60);
		}

		public string __main_sexagesimal2decimal(string text, string unit) {
			// Parts are split on spaces, and each later part is divided by a further power of 60.
			// Example: "5 34 32" with unit "h" gives 5 + 34/60 + 32/3600 = 5.5756 hours, which
			// times 15 is 83.633 degrees.
			string[] p = text.Trim().Split(new char[] {' '}, StringSplitOptions.RemoveEmptyEntries);
			double v = 0, x;
			for (int k = 0; k < p.Length; k++) {
				// If any part is not a number, the whole result is "".
				if (!double.TryParse(p[k], NumberStyles.Float, cul, out x)) return "";
				// Absolute values are summed and the sign is applied once at the end, so "-12 30"
				// is -12.5 and not -11.5, and "-0 30" is -0.5.
				v += Math.Abs(x) / Math.Pow(60, k);
			}
			// Blank text leaves no parts and also gives "".
			if (p.Length == 0) return "";
			if (p[0].StartsWith("-")) v = -v;
			return (unit == "h" ? v * 15 : v).ToString(cul);
		}

		/// <summary>
		/// Shows the graph form and opens it on the mass histogram.
		/// </summary>
		public string __main_buttexograph_click() {
			__main_frmexomass.Show();
			return __main_buttgmass_click();
		}

		public string __main_mnugraph_click() {
			return __main_buttexograph_click();
		}

		public string __main_buttgmass_click() {
			drawgraph("mass", "Mass (MJ)");
			return "";
		}

		public string __main_buttgsma_click() {
			drawgraph("sma", "Semi-major axis (AU)");
			return "";
		}

		public string __main_buttgperiod_click() {
			drawgraph("period", "Period (days)");
			return "";
		}

		public string __main_buttgradii_click() {
			drawgraph("radius", "Radius (RJ)");
			return "";
		}

		// The histogram of log10 of a column over the planets that have it, in ten bins from the
		// smallest to the largest value; the current planet's bin in red.
		void drawgraph(string column, string title) {
			__main_labgraph.Text = title;
			__main_labgraph.Invalidate();
			// In the first pass, empty cells and negative values give NaN, and zero gives negative
			// infinity, which is turned into NaN. All of these are left out of min, max and count.
			double min = double.MaxValue, max = double.MinValue;
			double[] v = new double[__main_tbltr.RowCount];
			int count = 0;
			for (int i = 0; i < v.Length; i++) {
				v[i] = Math.Log10(cellvalue(column, i));
				if (double.IsInfinity(v[i])) v[i] = double.NaN;
				if (double.IsNaN(v[i])) continue;
				min = Math.Min(min, v[i]);
				max = Math.Max(max, v[i]);
				count++;
			}
			var__main_bins = new int[10];
			int mine = -1;
			for (int i = 0; i < v.Length; i++) {
				if (double.IsNaN(v[i])) continue;
				// Bins are equal slices of the log range. With min 0 and max 2, a value of 1.5
				// lands in bin 7. The maximum itself would compute as 10 and is clamped to 9. When
				// all values are equal, every one goes into bin 0.
				int bin = max > min ? Math.Min(9, (int)((v[i] - min) / (max - min) * 10)) : 0;
				var__main_bins[bin]++;
				// mine stays -1 when the current planet has no value in this column, and then no
				// bar is red.
				if (i == var__main_idx) mine = bin;
			}
			Graphics g = __main_frmexomass.graphics;
			g.FillRectangle(Brushes.Black, 0, 20, 240, 228);
			g.DrawString(count + " planets, log scale", var__main_font, Brushes.White, 5, 24);
			// top starts at 1 so that an empty histogram does not divide by zero. Heights scale so
			// the tallest bar is 170 pixels.
			int top = 1;
			foreach (int n in var__main_bins) top = Math.Max(top, n);
			Brush orange = new SolidBrush(Color.FromArgb(-32768));
			for (int b = 0; b < 10; b++) {
				int h = var__main_bins[b] * 170 / top;
				g.FillRectangle(b == mine ? Brushes.Red : orange, 12 + b * 22, 215 - h, 20, h);
			}
			g.DrawLine(Pens.Silver, 10, 216, 232, 216);
			// The axis ends are labelled in linear units. They are skipped when no planet has a
			// value, because min and max would still hold their starting extremes.
			if (count > 0) {
				g.DrawString(number(Math.Pow(10, min)), var__main_font, Brushes.White, 5, 222);
				string right = number(Math.Pow(10, max));
				g.DrawString(right, var__main_font, Brushes.White, 235 - g.MeasureString(right, var__main_font).Width, 222);
			}
			__main_frmexomass.Refresh();
		}
	}
}
