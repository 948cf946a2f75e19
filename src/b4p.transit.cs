/*
 * Predicts transits and draws transit views. Choosing a planet sets var__main_trrow.
 * __main_caltransitephem then steps from t0 by whole periods to the next mid-transit after now and
 * shifts it from heliocentric to geocentric Julian date using the sun's position. It fills the
 * labels with times, depth and the star's altitude at the user's place, while
 * __main_caltransitephemlist lists the next ten. setradec, __main_hjd2jd, __main_sunposition and
 * __main_addaltitude read and overwrite shared fields, so their order matters. Angles pass between
 * helpers as round-trip "R" text in degrees.
 */
using System;
using System.Drawing;
using System.Globalization;

namespace Dbasic {
	public partial class b4p {
		/// <summary>
		/// Multiply degrees by this to get radians.
		/// </summary>
		const double rad = Math.PI / 180;
		public int var__main_trrow;
		public double var__main_jd, var__main_hjd, var__main_trjd, var__main_depth, var__main_trscale;
		public double var__main_sunlon, var__main_sundist, var__main_sunra, var__main_sundec;
		public double var__main_ra, var__main_dec, var__main_ha, var__main_alt;

		// The Julian date (UT) of now, from the local time of the location settings.
		double jdnow() {
			// Subtracting (zone + DST)/24 turns local time into UT; zone 1 with DST 1 subtracts
			// 1/12 day.
			return double.Parse(__main_juliandate(DateTime.Now.Ticks.ToString(cul)), cul) - (var__main_zone + var__main_dst) / 24;
		}

		// The star of a row becomes the object of hjd2jd and addaltitude.
		void setradec(int row) {
			var__main_ra = double.Parse(__main_sexagesimal2decimal(__main_tbltr.Cell("ra", row), "h"), cul);
			var__main_dec = double.Parse(__main_sexagesimal2decimal(__main_tbltr.Cell("dec", row), "d"), cul);
		}

		public string __main_mnutransits_click() {
			// Only rows with a t0 are listed. sel is the current planet's place in the combo, or 0
			// when it has no transit data.
			__main_cmbtransit.Items.Clear();
			int sel = 0;
			for (int i = 0; i < __main_tbltr.RowCount; i++) {
				if (__main_tbltr.Cell("t0", i) == "") continue;
				if (i == var__main_idx) sel = __main_cmbtransit.Items.Count;
				__main_cmbtransit.Items.Add(__main_tbltr.Cell("name", i));
			}
			__main_frmexotransit.Show();
			__main_cmbtransit.SelectedIndex = sel;
			return "";
		}

		public string __main_cmbtransit_selectionchanged(string index, string item) {
			for (int i = 0; i < __main_tbltr.RowCount; i++) {
				// The row is found by name. With duplicate names the last match wins, and an
				// unmatched name keeps the previous row.
				if (__main_tbltr.Cell("name", i) == item) var__main_trrow = i;
			}
			string row = var__main_trrow.ToString(cul);
			__main_caltransitephem(row, jdnow().ToString(cul));
			__main_caltransitephemlist(row, "10");
			// If the light curve is showing, it is redrawn for the new planet.
			if (!__main_pantrdata.Visible) __main_buttswapimage_click();
			return "";
		}

		public string __main_caltransitephem(string planetrow, string fromjd) {
			int row = int.Parse(planetrow, cul);
			double jd = double.Parse(fromjd, cul), t0 = cellvalue("t0", row), p = cellvalue("period", row);
			setradec(row);
			// Adds the whole number of periods that reaches jd or later. With t0 2454000.0, P 3.5
			// and jd 2454010.2, ceil(2.914) = 3 gives 2454010.5.
			var__main_hjd = t0 + Math.Ceiling((jd - t0) / p) * p;
			var__main_trjd = double.Parse(__main_hjd2jd(), cul);
			// Depth is (Rp/R*)², where 0.10045 converts Jupiter radii to solar radii; 1 RJ across
			// a 1 Rsun star gives about 1.0 %.
			var__main_depth = Math.Pow(cellvalue("radius", row) * 0.10045 / cellvalue("sradius", row), 2);
			string zone = (var__main_zone + var__main_dst).ToString(cul);
			// Duration in minutes over 2880 gives half the duration in days.
			double half = cellvalue("duration", row) / 2880;
			string alt = __main_addaltitude(var__main_trjd.ToString(cul));
			__main_labnext.Text = "Next Transit " + __main_jddatetime(var__main_trjd.ToString(cul), zone);
			// Substring(11) keeps only the "HH:mm" part of "yyyy/MM/dd HH:mm".
			__main_labe.Text = "Duration " + __main_min2time(__main_tbltr.Cell("duration", row)) + "   Depth " + number(var__main_depth * 100) + " %\n"
				+ "Ingress " + __main_jddatetime((var__main_trjd - half).ToString(cul), zone).Substring(11)
				+ "   Egress " + __main_jddatetime((var__main_trjd + half).ToString(cul), zone).Substring(11) + "\n"
				+ "Alt/Azm/Air mass " + alt + "\n"
				+ "Hour angle " + __main_degreetimehhmm(var__main_ha.ToString(cul));
			return var__main_trjd.ToString(cul);
		}

		public string __main_caltransitephemlist(string planetrow, string howmany) {
			int row = int.Parse(planetrow, cul), count = int.Parse(howmany, cul);
			// first is the number of periods to the next transit after now, and the list counts on
			// from it.
			double t0 = cellvalue("t0", row), p = cellvalue("period", row), first = Math.Ceiling((jdnow() - t0) / p);
			string zone = (var__main_zone + var__main_dst).ToString(cul);
			__main_lstb.Items.Clear();
			for (int k = 0; k < count; k++) {
				// Set again in each pass because the lines below replace ra and dec with the
				// sun's.
				setradec(row);
				var__main_hjd = t0 + (first + k) * p;
				string jd = __main_hjd2jd(), alt = __main_addaltitude(jd);
				// These are the sun's coordinates from the __main_sunposition call inside
				// __main_hjd2jd for this transit. A sun altitude above -6 degrees marks the
				// transit as in daylight.
				var__main_ra = var__main_sunra;
				var__main_dec = var__main_sundec;
				__main_addaltitude(jd);
				__main_lstb.Items.Add(__main_jddatetime(jd, zone) + "   " + alt + (var__main_alt > -6 ? " (day)" : ""));
			}
			// Leaves the planet's star in ra and dec for later callers.
			setradec(row);
			return "";
		}

		// The JD of var__main_hjd: the light time between the sun and the earth towards the star.
		public string __main_hjd2jd() {
			// The sun is placed at the HJD itself, then the star's ecliptic latitude beta and
			// longitude lambda are found. The shift is 0.0057755 days (about 8.3 minutes of light
			// time per AU), times the sun's distance, projected towards the star.
			var__main_jd = var__main_hjd;
			__main_sunposition();
			double eps = 23.4393 * rad, ra = var__main_ra * rad, dec = var__main_dec * rad;
			double beta = Math.Asin(Math.Sin(dec) * Math.Cos(eps) - Math.Cos(dec) * Math.Sin(eps) * Math.Sin(ra));
			double lambda = Math.Atan2(Math.Sin(ra) * Math.Cos(eps) + Math.Tan(dec) * Math.Sin(eps), Math.Cos(ra));
			var__main_jd = var__main_hjd + 0.0057755 * var__main_sundist * Math.Cos(beta) * Math.Cos(lambda - var__main_sunlon * rad);
			return var__main_jd.ToString("R", cul);
		}

		// The sun at var__main_jd by the low-precision solar theory; returns its true longitude.
		public string __main_sunposition() {
			// t counts Julian centuries from JD 2451545. The mean longitude plus the equation of
			// centre c gives the true longitude, wrapped to 0 to 360. The distance comes out in
			// AU.
			double t = (var__main_jd - 2451545) / 36525;
			double l0 = 280.46646 + 36000.76983 * t + 0.0003032 * t * t;
			double m = 357.52911 + 35999.05029 * t - 0.0001537 * t * t;
			double e = 0.016708634 - 0.000042037 * t - 0.0000001267 * t * t;
			double c = (1.914602 - 0.004817 * t - 0.000014 * t * t) * Math.Sin(m * rad) + (0.019993 - 0.000101 * t) * Math.Sin(2 * m * rad) + 0.000289 * Math.Sin(3 * m * rad);
			var__main_sunlon = double.Parse(__main_ang((l0 + c).ToString("R", cul)), cul);
			var__main_sundist = 1.000001018 * (1 - e * e) / (1 + e * Math.Cos((m + c) * rad));
			double eps = 23.4393 * rad, l = var__main_sunlon * rad;
			// Right ascension comes from the longitude with a fixed obliquity of 23.4393 degrees.
			// Going through __main_atnq keeps it in 0 to 360.
			var__main_sunra = double.Parse(__main_atnq((Math.Cos(eps) * Math.Sin(l)).ToString("R", cul), Math.Cos(l).ToString("R", cul)), cul);
			var__main_sundec = Math.Asin(Math.Sin(eps) * Math.Sin(l)) / rad;
			return var__main_sunlon.ToString(cul);
		}

		// Altitude, azimuth and air mass of var__main_ra/var__main_dec at the user's place at jd.
		public string __main_addaltitude(string jd) {
			// Sidereal time in degrees grows from JD 2451545, and the stored longitude is added,
			// so east counts positive. The hour angle is that minus RA, wrapped to 0 to 360.
			double lst = 280.46061837 + 360.98564736629 * (double.Parse(jd, cul) - 2451545) + var__main_lon;
			var__main_ha = double.Parse(__main_ang((lst - var__main_ra).ToString("R", cul)), cul);
			double h = var__main_ha * rad, d = var__main_dec * rad, f = var__main_lat * rad;
			var__main_alt = Math.Asin(Math.Sin(f) * Math.Sin(d) + Math.Cos(f) * Math.Cos(d) * Math.Cos(h)) / rad;
			// Below the horizon, azimuth and air mass are skipped, but var__main_ha and
			// var__main_alt are still set for callers.
			if (var__main_alt < 0) return "below horizon";
			double az = double.Parse(__main_azimuth(var__main_ha.ToString("R", cul), var__main_dec.ToString("R", cul)), cul);
			// Air mass is 1/sin(alt), so 30 degrees gives 2, in output such as "30/245/2".
			return Math.Round(var__main_alt).ToString(cul) + "/" + Math.Round(az).ToString(cul) + "/" + Math.Round(1 / Math.Sin(var__main_alt * rad), 2).ToString(cul);
		}

		public string __main_azimuth(string hourangle, string declination) {
			double h = double.Parse(hourangle, cul) * rad, d = double.Parse(declination, cul) * rad, f = var__main_lat * rad;
			// Wrapped to 0 to 360 with 0 at north and 90 at east: hour angle 90 on the equator
			// gives atan2(-1, 0), which becomes 270.
			return __main_atnq((-Math.Sin(h) * Math.Cos(d)).ToString("R", cul), (Math.Sin(d) * Math.Cos(f) - Math.Cos(d) * Math.Sin(f) * Math.Cos(h)).ToString("R", cul));
		}

		public string __main_parallacticangle(string hourangle, string declination) {
			double h = double.Parse(hourangle, cul) * rad, d = double.Parse(declination, cul) * rad, f = var__main_lat * rad;
			return __main_atnq(Math.Sin(h).ToString("R", cul), (Math.Tan(f) * Math.Cos(d) - Math.Sin(d) * Math.Cos(h)).ToString("R", cul));
		}

		/// <summary>
		/// The atan2 result in degrees, wrapped to 0 to 360.
		/// </summary>
		public string __main_atnq(string y, string x) {
			return __main_ang((Math.Atan2(double.Parse(y, cul), double.Parse(x, cul)) / rad).ToString("R", cul));
		}

		public string __main_ang(string degrees) {
			// Adding 360 before the second modulo keeps negative values positive: -30 gives 330.
			return ((double.Parse(degrees, cul) % 360 + 360) % 360).ToString("R", cul);
		}

		public string __main_hrs(string hours) {
			return ((double.Parse(hours, cul) % 24 + 24) % 24).ToString("R", cul);
		}

		public string __main_pai(string degrees) {
			return (double.Parse(degrees, cul) * rad).ToString("R", cul);
		}

		/// <summary>
		/// Ticks over ticks per day give days since the zero of DateTime, and 1721425.5 is the JD
		/// at that zero.
		/// </summary>
		public string __main_juliandate(string ticks) {
			return (double.Parse(ticks, cul) / TimeSpan.TicksPerDay + 1721425.5).ToString("R", cul);
		}

		public string __main_jddatetime(string jd, string zone) {
			// Reverses __main_juliandate after adding the zone, rounding to whole minutes before
			// building the DateTime.
			double minutes = Math.Round((double.Parse(jd, cul) + double.Parse(zone, cul) / 24 - 1721425.5) * 1440);
			return new DateTime((long)minutes * TimeSpan.TicksPerMinute).ToString("yyyy/MM/dd HH:mm", cul);
		}

		public string __main_hours2hhmm(string hours) {
			// Wraps to 0 to 24 hours, then rounds to minutes. The % 1440 turns a value that rounds
			// up to 24:00, such as 23.9999 h, into 00:00.
			long m = (long)Math.Round(double.Parse(__main_hrs(hours), cul) * 60) % 1440;
			return string.Format("{0:00}:{1:00}", m / 60, m % 60);
		}

		/// <summary>
		/// At 15 degrees per hour, 187.5 degrees is 12.5 h, shown as "12:30".
		/// </summary>
		public string __main_degreetimehhmm(string degrees) {
			return __main_hours2hhmm((double.Parse(degrees, cul) / 15).ToString("R", cul));
		}

		/// <summary>
		/// Hours are neither padded nor limited to 24: 125 minutes gives "2:05".
		/// </summary>
		public string __main_min2time(string minutes) {
			double v;
			if (!double.TryParse(minutes, NumberStyles.Float, cul, out v)) return "-";
			long m = (long)Math.Round(v);
			return string.Format("{0}:{1:00}", m / 60, m % 60);
		}

		public string __main_butttransitdata_click() {
			__main_pantrdata.Visible = true;
			return "";
		}

		// The light curve in place of the data panel: flux 1, a box-shaped dip of the depth over
		// the duration, in a window of three durations.
		public string __main_buttswapimage_click() {
			// The curve has a fixed shape. Only the lower label carries the depth from the last
			// __main_caltransitephem, so depth 0.0101 shows 0.9899.
			__main_pantrdata.Visible = false;
			Graphics g = __main_frmexotransit.graphics;
			g.FillRectangle(Brushes.Black, 0, 20, 240, 98);
			g.DrawLines(new Pen(Color.FromArgb(-32768), 2), new PointF[] {new PointF(45, 40), new PointF(107, 40), new PointF(107, 95), new PointF(169, 95), new PointF(169, 40), new PointF(232, 40)});
			g.DrawString("1", var__main_font, Brushes.White, 5, 33);
			g.DrawString((1 - var__main_depth).ToString("0.0000", cul), var__main_font, Brushes.White, 5, 88);
			g.DrawString(__main_min2time(__main_tbltr.Cell("duration", var__main_trrow)), var__main_font, Brushes.White, 125, 98);
			g.DrawString(__main_tbltr.Cell("name", var__main_trrow), var__main_fontbold, Brushes.White, 45, 22);
			__main_frmexotransit.Refresh();
			return "";
		}

		// The star disk, the planet to scale at its centre and its path turned by the parallactic
		// angle at mid-transit.
		public string __main_butttransitview_click() {
			__main_frmtransitview.Show();
			int row = var__main_trrow;
			// rp is the planet radius as a fraction of the star's. The star is always 80 pixels in
			// radius, and trscale, 80/rs pixels per solar radius, is kept for the sun outline.
			double rs = cellvalue("sradius", row), rp = cellvalue("radius", row) * 0.10045 / rs;
			var__main_trscale = 80 / rs;
			setradec(row);
			// The hour angle at the predicted mid-transit feeds the parallactic angle, which tilts
			// the path line through the centre.
			__main_addaltitude(var__main_trjd.ToString("R", cul));
			double q = double.Parse(__main_parallacticangle(var__main_ha.ToString("R", cul), var__main_dec.ToString("R", cul)), cul) * rad;
			float r = (float)(80 * rp), dx = (float)(110 * Math.Cos(q)), dy = (float)(110 * Math.Sin(q));
			Graphics g = __main_frmtransitview.graphics;
			g.FillRectangle(Brushes.Black, 0, 20, 240, 248);
			g.FillEllipse(new SolidBrush(Color.FromArgb(int.Parse(__main_getspectralcolor(__main_tbltr.Cell("sptype", row)), cul))), 40, 60, 160, 160);
			g.DrawLine(Pens.Gray, 120 - dx, 140 - dy, 120 + dx, 140 + dy);
			g.FillEllipse(Brushes.Black, 120 - r, 140 - r, 2 * r, 2 * r);
			g.DrawString(__main_tbltr.Cell("name", row), var__main_fontbold, Brushes.White, 5, 24);
			g.DrawString("Rp/R* " + number(rp), var__main_font, Brushes.White, 5, 250);
			__main_frmtransitview.Refresh();
			return "";
		}

		public string __main_butttraddsun_click() {
			// Draws one solar radius at the scale of the last transit view; around a 1.5 Rsun star
			// the sun's outline is about 53 pixels in radius.
			float r = (float)var__main_trscale;
			Graphics g = __main_frmtransitview.graphics;
			g.DrawEllipse(Pens.Yellow, 120 - r, 140 - r, 2 * r, 2 * r);
			g.DrawString("Sun", var__main_font, Brushes.Yellow, 120 + r * 0.7f, 140 - r * 0.7f - 12);
			__main_frmtransitview.Refresh();
			return "";
		}

		public string __main_frmexotransit_close() {
			// Closing the transit form makes its planet the current one on the main screen.
			var__main_idx = var__main_trrow;
			__main_physparam();
			__main_drawimage();
			return "";
		}
	}
}
