// Stand-in for the game's web service: the console program. Arguments: port, data folder, spreadsheet id, password.
using System;
using System.IO;
using System.Threading;

namespace WebServiceStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8787;
            string data = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "data");
            string ssid = args.Length > 2 ? args[2] : "tv-sheet";
            string pass = args.Length > 3 ? args[3] : "tv-pass";

            using (Server server = Server.Start(port, data, ssid, pass))
            {
                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
                Console.WriteLine("Web service stand-in on " + server.Url + " (sheets: " + Path.GetFullPath(data) + "). Ctrl+C stops it.");
                stop.Wait();
            }
        }
    }
}
