/*
 * Checks KML output: a placemark for a star and a sky overlay with its PNG beside the KML. Also
 * checks fetching the planet count from CountServer started on a free local port, and what happens
 * when the count address cannot be reached.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Dbasic;
using Dbasic.EnhancedControls;
using Xunit;

namespace ExoPlanets.Tests {
	public class OnlineTests : App {
		[Fact]
		public void PlacemarkOfAKnownStar() {
			b4p b = Start();
			Sub(b, "buttnext_click");
			// The one dialog the save opens is answered and accepted.
			Assert.Equal(1, Answer(() => Ctl<CEnhancedMenu>(b, "mnusavegskyplacemark").PerformClick()));
			string kml = File.ReadAllText(Path.Combine(dir, "51 Peg b.kml"));
			Assert.Contains("<kml xmlns=\"http://www.opengis.net/kml/2.2\" hint=\"target=sky\">", kml);
			Assert.Contains("<name>51 Peg b</name>", kml);
			// 51 Peg: RA 22 57 27.98 (344.36658 deg), Dec +20 46 07.8.
			string[] at = kml.Split(new[] {"<coordinates>"}, 0)[1].Split('<')[0].Split(',');
			// Longitude is right ascension less 180: 344.366583 - 180 = 164.366583; latitude is 20
			// + 46/60 + 7.8/3600 = 20.768833.
			Assert.Equal(164.366583, Number(at[0]), 5);
			Assert.Equal(20.768833, Number(at[1]), 5);
		}

		[Fact]
		public void OverlayWritesTheImageBesideTheKml() {
			b4p b = Start();
			// The sub returns the path of the KML it wrote.
			Assert.EndsWith("CoRoT-7 b.kml", Sub(b, "generategsky", "overlay"));
			Assert.True(File.Exists(Path.Combine(dir, "CoRoT-7 b.png")));
			string kml = File.ReadAllText(Path.Combine(dir, "CoRoT-7 b.kml"));
			Assert.Contains("<href>CoRoT-7 b.png</href>", kml);
			Assert.Contains("<north>-0.563", kml);
		}

		[Fact]
		public void CountFromTheServiceIsShownAndSaved() {
			// Port 0 makes the system pick a free port, which is then released for the server.
			TcpListener free = new TcpListener(IPAddress.Loopback, 0);
			free.Start();
			int port = ((IPEndPoint)free.LocalEndpoint).Port;
			free.Stop();
			Thread server = new Thread(() => CountServer.Program.Main(new[] {port.ToString(), Path.Combine(dir, "exo.csv")}));
			// Background, so the server's endless loop does not keep the test process alive.
			server.IsBackground = true;
			server.Start();
			// exo.ini points the program at the local server, and pcount.dat holds a previous
			// count of 15.
			File.WriteAllText(Path.Combine(dir, "exo.ini"), "counturl=http://127.0.0.1:" + port + "/count.xml\n");
			File.WriteAllText(Path.Combine(dir, "pcount.dat"), "15,2026/01/01");
			b4p b = Start();
			string count = "";
			// The server may not be listening yet, so the request is retried up to 50 times, 100
			// ms apart; an empty result means no count was got.
			for (int i = 0; i < 50 && count == ""; i++) {
				Answer(() => count = Sub(b, "mnupcount_click"));
				if (count == "") Thread.Sleep(100);
			}
			// 19 is the server's count of the data rows of exo.csv.
			Assert.Equal("19", count);
			// The previous count from pcount.dat is kept as the last one.
			Assert.Equal("15", b.var__main_lastcount);
			Assert.StartsWith("19,", File.ReadAllText(Path.Combine(dir, "pcount.dat")));
			Assert.True(Ctl<CEnhancedForm>(b, "frmpcount").Visible);
			Assert.NotNull(Ctl<CEnhancedImage>(b, "imgpc").Image);
			Assert.False(Ctl<CEnhancedPanel>(b, "panupdate").Visible);
		}

		[Fact]
		public void UnreachableServiceGivesAMessageAndSavesNothing() {
			// Port 1 on the loopback address, where the test expects nothing to listen.
			File.WriteAllText(Path.Combine(dir, "exo.ini"), "counturl=http://127.0.0.1:1/count.xml\n");
			b4p b = Start();
			Assert.Equal(1, Answer(() => Sub(b, "mnupcount_click")));
			Assert.False(File.Exists(Path.Combine(dir, "pcount.dat")));
			Assert.False(Ctl<CEnhancedForm>(b, "frmpcount").Visible);
			Assert.True(Ctl<CEnhancedForm>(b, "frmexo").Visible);
		}
	}
}
