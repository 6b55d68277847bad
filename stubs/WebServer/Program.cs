// Program.cs: the console start of a replacement of the viewer's web server; arguments [port] [site folder].
using System;
using System.IO;
using System.Threading;

namespace WebServer
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8090;
            string site = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "site");
            SiteServer server = new SiteServer(site);
            server.Start(port);
            Console.WriteLine("Listening on http://127.0.0.1:" + port + "/ serving " + Path.GetFullPath(site));
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
