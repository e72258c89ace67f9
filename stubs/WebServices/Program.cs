// Runs the web-services stand-in (leaderboard and analytics collector) as its own process until stopped.
using System;
using System.Threading;

namespace WebServices
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = 5080;
			string setting = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("WEB_SERVICES_PORT");
			if (!string.IsNullOrEmpty(setting) && !int.TryParse(setting, out port)) {
				Console.Error.WriteLine("usage: WebServices [port]   (or env WEB_SERVICES_PORT; default 5080)");
				Environment.Exit(2);
			}
			var stopped = new ManualResetEvent(false);
			Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stopped.Set(); };
			WebServicesServer server = WebServicesServer.Start(port);
			Console.WriteLine("Web services stand-in listening on " + server.BaseUrl);
			stopped.WaitOne();
			server.Stop();
		}
	}
}
