// Stand-in for the unreachable microblogging service: starts FlakerApiServer on the given port and
// writes the certificate it shows into flaker-stand-in.crt in the working folder.
// Point the library at it with https_proxy=http://127.0.0.1:PORT and SSL_CERT_FILE=flaker-stand-in.crt.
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
            using (FlakerApiServer server = new FlakerApiServer(Path.Combine(AppContext.BaseDirectory, "data.json"), port)) {
                File.WriteAllText("flaker-stand-in.crt", server.Certificate.ExportCertificatePem());
                Console.WriteLine("Stand-in service listening on port {0}, certificate in {1}", port, Path.GetFullPath("flaker-stand-in.crt"));
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
