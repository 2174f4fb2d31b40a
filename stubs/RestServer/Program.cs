/*
 * Starts the stand-in application server (see RestServer.cs) on 127.0.0.1 and the port given as
 * the first argument (8765 when none is given), until the process is stopped.
 */
using System;
using System.Threading;

namespace RestServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8765;
            var stopped = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) => { e.Cancel = true; stopped.Set(); };
            using (var server = new AppServer(port))
            {
                server.Start();
                Console.WriteLine("Stand-in application server listening on " + server.Prefix);
                stopped.WaitOne();
            }
        }
    }
}
