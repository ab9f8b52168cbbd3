using System.Collections.Generic;
using System.Threading;
using BELROREL.ServiceBus.Controller;
using Xunit;

public class TextTests : BusTest
{
    [Fact]
    public void ConnectToAndSourceIDs()
    {
        using var first = new BUSMessageClient();
        using var second = new BUSMessageClient();
        first.ConnectTo(Local);
        first.SetSourceID("X");
        second.ConnectTo(Local);
        Assert.Equal(Local, first.GetConnectIPAddress());
        Assert.Equal("X", first.GetSourceID());
        Assert.Equal("X_1", second.SetUniqueSourceID("X"));
        Assert.Equal("X_1", second.GetSourceID());
    }

    [Fact]
    public void IsOnlineAsksTheBus()
    {
        using var asker = Client("Asker");
        var peer = Client("Peer");
        Assert.True(asker.IsOnline("Peer"));
        Assert.False(asker.IsOnline("Unknown"));
        peer.Dispose();
        Assert.True(Eventually(() => !asker.IsOnline("Peer")));
    }

    [Fact]
    public void SendReachesTheFirstHandlerAndBringsItsAckBack()
    {
        using var receiver = new BUSMessageReceiver();
        var seen = new List<string>();
        receiver.OnMessage(1, (sender, e) => { seen.Add($"{e.Command} {e.SourceID} {e.TargetID} {e.Message}"); e.AckMessage = "ack " + e.Message; });
        // A second handler for the same command; the expected list holds no entry from it, so only
        // the first registered handler is expected to run.
        receiver.OnMessage(1, (sender, e) => seen.Add("second handler"));
        EventArgs_BUSMessage unrouted = null;
        // Receives frames for command 2, which is subscribed below but has no handler.
        receiver.OnMessageNoResponse = (sender, e) => unrouted = e;
        Thread waiting = Wait(receiver, "R", 1);
        Assert.True(receiver.Subscribe(2));
        using var client = Client("C");
        string ack = null;
        Assert.True(client.Send("R", 1, "a", ref ack, 2000));
        Assert.Equal("ack a", ack);
        // ack still holds the previous answer; the assertion shows this Send overwrote it.
        Assert.True(client.Send("R", 1, "b", ref ack));
        Assert.Equal("ack b", ack);
        Assert.True(client.Send("R", 1, "c", 2000));
        Assert.True(client.Send("R", 1, "d"));
        Assert.Equal(new[] { "1 C R a", "1 C R b", "1 C R c", "1 C R d" }, seen);
        // With no handler for command 2 the frame goes to OnMessageNoResponse, and Send still
        // returns true.
        Assert.True(client.Send("R", 2, "no handler"));
        Assert.Equal("no handler", unrouted.Message);
        // StopWait is expected to make StartWait return, which the Join checks within 2 s.
        receiver.StopWait();
        Assert.True(waiting.Join(2000));
    }

    [Fact]
    public void PostAndForwardReachTheHandler()
    {
        using var receiver = new BUSMessageReceiver();
        var seen = new List<string>();
        receiver.OnMessage(1, (sender, e) => seen.Add(e.Message));
        Wait(receiver, "R", 1);
        using var client = Client("C");
        Assert.True(client.Post("R", 1, "posted"));
        Assert.True(client.Forward("R", 1, "forwarded"));
        // Post and Forward return without waiting for the handler, so the count is polled.
        Assert.True(Eventually(() => seen.Count == 2));
        Assert.Equal(new[] { "posted", "forwarded" }, seen);
    }

    [Fact]
    public void SetDefTimeOutGivesThePreviousAndChangesTheDefault()
    {
        using var receiver = new BUSMessageReceiver();
        receiver.OnMessage(1, (sender, e) => Thread.Sleep(600));
        Wait(receiver, "R", 1);
        using var client = Client("C");
        // SetDefTimeOut is static and returns the timeout it replaces: the default is expected to
        // be 5000 ms, and setting 300 a second time returns 300.
        int previous = BUSClient.SetDefTimeOut(300);
        try
        {
            Assert.Equal(5000, previous);
            Assert.Equal(300, BUSClient.SetDefTimeOut(300));
            // The handler sleeps 600 ms, longer than the 300 ms default now in force, so a Send
            // without a timeout argument fails.
            Assert.False(client.Send("R", 1, "slow"));
        }
        finally
        {
            // Restores the default, because it is shared by every client in the tests that follow.
            BUSClient.SetDefTimeOut(previous);
        }
    }

    [Fact]
    public void TcpNoDelayAndSettingsNeedTheLink()
    {
        using var client = new BUSMessageClient();
        // Both calls need the connection and are expected to fail before ConnectTo, then succeed
        // after it.
        Assert.False(client.SetTcpNoDelay(true));
        Assert.False(client.BUSSetting(1, "key", "value"));
        client.ConnectTo(Local);
        Assert.True(client.SetTcpNoDelay(true));
        Assert.True(client.BUSSetting(1, "key", "value"));
    }
}
