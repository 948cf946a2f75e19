/*
 * Shows a list of all planets, built on first use and then kept. Selecting a row and choosing
 * Select shows that planet on the main screen.
 */
using System.Windows.Forms;

namespace Dbasic {
	public partial class b4p {
		public ListView __main_lvlist;

		public string __main_buttview_click() {
			// The list is filled once from the table; later calls only show the form again.
			if (__main_lvlist == null) {
				__main_lvlist = new ListView();
				__main_lvlist.View = View.Details;
				__main_lvlist.FullRowSelect = true;
				__main_lvlist.MultiSelect = false;
				__main_lvlist.SetBounds(0, 20, 240, 248);
				__main_setlistcolumns();
				for (int i = 0; i < __main_tbltr.RowCount; i++) {
					__main_lvlist.Items.Add(new ListViewItem(new string[] {
						__main_tbltr.Cell("name", i),
						__main_roundvalue(__main_tbltr.Cell("mass", i)),
						__main_roundvalue(__main_tbltr.Cell("period", i)),
						__main_roundvalue(__main_tbltr.Cell("sma", i)),
						__main_field2lightyears(__main_tbltr.Cell("dist", i), "0"),
						__main_tbltr.Cell("year", i)}));
				}
				__main_frmexolist.Controls.Add(__main_lvlist);
			}
			__main_frmexolist.Show();
			return "";
		}

		public string __main_mnulistview_click() {
			return __main_buttview_click();
		}

		/// <summary>
		/// The widths add up to 236 pixels, which fits the 240-pixel list.
		/// </summary>
		public string __main_setlistcolumns() {
			__main_lvlist.Columns.Add("Planet", 64);
			__main_lvlist.Columns.Add("Mass", 34);
			__main_lvlist.Columns.Add("Period", 36);
			__main_lvlist.Columns.Add("a", 34);
			__main_lvlist.Columns.Add("Dist ly", 36);
			__main_lvlist.Columns.Add("Year", 32);
			return "";
		}

		public string __main_mnuselect_click() {
			if (__main_lvlist.SelectedIndices.Count == 0) {
				MessageBox.Show("Select a planet first", __main_frmexolist.Text);
				return "";
			}
			// Items were added in table order, so the list index is the table row.
			var__main_idx = __main_lvlist.SelectedIndices[0];
			// Same order as next and previous: derived values are computed before drawing.
			__main_physparam();
			__main_drawimage();
			__main_frmexo.Show();
			return "";
		}
	}
}
