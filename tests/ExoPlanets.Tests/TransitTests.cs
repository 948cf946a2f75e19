/*
 * Exercises the transit form and the astronomy helpers behind it. The form tests open it from the
 * menu and read its combo, labels, list and bitmap, comparing pixels before and after redraws. The
 * later tests call the time, sun, altitude and ephemeris subs directly, some after setting the
 * var__main_jd, lon, lat, ra and dec fields those subs read.
 */
using System;
using System.Drawing;
using System.Linq;
using Dbasic;
using Dbasic.EnhancedControls;
using Xunit;

namespace ExoPlanets.Tests {
	public class TransitTests : App {
		[Fact]
		public void TransitFormListsTheTransitingPlanetsAndTheNextTransits() {
			b4p b = Start();
			Ctl<CEnhancedMenu>(b, "mnutransits").PerformClick();
			CEnhancedCombo combo = Ctl<CEnhancedCombo>(b, "cmbtransit");
			Assert.True(Ctl<CEnhancedForm>(b, "frmexotransit").Visible);
			Assert.Equal(9, combo.Items.Count);
			Assert.Equal("CoRoT-7 b", combo.SelectedItem);
			Assert.StartsWith("Next Transit 20", Ctl<CEnhancedLabel>(b, "labnext").Text);
			// A duration of 1:15 is 75 minutes, written in the h:mm form that min2time produces.
			Assert.StartsWith("Duration 1:15   Depth 0.03 %", Ctl<CEnhancedLabel>(b, "labe").Text);
			CEnhancedListBox list = Ctl<CEnhancedListBox>(b, "lstb");
			Assert.Equal(10, list.Items.Count);
			// Ten transits 0.85 days apart, each after the one before.
			string[] times = list.Items.Cast<string>().Select(s => s.Substring(0, 16)).ToArray();
			Assert.Equal(times.OrderBy(t => t), times);
			Assert.Equal(times.Length, times.Distinct().Count());
			// They step 20.5 hours a time, so some fall in daylight and some do not.
			Assert.Contains(list.Items.Cast<string>(), s => s.EndsWith(" (day)"));
			Assert.Contains(list.Items.Cast<string>(), s => !s.EndsWith(" (day)"));
		}

		[Fact]
		public void DataAndImageIconsSwapThePanelAndTheLightCurve() {
			b4p b = Start();
			Sub(b, "mnutransits_click");
			CEnhancedPanel panel = Ctl<CEnhancedPanel>(b, "pantrdata");
			Sub(b, "buttswapimage_click");
			Assert.False(panel.Visible);
			Bitmap image = Ctl<CEnhancedForm>(b, "frmexotransit").bitmap;
			Assert.Equal(Color.FromArgb(-32768).ToArgb(), image.GetPixel(60, 40).ToArgb());
			Assert.Equal(Color.FromArgb(-32768).ToArgb(), image.GetPixel(140, 95).ToArgb());
			// Another planet chosen while the light curve shows gets its own curve.
			string corot = Pixels(image);
			CEnhancedCombo combo = Ctl<CEnhancedCombo>(b, "cmbtransit");
			// Setting SelectedIndex fires the change handler, which has to redraw the curve even
			// while the panel is hidden.
			combo.SelectedIndex = combo.Items.IndexOf("HD 209458 b");
			string chosen = Pixels(image);
			Sub(b, "buttswapimage_click");
			// A second press of the image icon leaves the bitmap exactly as the selection drew it.
			Assert.Equal(Pixels(image), chosen);
			Assert.NotEqual(corot, chosen);
			Sub(b, "butttransitdata_click");
			Assert.True(panel.Visible);
		}

		static string Pixels(Bitmap image) {
			// Joins the ARGB values across the full width of rows 20 to 117, row by row, so two
			// snapshots can be compared as strings.
			return string.Join(",", Enumerable.Range(0, image.Width * 98).Select(p => image.GetPixel(p % image.Width, 20 + p / image.Width).ToArgb()));
		}

		[Fact]
		public void TransitViewDrawsTheStarAndAddsTheSun() {
			b4p b = Start();
			Sub(b, "mnutransits_click");
			Sub(b, "butttransitview_click");
			CEnhancedForm view = Ctl<CEnhancedForm>(b, "frmtransitview");
			Assert.True(view.Visible);
			Assert.Equal(Color.Orange.ToArgb(), view.bitmap.GetPixel(120, 80).ToArgb());
			Sub(b, "butttraddsun_click");
			// CoRoT-7 has 0.87 solar radii: the Sun's outline is 80 / 0.87 pixels from the centre.
			Assert.Contains(Color.Yellow.ToArgb(), Enumerable.Range(209, 6).Select(x => view.bitmap.GetPixel(x, 140).ToArgb()));
		}

		[Fact]
		public void ClosingTheTransitFormMakesItsPlanetCurrent() {
			b4p b = Start();
			Sub(b, "mnutransits_click");
			CEnhancedCombo combo = Ctl<CEnhancedCombo>(b, "cmbtransit");
			combo.SelectedIndex = combo.Items.IndexOf("HD 209458 b");
			Ctl<CEnhancedForm>(b, "frmexotransit").Close();
			// Closing the form makes HD 209458 b current at index 9, the same index
			// caltransitephem takes below.
			Assert.Equal(9, b.var__main_idx);
			Assert.True(Ctl<CEnhancedForm>(b, "frmexo").Visible);
		}

		[Fact]
		public void TimeAndSkyRules() {
			b4p b = Start();
			// The J2000 noon epoch, passed as ticks, must convert to JD 2451545.0 to nine
			// decimals.
			Assert.Equal(2451545.0, Number(Sub(b, "juliandate", new DateTime(2000, 1, 1, 12, 0, 0).Ticks.ToString(cul))), 9);
			// The second argument shifts the clock: JD 2451545 is 12:00, and adding 9 hours gives
			// 21:00.
			Assert.Equal("2000/01/01 21:00", Sub(b, "jddatetime", "2451545", "9"));
			// Negative hours wrap past midnight: 24 − 1.5 = 22.5, shown as 22:30.
			Assert.Equal("22:30", Sub(b, "hours2hhmm", "-1.5"));
			Assert.Equal("3:04", Sub(b, "min2time", "184"));
			b.var__main_jd = 2448908.5;
			Assert.Equal(199.91, Number(Sub(b, "sunposition")), 2);
			Assert.Equal(0.99766, b.var__main_sundist, 5);
			// Sidereal time: an object at RA 0 seen from longitude 0 at JD 2451545.
			b.var__main_lon = 0;
			b.var__main_ra = 0;
			Sub(b, "addaltitude", "2451545");
			Assert.Equal(280.46061837, b.var__main_ha, 6);
			// On the meridian the altitude is 90 - |lat - dec|, due south.
			b.var__main_lat = 35;
			b.var__main_dec = 20;
			// Setting RA equal to that sidereal time puts the object on the meridian, with an hour
			// angle of 0.
			b.var__main_ra = 280.46061837;
			Assert.Equal("75/180/1.04", Sub(b, "addaltitude", "2451545"));
			b.var__main_dec = -60;
			// 90 − |35 − (−60)| = −5 degrees, so the sub reports "below horizon" instead of the
			// triple.
			Assert.Equal("below horizon", Sub(b, "addaltitude", "2451545"));
		}

		[Fact]
		public void NextTransitOfHD209458bIsTheEphemerisWithinTheLightTime() {
			b4p b = Start();
			double t0 = 2452826.628521, period = 3.52474859;
			// (2455000 − t0) / period ≈ 616.6, which rounds up to 617. The expected transit is
			// therefore near JD 2455001.398, the first one after 2455000.
			double expected = t0 + Math.Ceiling((2455000 - t0) / period) * period;
			double jd = Number(Sub(b, "caltransitephem", "9", "2455000"));
			// 0.0058 days is about 8.4 minutes. NotEqual shows that the sub does shift the plain
			// ephemeris.
			Assert.InRange(jd - expected, -0.0058, 0.0058);
			Assert.NotEqual(expected, jd);
		}
	}
}
