/*
 * Shows the current planet's star as seen from the planet at its periastron, semi-major axis or
 * apastron distance. Each button stores that distance in var__main_viewdist, moves the labwhich
 * marker under itself and redraws through __main_drawview; changing the field of view redraws at
 * the stored distance. Drawing goes into the view form's graphics and is shown by Refresh.
 */
using System;
using System.Drawing;

namespace Dbasic {
	public partial class b4p {
		public double var__main_viewdist;

		public string __main_buttexoview_click() {
			__main_frmview.Show();
			// Opening the view therefore always starts at the semi-major axis.
			return __main_buttexosemi_click();
		}

		public string __main_buttexoperi_click() {
			var__main_viewdist = var__main_peri;
			__main_labwhich.Left = 0;
			return __main_drawview();
		}

		public string __main_buttexosemi_click() {
			// Unlike the other two distances, the semi-major axis is read from the table for the
			// current row.
			var__main_viewdist = cellvalue("sma", var__main_idx);
			__main_labwhich.Left = 80;
			return __main_drawview();
		}

		public string __main_buttexoaphe_click() {
			var__main_viewdist = var__main_aphe;
			__main_labwhich.Left = 160;
			return __main_drawview();
		}

		public string __main_numexofov_valuechanged() {
			return __main_drawview();
		}

		// The star as seen from the planet at var__main_viewdist AU, in a field of view of numexofov
		// degrees across 240 pixels; returns the star's angular diameter in degrees.
		public string __main_drawview() {
			double d = var__main_viewdist, fov = (double)__main_numexofov.Value;
			// Full angle is twice atan(radius/distance); dividing by rad gives the degrees the
			// comment above names.
			double size = 2 * Math.Atan(var__main_starradius * 0.00465047 / d) / rad;
			// Degrees map onto 240 pixels in proportion to the field of view, e.g. 0.53 degrees in
			// a 10 degree field gives 12.72 pixels; the clamp keeps at least a one-pixel dot and
			// at most 2000.
			float px = (float)Math.Max(1, Math.Min(2000, size / fov * 240));
			Graphics g = __main_frmview.graphics;
			// The top 20 pixels are left as they are.
			g.FillRectangle(Brushes.Black, 0, 20, 240, 225);
			g.FillEllipse(new SolidBrush(Color.FromArgb(int.Parse(__main_getspectralcolor(__main_tbltr.Cell("sptype", var__main_idx)), cul))), 120 - px / 2, 110 - px / 2, px, px);
			g.DrawString(__main_tbltr.Cell("name", var__main_idx), var__main_fontbold, Brushes.White, 5, 24);
			g.DrawString("Distance " + number(d) + " AU", var__main_font, Brushes.White, 5, 200);
			g.DrawString("Star " + number(size) + " deg", var__main_font, Brushes.White, 5, 214);
			g.DrawString("Sun from Earth 0.53 deg", var__main_font, Brushes.Silver, 5, 228);
			// Width of the field at the planet's distance, 2·d·tan(fov/2); e.g. d = 1 AU and 90
			// degrees gives 2 AU.
			__main_labauwide.Text = number(2 * d * Math.Tan(fov / 2 * rad)) + " AU";
			__main_frmview.Refresh();
			return size.ToString(cul);
		}
	}
}
