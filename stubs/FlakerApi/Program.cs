// Stand-in for the unreachable microblogging service: starts FlakerApiServer on the given port.
// Point the library at it with http_proxy=http://127.0.0.1:PORT.
using System;
using System.IO;
using System.Threading;

namespace FlakerApi
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
            using (new FlakerApiServer(Path.Combine(AppContext.BaseDirectory, "data.json"), port)) {
                Console.WriteLine("Stand-in service listening on port {0}", port);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
