// Stand-in application server: hosts AppServerService on loopback until its input ends.
using System;

namespace AppServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8523;
            var host = AppServerService.Open(port);
            Console.WriteLine("listening on port " + port);
            while (Console.ReadLine() != null)
            {
            }
            host.Close();
        }
    }
}
