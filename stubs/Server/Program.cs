// Stand-in for the app's web service: runs the licence server until the process is killed.
using System;
using System.Threading;

namespace StubServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8086;
            using (LicenceServer server = LicenceServer.Start(port))
            {
                Console.WriteLine("Listening on http://127.0.0.1:" + server.Port + "/");
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
