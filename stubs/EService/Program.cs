// Stand-in for the eService (with the practice's M1 server and the licence server behind it) and for the outside
// services of the app, started as a program:
//   dotnet run --project stubs/EService -- <https port> <practice data file> [<http port>]
// A port of 0 takes a free one. When ready it prints
//   CERT <SHA-1 thumbprint of its self-signed certificate>
//   PROXY http://127.0.0.1:<http port>
//   LISTENING https://127.0.0.1:<https port>
// and runs until it is stopped (Ctrl+C / SIGTERM). Each request is logged on standard error.
using System;
using System.Globalization;

namespace EService
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int httpsPort, httpPort = 0;
            if (args.Length < 2 || args.Length > 3
                || !int.TryParse(args[0], NumberStyles.None, CultureInfo.InvariantCulture, out httpsPort)
                || (args.Length == 3 && !int.TryParse(args[2], NumberStyles.None, CultureInfo.InvariantCulture, out httpPort)))
            {
                Console.Error.WriteLine("usage: EService <https port> <practice data file> [<http port>]   (port 0: a free one)");
                return 2;
            }

            using (var server = StandInServer.Start(args[1], httpsPort, httpPort))
            {
                Console.WriteLine("CERT " + server.CertificateThumbprint);
                Console.WriteLine("PROXY " + server.Proxy);
                Console.WriteLine("LISTENING https://" + server.Server);
                Console.Out.Flush();
                server.WaitForShutdownAsync().GetAwaiter().GetResult();
            }
            return 0;
        }
    }
}
