// With the bus stand-in running (dotnet run --project stubs/BusServer): a receiver "Echo" answers a
// text upper-cased and a BLOB reversed.
using System;
using System.Linq;
using System.Threading;
using BELROREL.ServiceBus.Controller;

var echo = new BUSBLOBReceiver();
echo.ConnectTo("127.0.0.1");
echo.SetSourceID("Echo");
echo.OnMessage(1, (sender, e) => e.AckMessage = e.Message.ToUpper());
echo.OnBLOB(1, (sender, e) => e.AckBLOB = e.BLOB.Reverse().ToArray());
echo.Subscribe(1);
new Thread(echo.StartWait) { IsBackground = true }.Start();

var client = new BUSBLOBClient();
client.OnBusError = (sender, e) => Console.WriteLine(e);
client.ConnectTo("127.0.0.1");
client.SetSourceID("Example");
string ack = null;
byte[] ackBLOB = null;
client.Send("Echo", 1, "hello bus", ref ack);
Console.WriteLine(ack);
client.SendBLOB("Echo", 1, new byte[] { 1, 2, 3, 4 }, ref ackBLOB);
Console.WriteLine(string.Join(", ", ackBLOB ?? new byte[0]));
Console.WriteLine(client.IsOnline("Echo"));
Console.WriteLine(client.IsOnline("nobody"));
client.Dispose();
echo.Dispose();
