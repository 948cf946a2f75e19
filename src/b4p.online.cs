/*
 * Two online features and a file export. The count menu reads the previous count from pcount.dat,
 * fetches an XML reply from var__main_counturl, and takes the count and an image address from it
 * with __main_parsexml. It then draws the new count, the old one and the difference, and saves the
 * new count with today's date. __main_generategsky writes a KML file for the current planet,
 * either a point or a one-degree box showing the main screen's bitmap.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;

namespace Dbasic {
	public partial class b4p {
		/// <summary>
		/// The fetched count, plus the previous count and date read from pcount.dat; an empty
		/// string means there is no value.
		/// </summary>
		public string var__main_count = "", var__main_lastcount = "", var__main_lastdate = "";

		public string __main_mnusavegskyoverlay_click() {
			MessageBox.Show("Saved " + __main_generategsky("overlay"), __main_frmexo.Text);
			return "";
		}

		public string __main_mnusavegskyplacemark_click() {
			MessageBox.Show("Saved " + __main_generategsky("placemark"), __main_frmexo.Text);
			return "";
		}

		// Writes <planet>.kml for Google Sky: a placemark, or an overlay of the main screen's image.
		public string __main_generategsky(string kind) {
			int i = var__main_idx;
			string name = __main_tbltr.Cell("name", i), file = Path.Combine(b4pdir, name + ".kml");
			setradec(i);
			// The sky KML takes right ascension minus 180 as longitude and declination as
			// latitude, so RA 83.63 degrees becomes -96.37.
			double lon = var__main_ra - 180, lat = var__main_dec;
			string desc = "Mass " + __main_roundvalue(__main_tbltr.Cell("mass", i)) + " MJ, period " + __main_roundvalue(__main_tbltr.Cell("period", i))
				+ " d, a " + __main_roundvalue(__main_tbltr.Cell("sma", i)) + " AU, distance " + __main_field2lightyears(__main_tbltr.Cell("dist", i), "1") + " ly";
			StringBuilder kml = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<kml xmlns=\"http://www.opengis.net/kml/2.2\" hint=\"target=sky\">\n<Document>\n");
			if (kind == "overlay") {
				// The PNG is saved beside the KML and referenced by its bare file name, so the two
				// files must stay in the same folder.
				__main_frmexo.bitmap.Save(Path.Combine(b4pdir, name + ".png"), ImageFormat.Png);
				// The box extends half a degree each way from the star.
				kml.Append("<GroundOverlay>\n<name>" + name + "</name>\n<description>" + desc + "</description>\n<Icon><href>" + name + ".png</href></Icon>\n<LatLonBox>\n"
					+ "<north>" + (lat + 0.5).ToString(cul) + "</north>\n<south>" + (lat - 0.5).ToString(cul) + "</south>\n"
					+ "<east>" + (lon + 0.5).ToString(cul) + "</east>\n<west>" + (lon - 0.5).ToString(cul) + "</west>\n</LatLonBox>\n</GroundOverlay>\n");
			} else {
				kml.Append("<Placemark>\n<name>" + name + "</name>\n<description>" + desc + "</description>\n<Point><coordinates>"
					+ lon.ToString(cul) + "," + lat.ToString(cul) + ",0</coordinates></Point>\n</Placemark>\n");
			}
			kml.Append("</Document>\n</kml>\n");
			File.WriteAllText(file, kml.ToString());
			return file;
		}

		public string __main_mnupcount_click() {
			__main_readcurrentcount();
			string xml = __main_getdata();
			var__main_count = __main_parsexml(xml, "count");
			// An empty count covers both a failed request and a reply that has no count tag.
			if (var__main_count == "") {
				MessageBox.Show("No answer from " + var__main_counturl, __main_frmexo.Text);
				return "";
			}
			string image = __main_getimage(__main_parsexml(xml, "image"), Path.Combine(b4pdir, "pcount.gif"));
			if (image != "") __main_imgpc.Image = Image.FromStream(new MemoryStream(File.ReadAllBytes(image)));
			Graphics g = __main_frmpcount.graphics;
			g.FillRectangle(Brushes.Black, 0, 20, 240, 248);
			Brush orange = new SolidBrush(Color.FromArgb(-32768));
			g.DrawString("Planets known now", var__main_font, Brushes.White, 10, 30);
			g.DrawString(var__main_count, var__main_fontbold, orange, 150, 30);
			if (var__main_lastcount != "") {
				g.DrawString("Last count " + var__main_lastdate, var__main_font, Brushes.White, 10, 55);
				g.DrawString(var__main_lastcount, var__main_fontbold, orange, 150, 55);
				g.DrawString("Difference", var__main_font, Brushes.White, 10, 80);
				// The format "+0;-0;0" signs gains and losses and prints a bare 0 for no change:
				// 512 after 505 shows +7. Both counts must be plain integers for int.Parse.
				g.DrawString((int.Parse(var__main_count, cul) - int.Parse(var__main_lastcount, cul)).ToString("+0;-0;0", cul), var__main_fontbold, orange, 150, 80);
			}
			__main_savecurrentcount();
			__main_frmpcount.Show();
			__main_frmpcount.Refresh();
			return var__main_count;
		}

		// GET of counturl while the update panel shows the status and prgbar grows with the bytes read.
		public string __main_getdata() {
			__main_labupdate.Text = "Connecting " + var__main_counturl;
			// The bar's width in pixels stands for the bytes read, up to 240.
			__main_prgbar.Width = 0;
			__main_panupdate.Visible = true;
			__main_prgbar.Visible = true;
			__main_frmexo.Refresh();
			string text = "";
			try {
				WebRequest request = WebRequest.Create(var__main_counturl);
				// The 15-second limit applies to getting the response.
				request.Timeout = 15000;
				using (WebResponse response = request.GetResponse())
				using (Stream s = response.GetResponseStream()) {
					MemoryStream data = new MemoryStream();
					byte[] buffer = new byte[256];
					int n;
					__main_labupdate.Text = "Reading";
					while ((n = s.Read(buffer, 0, buffer.Length)) > 0) {
						data.Write(buffer, 0, n);
						// With a known length the bar shows the fraction read, so 1200 of 4800
						// bytes gives 60 pixels. Without a length it grows one pixel per byte,
						// capped at 240.
						__main_prgbar.Width = (int)Math.Min(240, response.ContentLength > 0 ? 240 * data.Length / response.ContentLength : data.Length);
						__main_frmexo.Refresh();
					}
					text = Encoding.UTF8.GetString(data.ToArray());
				}
			} catch (WebException) {
			}
			// After a WebException, text is still empty and callers treat it as no answer. The
			// panel is hidden on both paths.
			__main_panupdate.Visible = false;
			__main_prgbar.Visible = false;
			return text;
		}

		public string __main_parsexml(string xml, string tag) {
			// Uses the first opening and the first closing tag, so a tag with attributes, or a
			// missing tag, gives "". For "<count>512</count>", start moves from 0 to 7, end is 10,
			// and the result is "512".
			int start = xml.IndexOf("<" + tag + ">"), end = xml.IndexOf("</" + tag + ">");
			if (start < 0 || end < start) return "";
			start += tag.Length + 2;
			return xml.Substring(start, end - start).Trim();
		}

		/// <summary>
		/// Returns the saved file name, or "" when the download throws a WebException.
		/// </summary>
		public string __main_getimage(string url, string file) {
			try {
				new WebClient().DownloadFile(url, file);
				return file;
			} catch (WebException) {
				return "";
			}
		}

		public string __main_readcurrentcount() {
			string file = Path.Combine(b4pdir, "pcount.dat");
			var__main_lastcount = "";
			var__main_lastdate = "";
			if (File.Exists(file)) {
				// The file holds "count,date"; without a comma, only the count is read.
				string[] p = File.ReadAllText(file).Trim().Split(',');
				var__main_lastcount = p[0];
				if (p.Length > 1) var__main_lastdate = p[1];
			}
			return var__main_lastcount;
		}

		public string __main_savecurrentcount() {
			// Writes "count,yyyy/MM/dd", the layout that __main_readcurrentcount reads.
			File.WriteAllText(Path.Combine(b4pdir, "pcount.dat"), var__main_count + "," + DateTime.Now.ToString("yyyy/MM/dd", cul));
			return "";
		}
	}
}
