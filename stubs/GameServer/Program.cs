// Stand-in for the game's server: runs it alone. Arguments: [port [data file]]; prints the API address
// and serves until Ctrl+C, SIGTERM, or the end of input when input is a terminal.
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Server server = new Server(args.Length > 1 ? args[1] : null);
            Console.WriteLine(server.Start(args.Length > 0 ? int.Parse(args[0]) : 0));

            ManualResetEvent done = new ManualResetEvent(false);
            Console.CancelKeyPress += delegate(object sender, ConsoleCancelEventArgs e) { e.Cancel = true; done.Set(); };
            using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, delegate(PosixSignalContext c) { c.Cancel = true; done.Set(); }))
            {
                // Redirected input (a background run reads /dev/null) does not stop the server.
                if (!Console.IsInputRedirected)
                {
                    Thread input = new Thread(delegate() { while (Console.ReadLine() != null) { } done.Set(); });
                    input.IsBackground = true;
                    input.Start();
                }
                done.WaitOne();
            }
            server.Stop();
        }
    }
}
