/*
 * Checks the planet table's list view and the view-from-the-planet form. The current planet is
 * shared through var__main_idx, which row selection and the prev and next buttons change.
 */
using System.Linq;
using System.Windows.Forms;
using Dbasic;
using Dbasic.EnhancedControls;
using Xunit;

namespace ExoPlanets.Tests {
	public class TableViewTests : App {
		[Fact]
		public void TableListsThePlanetsAndSelectMakesOneCurrent() {
			b4p b = Start();
			CEnhancedForm list = Ctl<CEnhancedForm>(b, "frmexolist");
			Ctl<CEnhancedMenu>(b, "mnulistview").PerformClick();
			Assert.True(list.Visible);
			ListView view = list.Controls.OfType<ListView>().Single();
			Assert.Equal(new[] {"Planet", "Mass", "Period", "a", "Dist ly", "Year"}, view.Columns.Cast<ColumnHeader>().Select(c => c.Text));
			Assert.Equal(19, view.Items.Count);
			// With no row selected, the select handler returns 1, the list stays open and the
			// current index keeps its starting value of 18.
			Assert.Equal(1, Answer(() => Sub(b, "mnuselect_click")));
			Assert.True(list.Visible);
			Assert.Equal(18, b.var__main_idx);
			// Row 11 holds HD 80606 b, the same planet the next test reaches with seven prev
			// steps.
			view.Items[11].Selected = true;
			Sub(b, "mnuselect_click");
			Assert.Equal("HD 80606 b", b.__main_tbltr.Cell("name", b.var__main_idx));
			Assert.True(Ctl<CEnhancedForm>(b, "frmexo").Visible);
			Assert.False(list.Visible);
		}

		[Fact]
		public void ViewFromThePlanetAtPeriSemiAndAphelion() {
			b4p b = Start();
			for (int i = 0; i < 7; i++) Sub(b, "buttprev_click");
			double semi = Number(Sub(b, "buttexoview_click"));
			Assert.True(Ctl<CEnhancedForm>(b, "frmview").Visible);
			CEnhancedLabel which = Ctl<CEnhancedLabel>(b, "labwhich");
			// The marker label sits at 80 for the semi-major axis, at 0 for periastron and at 160
			// for apoastron.
			Assert.Equal(80, which.Left);
			double peri = Number(Sub(b, "buttexoperi_click"));
			Assert.Equal(0, which.Left);
			double aphe = Number(Sub(b, "buttexoaphe_click"));
			Assert.Equal(160, which.Left);
			// HD 80606 b: e = 0.934, so the star looks 29 times larger at periastron than at apoastron.
			Assert.Equal(29.1, peri / aphe, 1);
			// A nearer star looks larger, so the three apparent sizes fall in this order.
			Assert.True(peri > semi && semi > aphe);
			Ctl<CEnhancedNumUpDown>(b, "numexofov").Value = 90;
			// Setting the field of view updates the label on its own, without any handler being
			// called.
			Assert.Equal("1.74 AU", Ctl<CEnhancedLabel>(b, "labauwide").Text);
		}

		[Fact]
		public void StarSizeAgainstTheSunFromOneAU() {
			b4p b = Start();
			for (int i = 0; i < 3; i++) Sub(b, "buttnext_click");
			// 47 UMa b: R* 1.17 Rsun at 2.10 AU; the Sun from 1 AU is 0.5329 degrees.
			Assert.Equal(0.5329 * 1.17 / 2.10, Number(Sub(b, "buttexoview_click")), 3);
		}
	}
}
