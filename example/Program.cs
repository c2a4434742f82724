using System;

namespace ARBodyHost
{
    // Starts the app at its splash scene and reads one command a line (see Host).
    public static class Program
    {
        public static void Main(string[] args)
        {
            Host host = new Host();
            host.Start();
            string line;
            while ((line = Console.ReadLine()) != null && host.Execute(line))
            {
            }
        }
    }
}
