// Stand-in for the game's server (gate and connector): the console program. It starts the server,
// then hands each line of its standard input to Server.HandleInput ("ROUTE JSON" pushes a body;
// "state" prints accounts and tables; "quit" stops). After the input ends it keeps serving until the
// process is stopped.
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var server = new Server();
            try
            {
                server.Start();
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("cannot listen on 127.0.0.1 ports " + server.GatePort + " and " + server.ConnectorPort + ": " + e.Message);
                return 1;
            }
            var stopped = new ManualResetEventSlim();
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stopped.Set();
            };
            var terminate = PosixSignalRegistration.Create(PosixSignal.SIGTERM, context =>
            {
                context.Cancel = true;
                stopped.Set();
            });
            var input = new Thread(() =>
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    if (line.Trim() == "quit")
                    {
                        stopped.Set();
                        return;
                    }
                    server.HandleInput(line);
                }
                Console.WriteLine("input closed; serving until stopped (Ctrl+C)");
            });
            input.IsBackground = true;
            input.Start();
            stopped.Wait();
            terminate.Dispose();
            server.Stop();
            return 0;
        }
    }
}
