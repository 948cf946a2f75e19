/*
 * Checks the details pages, the coordinate conversions and the mass and radius histograms, each on
 * a program started afresh by App.
 */
using System.Drawing;
using System.Linq;
using Dbasic;
using Dbasic.EnhancedControls;
using Xunit;

namespace ExoPlanets.Tests {
	public class DetailsTests : App {
		[Fact]
		public void DataButtonOpensTheDetailsPagesAndClosingReturns() {
			b4p b = Start();
			CEnhancedForm details = Ctl<CEnhancedForm>(b, "frmdetails"), main = Ctl<CEnhancedForm>(b, "frmexo");
			Sub(b, "buttexodata_click");
			Assert.True(details.Visible);
			Assert.False(main.Visible);
			// The values are written in orange beside their labels.
			Assert.Contains(Color.FromArgb(-32768).ToArgb(), Enumerable.Range(40, 200).SelectMany(y => Enumerable.Range(105, 130).Select(x => details.bitmap.GetPixel(x, y).ToArgb())));
			// Switching units sets the page that is remembered when details reopen.
			Ctl<CEnhancedMenu>(b, "mnuswitchunits").PerformClick();
			Assert.Equal("units", b.var__main_page);
			// Closing details hides the form and shows again the main form it replaced.
			details.Close();
			Assert.False(details.Visible);
			Assert.True(main.Visible);
			Sub(b, "buttexodata_click");
			Assert.Equal("units", b.var__main_page);
			// The start planet's periastron, to six places.
			Assert.Equal(0.0172, b.var__main_peri, 6);
		}

		[Fact]
		public void CoordinateRules() {
			b4p b = Start();
			// The minus sign applies to the whole value: -(14 + 15/60 + 49.3/3600) = -14.263694.
			Assert.Equal(-14.263694, Number(Sub(b, "sexagesimal2decimal", "-14 15 49.3", "d")), 6);
			// A sign on a zero degree field must still be kept.
			Assert.Equal(-0.5, Number(Sub(b, "sexagesimal2decimal", "-00 30 00", "d")), 6);
			// With "h" hours are turned into degrees: 22.957772 h × 15 = 344.366583.
			Assert.Equal(344.366583, Number(Sub(b, "sexagesimal2decimal", "22 57 27.98", "h")), 6);
			Assert.Equal("", Sub(b, "sexagesimal2decimal", "12 x 3", "d"));
			Assert.Equal("22 57 28", Sub(b, "degreera", "344.366583"));
			// 59.996 seconds round up to 60 and carry into the minutes, giving 01 01 00 and not 01
			// 00 60.
			Assert.Equal("01 01 00", Sub(b, "degreera", (15 * (1 + 59.996 / 3600)).ToString(cul)));
			Assert.Equal("-14 15 49", Sub(b, "degreede", "-14.263694"));
			// Positive declinations get a leading plus.
			Assert.Equal("+00 01 00", Sub(b, "degreede", (59.996 / 3600).ToString(cul)));
		}

		[Fact]
		public void GraphButtonsDrawHistogramsWithTheCurrentPlanetInRed() {
			b4p b = Start();
			Sub(b, "buttexograph_click");
			CEnhancedForm graph = Ctl<CEnhancedForm>(b, "frmexomass");
			Assert.True(graph.Visible);
			Assert.Equal("Mass (MJ)", Ctl<CEnhancedImageButton>(b, "labgraph").Text);
			Assert.Equal(new[] {1, 0, 1, 0, 0, 3, 6, 3, 4, 1}, b.var__main_bins);
			// CoRoT-7 b has the smallest mass: the first bar is red.
			Assert.Equal(Color.Red.ToArgb(), graph.bitmap.GetPixel(20, 214).ToArgb());
			Sub(b, "buttgradii_click");
			Assert.Equal("Radius (RJ)", Ctl<CEnhancedImageButton>(b, "labgraph").Text);
			// The radius histogram holds only 9 planets.
			Assert.Equal(9, b.var__main_bins.Sum());
			Assert.Equal(1, b.var__main_bins[0]);
		}
	}
}
