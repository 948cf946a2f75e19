using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using Dbasic;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ExoPlanets.Tests {
	// Each test starts the program as Main does, in b4pdir, with none of the files it writes.
	public abstract class App : IDisposable {
		protected static readonly CultureInfo cul = CultureInfo.InvariantCulture;
		protected static readonly string dir = Path.GetDirectoryName(new Uri(typeof(b4p).Assembly.CodeBase).LocalPath);

		protected App() {
			Clean();
		}

		public void Dispose() {
			Clean();
		}

		static void Clean() {
			foreach (string pattern in new[] {"exo.ini", "exo.key", "pcount.*", "*.kml", "*.png"}) {
				foreach (string file in Directory.GetFiles(dir, pattern)) File.Delete(file);
			}
		}

		protected static b4p Start() {
			return new b4p(new string[0]);
		}

		protected static string Sub(b4p b, string name, params string[] args) {
			return (string)((Delegate)b.htSubs["__main_" + name]).DynamicInvoke(args);
		}

		protected static T Ctl<T>(b4p b, string name) {
			return (T)b.htControls["__main_" + name];
		}

		protected static double Number(string text) {
			return double.Parse(text, cul);
		}

		// Runs action and answers every modal dialog it opens: each text box gets the next answer,
		// then the dialog is accepted. Returns how many dialogs there were.
		protected static int Answer(Action action, params string[] answers) {
			HashSet<Form> seen = new HashSet<Form>();
			int next = 0;
			Timer timer = new Timer();
			timer.Interval = 50;
			timer.Tick += delegate {
				foreach (Form f in new ArrayList(Application.OpenForms)) {
					if (!f.Modal || !f.Visible || !seen.Add(f)) continue;
					foreach (Control c in f.Controls) {
						if (c is TextBox) c.Text = answers[next++];
					}
					if (f.AcceptButton != null) f.AcceptButton.PerformClick();
					if (f.Visible) f.Close();
				}
			};
			timer.Start();
			try {
				action();
			} finally {
				timer.Dispose();
			}
			return seen.Count;
		}
	}
}
