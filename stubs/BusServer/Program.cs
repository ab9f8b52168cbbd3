// Stand-in for the message bus server, an outside program that can't be had here.
// dotnet run --project stubs/BusServer -- [port] [heartbeatMs]   (6060, 1000; 0 = no heartbeats)
using System;
using System.Threading;

int port = args.Length > 0 ? int.Parse(args[0]) : 6060;
int heartbeatMs = args.Length > 1 ? int.Parse(args[1]) : 1000;
new Stubs.BusServer(port, heartbeatMs).Start();
Console.WriteLine($"bus stand-in listening on 127.0.0.1:{port}, heartbeat {heartbeatMs} ms");
Thread.Sleep(Timeout.Infinite);
