// Stand-in: a small working replacement, over Windows Forms, of the control runtime that the
// generated code in src/ targets and that cannot be had. It holds only the members src/ calls.
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Dbasic.EnhancedControls {
	static class Subs {
		// Runs the sub registered in htSubs under key, when there is one.
		public static void Run(b4p b, string key, params object[] args) {
			Delegate d = (Delegate)b.htSubs[key];
			if (d != null) d.DynamicInvoke(args);
		}
	}

	public static class Other {
		public static Bitmap GetBitmapFromResource(string name) {
			return new Bitmap(typeof(Other).Assembly.GetManifestResourceStream(name));
		}
	}

	public class CEnhancedForm : Form {
		CEnhancedForm previous;
		b4p b;
		public string name;
		public Bitmap bitmap;
		public Graphics graphics;
		public CEnhancedForm(b4p b) {
			this.b = b;
			ClientSize = new Size(b.screenX, b.screenY);
			bitmap = new Bitmap(b.screenX, b.screenY);
			graphics = Graphics.FromImage(bitmap);
			string file = Path.Combine(b.b4pdir, b.icon);
			if (File.Exists(file)) Icon = new Icon(file);
		}
		public void AddEvents() {
		}
		protected override void OnLoad(EventArgs e) {
			ClientSize = new Size(b.screenX, b.screenY);
			base.OnLoad(e);
		}
		protected override void OnPaintBackground(PaintEventArgs e) {
			e.Graphics.DrawImage(bitmap, 0, 0);
		}
		// Shows this form in place of the form of the program shown before it.
		public new void Show() {
			foreach (object o in b.htControls.Values) {
				CEnhancedForm f = o as CEnhancedForm;
				if (f != null && f != this && f.Visible) {
					previous = f;
					f.Hide();
				}
			}
			base.Show();
		}
		protected override void OnFormClosing(FormClosingEventArgs e) {
			if (name == "__main_frmexo") {
				Subs.Run(b, name + "_close");
				return;
			}
			e.Cancel = true;
			Subs.Run(b, name + "_close");
			Hide();
			if (previous != null) previous.Visible = true;
		}
	}

	public class CEnhancedLabel : Label {
		public string name;
		public CEnhancedLabel(b4p b) {
		}
	}

	public class CEnhancedButton : Button {
		b4p b;
		public string name;
		public CEnhancedButton(b4p b) {
			this.b = b;
		}
		public void AddEvents() {
			Click += delegate { Subs.Run(b, name + "_click"); };
		}
	}

	public class CEnhancedTextBox : TextBox {
		public string name;
		public CEnhancedTextBox(b4p b) {
		}
		public bool multiline {
			set { Multiline = value; }
		}
		public void AddEvents() {
		}
	}

	public class CEnhancedNumUpDown : NumericUpDown {
		b4p b;
		public string name;
		public CEnhancedNumUpDown(b4p b) {
			this.b = b;
		}
		public void AddEvents() {
			ValueChanged += delegate { Subs.Run(b, name + "_valuechanged"); };
		}
	}

	public class CEnhancedCombo : ComboBox {
		b4p b;
		public string name;
		public CEnhancedCombo(b4p b) {
			this.b = b;
			DropDownStyle = ComboBoxStyle.DropDownList;
		}
		public void AddEvents() {
			SelectedIndexChanged += delegate {
				if (SelectedIndex >= 0) Subs.Run(b, name + "_selectionchanged", SelectedIndex.ToString(), Items[SelectedIndex].ToString());
			};
		}
	}

	public class CEnhancedListBox : ListBox {
		public string name;
		public CEnhancedListBox(b4p b) {
		}
		public void AddEvents() {
		}
	}

	public class CEnhancedPanel : Panel {
		public string name;
		public CEnhancedPanel(b4p b) {
		}
		public void AddEvents() {
		}
	}

	public class CEnhancedImage : PictureBox {
		public string name;
		public CEnhancedImage(b4p b) {
		}
		public string MyImageMode {
			set { SizeMode = value == "cStretchImage" ? PictureBoxSizeMode.StretchImage : value == "cCenterImage" ? PictureBoxSizeMode.CenterImage : PictureBoxSizeMode.Normal; }
		}
		public void AddEvents() {
		}
	}

	public class CEnhancedTimer : Timer {
		b4p b;
		public string name;
		public CEnhancedTimer(b4p b) {
			this.b = b;
		}
		public void AddEvents() {
			Tick += delegate { Subs.Run(b, name + "_tick"); };
		}
	}

	public class CEnhancedImageButton : Control {
		b4p b;
		public string name;
		public Bitmap MyBitmap;
		public string imageMode;
		public bool Transparent;
		public CEnhancedImageButton(b4p b) {
			this.b = b;
		}
		public void AddEvents() {
			Click += delegate { if (Enabled) Subs.Run(b, name + "_click"); };
		}
		protected override void OnPaint(PaintEventArgs e) {
			if (!Transparent) e.Graphics.Clear(BackColor);
			if (MyBitmap != null) {
				if (imageMode == "cStretchImage") e.Graphics.DrawImage(MyBitmap, 0, 0, Width, Height);
				else if (imageMode == "cCenterImage") e.Graphics.DrawImage(MyBitmap, (Width - MyBitmap.Width) / 2, (Height - MyBitmap.Height) / 2, MyBitmap.Width, MyBitmap.Height);
				else e.Graphics.DrawImage(MyBitmap, 0, 0, MyBitmap.Width, MyBitmap.Height);
			}
			StringFormat f = new StringFormat();
			f.Alignment = StringAlignment.Center;
			f.LineAlignment = StringAlignment.Center;
			e.Graphics.DrawString(Text, Font, new SolidBrush(ForeColor), ClientRectangle, f);
		}
	}

	public class CEnhancedMenu : MenuItem {
		b4p b;
		public string name;
		public CEnhancedMenu(b4p b) {
			this.b = b;
		}
		public void AddToObject(string owner) {
			object o = b.htControls[owner];
			if (o is CEnhancedMenu) {
				((CEnhancedMenu)o).MenuItems.Add(this);
				return;
			}
			Form f = (Form)o;
			if (f.Menu == null) f.Menu = new MainMenu();
			f.Menu.MenuItems.Add(this);
		}
		public void AddEvents() {
			Click += delegate { Subs.Run(b, name + "_click"); };
		}
	}

	public class CEnhancedTable : DataGrid {
		DataTable table;
		public string name;
		public CEnhancedTable(b4p b, string name) {
			table = new DataTable(name);
			DataGridTableStyle style = new DataGridTableStyle();
			style.MappingName = name;
			TableStyles.Add(style);
			DataSource = table;
		}
		public Color propColor {
			set { TableStyles[0].BackColor = value; }
		}
		public void AddEvents() {
		}
		// Fills the table from a CSV file whose first row names the columns.
		public void LoadCSV(string file, char separator, bool header, bool createColumns) {
			string[] lines = File.ReadAllLines(file);
			table.Clear();
			if (createColumns) {
				table.Columns.Clear();
				foreach (string c in lines[0].Split(separator)) table.Columns.Add(c);
			}
			for (int i = header ? 1 : 0; i < lines.Length; i++) {
				if (lines[i].Trim() != "") table.Rows.Add(lines[i].Split(separator));
			}
		}
		public string Cell(string column, int row) {
			return table.Rows[row][column].ToString();
		}
		public int RowCount {
			get { return table.Rows.Count; }
		}
	}
}
