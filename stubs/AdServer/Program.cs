// Stand-in for the game's ad server, run on its own: serves until killed.
using System;
using System.Threading;

namespace AdServer
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
			using Server server = new Server(port);
			Console.WriteLine("ad server listening on " + server.Url);
			Thread.Sleep(Timeout.Infinite);
		}
	}
}
