using Dbasic;
using Xunit;
using System.IO;
using System.Windows.Forms;

namespace ExoPlanets.Tests {
	public class MainTests {
		[Fact]
		public void StartShowsTheLatestPlanet() {
			File.AppendAllText("/tmp/prog.txt", typeof(b4p).Assembly.Location + " " + typeof(b4p).Assembly.CodeBase + "\n");
			var f = new Form();
			File.AppendAllText("/tmp/prog.txt", "b\n");
			f.Show();
			File.AppendAllText("/tmp/prog.txt", "c\n");
			return; b4p b = new b4p(new string[0]);
			File.AppendAllText("/tmp/prog.txt", "d\n");
			Assert.Equal("18", ((del0)b.htSubs["__main_getnewdbindex"])());
			Assert.Equal(18, b.var__main_idx);
		}
	}
}
