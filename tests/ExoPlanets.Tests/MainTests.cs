/*
 * Checks the starting state, next and previous wrapping over the 19 rows, a start without exo.csv
 * and the physical computations.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Dbasic;
using Dbasic.EnhancedControls;
using Xunit;

namespace ExoPlanets.Tests {
	public class MainTests : App {
		[Fact]
		public void StartShowsTheLatestDiscoveryWithItsOrbit() {
			b4p b = Start();
			CEnhancedForm main = Ctl<CEnhancedForm>(b, "frmexo");
			Assert.True(main.Visible);
			Assert.Equal(new[] {"Program", "Data"}, main.Menu.MenuItems.Cast<MenuItem>().Select(m => m.Text));
			Assert.Equal("CoRoT-7 b", b.__main_tbltr.Cell("name", b.var__main_idx));
			// The star of spectral type K at the centre of the circular orbit.
			Assert.Equal(Color.Orange.ToArgb(), main.bitmap.GetPixel(120, 197).ToArgb());
		}

		[Fact]
		public void NextAndPreviousWrapAroundAndRedraw() {
			b4p b = Start();
			Sub(b, "buttnext_click");
			// Next from the start row gives 0, so the start row is the last, 18.
			Assert.Equal(0, b.var__main_idx);
			Assert.Equal(Color.Yellow.ToArgb(), Ctl<CEnhancedForm>(b, "frmexo").bitmap.GetPixel(120, 197).ToArgb());
			Sub(b, "buttprev_click");
			Assert.Equal(18, b.var__main_idx);
			// Nineteen steps make a full circle back to 18.
			for (int i = 0; i < 19; i++) Sub(b, "buttnext_click");
			Assert.Equal(18, b.var__main_idx);
		}

		[Fact]
		public void MissingDatabaseGivesAMessageAndTheProgramStillOpens() {
			string file = Path.Combine(dir, "exo.csv");
			// Moved back in finally so later tests find the database.
			File.Move(file, file + ".away");
			try {
				b4p b = null;
				Assert.Equal(1, Answer(() => b = Start()));
				Assert.Equal(0, b.__main_tbltr.RowCount);
				Assert.True(Ctl<CEnhancedForm>(b, "frmexo").Visible);
				// Next on an empty table must not throw.
				Sub(b, "buttnext_click");
			} finally {
				File.Move(file + ".away", file);
			}
		}

		[Fact]
		public void PhysicalRules() {
			b4p b = Start();
			Assert.Equal(1654.72, Number(Sub(b, "equilibrium")), 2);
			Sub(b, "buttnext_click");
			Assert.Equal(1.0871, Number(Sub(b, "computestarradius")), 4);
			Assert.True(b.var__main_radiusestimated);
			Assert.Equal("", Sub(b, "orbitgravity"));
			// Empty and NaN both show as a dash.
			Assert.Equal("-", Sub(b, "roundvalue", ""));
			Assert.Equal("-", Sub(b, "roundvalue", "NaN"));
			// Three significant figures: 1078 gives 1080, 0.01512 gives 0.0151.
			Assert.Equal("1080", Sub(b, "roundvalue", "1078"));
			Assert.Equal("0.0151", Sub(b, "roundvalue", "0.01512"));
		}
	}
}
