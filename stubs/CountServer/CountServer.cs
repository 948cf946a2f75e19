// Stand-in for the online planet count service, a server that cannot be had here. It listens on
// 127.0.0.1 at the port given on its command line and counts the data rows of the CSV given there:
// GET /count.xml answers the count, the date and the address of its own /image.gif, a blank image.
// Usage: CountServer.exe PORT FILE.csv
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace CountServer {
	public static class Program {
		public static void Main(string[] args) {
			string prefix = "http://127.0.0.1:" + int.Parse(args[0]) + "/";
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add(prefix);
			listener.Start();
			Console.WriteLine("Counting " + args[1] + " at " + prefix + "count.xml");
			while (true) {
				HttpListenerContext context = listener.GetContext();
				byte[] body;
				string path = context.Request.Url.AbsolutePath;
				if (path == "/count.xml") {
					int count = File.ReadAllLines(args[1]).Skip(1).Count(line => line.Trim() != "");
					body = Encoding.UTF8.GetBytes("<?xml version=\"1.0\"?>\n<planets>\n<count>" + count + "</count>\n<date>"
						+ DateTime.Now.ToString("yyyy-MM-dd") + "</date>\n<image>" + prefix + "image.gif</image>\n</planets>\n");
					context.Response.ContentType = "text/xml";
				} else if (path == "/image.gif") {
					using (Bitmap image = new Bitmap(60, 60))
					using (MemoryStream gif = new MemoryStream()) {
						Graphics.FromImage(image).Clear(Color.Gray);
						image.Save(gif, ImageFormat.Gif);
						body = gif.ToArray();
					}
					context.Response.ContentType = "image/gif";
				} else {
					context.Response.StatusCode = 404;
					body = new byte[0];
				}
				context.Response.ContentLength64 = body.Length;
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.Close();
			}
		}
	}
}
