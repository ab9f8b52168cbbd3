using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BELROREL.ServiceBus.Controller;
using Xunit;

public class BLOBTests : BusTest
{
    [Fact]
    public void SendBLOBAndPostBLOBCarryTheBytesBothWays()
    {
        using var receiver = new BUSBLOBReceiver();
        var seen = new List<string>();
        // The handler's AckMessage and AckBLOB are what the Send variants with ref arguments are
        // expected to hand back; each entry records command, sender, message and the bytes joined
        // by dots, so {1, 2, 3} reads 1.2.3.
        receiver.OnBLOB(1, (sender, e) => { seen.Add($"{e.Command} {e.SourceID} {e.Message} {string.Join(".", e.BLOB)}"); e.AckMessage = "ok"; e.AckBLOB = new byte[] { 9 }; });
        receiver.OnMessage(1, (sender, e) => { seen.Add("text " + e.Message); e.AckMessage = "text ok"; });
        EventArgs_BUSBLOB unrouted = null;
        // Catches frames for a subscribed command that has no handler; command 2 is subscribed
        // below, but handlers exist only for command 1.
        receiver.OnBLOBNoResponse = (sender, e) => unrouted = e;
        Wait(receiver, "R", 1);
        Assert.True(receiver.Subscribe(2));
        using var client = new BUSBLOBClient();
        client.ConnectTo(Local);
        client.SetSourceID("C");
        byte[] blob = { 1, 2, 3 };
        string ack = null;
        byte[] ackBLOB = null;
        Assert.True(client.SendBLOB("R", 1, "m", blob, ref ack, ref ackBLOB, 2000));
        Assert.Equal("ok", ack);
        Assert.Equal(new byte[] { 9 }, ackBLOB);
        (ack, ackBLOB) = (null, null);
        Assert.True(client.SendBLOB("R", 1, "m", blob, ref ack, ref ackBLOB));
        Assert.Equal("ok", ack);
        Assert.Equal(new byte[] { 9 }, ackBLOB);
        ack = null;
        Assert.True(client.SendBLOB("R", 1, "m", blob, ref ack));
        Assert.Equal("ok", ack);
        ackBLOB = null;
        Assert.True(client.SendBLOB("R", 1, "m", blob, ref ackBLOB));
        Assert.Equal(new byte[] { 9 }, ackBLOB);
        Assert.True(client.SendBLOB("R", 1, "m", blob));
        ackBLOB = null;
        // Without a message argument the handler sees an empty Message, which shows in the
        // expected list as two spaces between C and 1.2.3.
        Assert.True(client.SendBLOB("R", 1, blob, ref ackBLOB));
        Assert.Equal(new byte[] { 9 }, ackBLOB);
        Assert.True(client.SendBLOB("R", 1, blob));
        Assert.True(client.PostBLOB("R", 1, "m", blob));
        Assert.True(client.PostBLOB("R", 1, blob));
        Assert.True(client.Send("R", 1, "t", ref ack));
        Assert.Equal("text ok", ack);
        // Five sends with m, two without, then the posts with and without m, then the text
        // message. The posts return without waiting, so this order holds only if the receiver
        // handled them before the text Send got its acknowledgement.
        Assert.Equal(Enumerable.Repeat("1 C m 1.2.3", 5).Concat(new[] { "1 C  1.2.3", "1 C  1.2.3", "1 C m 1.2.3", "1 C  1.2.3", "text t" }), seen);
        // Command 2 has no BLOB handler, so the bytes are expected at OnBLOBNoResponse while the
        // send still succeeds.
        Assert.True(client.SendBLOB("R", 2, blob));
        Assert.Equal(blob, unrouted.BLOB);
    }

    [Theory]
    [InlineData(1, false)]
    [InlineData(2, true)]
    public void FixedClientLetsNbOfChannelSendsWaitAtOnce(int channels, bool secondGoesThrough)
    {
        var server = Start(6070, 1000);
        try
        {
            // "Stuck" never runs StartWait, so a send to it waits for its whole timeout.
            using var stuck = new FixedMessageReceiverBase(6070);
            using var echo = new FixedMessageReceiverBase(6070);
            foreach (var (receiver, id) in new[] { (stuck, "Stuck"), (echo, "Echo") })
            {
                receiver.ConnectTo(Local);
                receiver.SetSourceID(id);
                Assert.True(receiver.Subscribe(1));
            }
            new Thread(echo.StartWait) { IsBackground = true }.Start();
            using var client = new BUSFixedBLOBClient(6070, channels);
            client.ConnectTo(Local);
            client.SetSourceID("C");
            Assert.True(client.SendBLOB("Echo", 1, new byte[] { 1 }));
            new Thread(() => client.Send("Stuck", 1, "waits", 3000)) { IsBackground = true }.Start();
            // Gives the Stuck send time to be under way before the second send starts.
            Thread.Sleep(300);
            // With one channel the second send has to wait behind the Stuck one and fails within
            // its 500 ms; with two it takes the free channel and Echo answers.
            Assert.Equal(secondGoesThrough, client.Send("Echo", 1, "second", 500));
        }
        finally
        {
            server.Stop();
        }
    }

    [Fact]
    public void FixedReceiverOnItsPortAcknowledgesEmpty()
    {
        // A 200 ms heartbeat lets the heartbeat event arrive well inside the 6 s that Eventually
        // allows.
        var server = Start(6070, 200);
        try
        {
            // No OnMessage handler is registered on this receiver.
            using var receiver = new FixedMessageReceiverBase(6070);
            var events = new ConcurrentQueue<string>();
            receiver.OnServerOnline = () => events.Enqueue("online");
            receiver.OnHeartbeat = () => events.Enqueue("heartbeat");
            receiver.ConnectTo(Local);
            receiver.SetSourceID("Fixed");
            Assert.True(receiver.Subscribe(1));
            new Thread(receiver.StartWait) { IsBackground = true }.Start();
            Assert.True(Eventually(() => events.Contains("online") && events.Contains("heartbeat")));
            using var client = new BUSFixedMessageClient(6070);
            client.ConnectTo(Local);
            client.SetSourceID("C");
            string ack = null;
            Assert.True(client.Send("Fixed", 1, "m", ref ack));
            // With no handler for command 1, the acknowledgement expected back is the empty
            // string, not null.
            Assert.Equal("", ack);
        }
        finally
        {
            server.Stop();
        }
    }
}
