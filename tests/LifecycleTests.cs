using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BELROREL.ServiceBus.Controller;
using Xunit;

public class LifecycleTests : BusTest
{
    [Fact]
    public void BusErrorsCarryTheirCodeAndReturnFalse()
    {
        using var receiver = new BUSMessageReceiver();
        // The 500 ms sleep makes the later Send with a 100 ms timeout run out, which is the -3
        // case.
        receiver.OnMessage(1, (sender, e) => Thread.Sleep(500));
        Wait(receiver, "R", 1);
        using var client = new BUSMessageClient();
        var errors = new List<EventArgs_BUSError>();
        client.OnBusError = (sender, e) => errors.Add(e);
        // The first two expected codes, -4 and -4, come from these calls made before ConnectTo.
        Assert.False(client.Send("R", 1, "before ConnectTo"));
        Assert.False(client.Post("R", 1, "before ConnectTo"));
        client.ConnectTo(Local);
        client.SetSourceID("R");
        client.SetSourceID("C");
        Assert.False(client.Send("Nobody", 1, "m"));
        Assert.False(client.Send("R", 2, "m"));
        Assert.False(client.Send("R", 1, "m", 100));
        Assert.Equal(new[] { -4, -4, -5, -1, -2, -3 }, errors.Select(e => e.ErrorCode));
        Assert.All(errors, e => Assert.NotEmpty(e.ErrorMessage));
        Assert.Equal("R", errors[2].SourceID);
        Assert.Equal((1u, "C", "Nobody"), (errors[3].Command, errors[3].SourceID, errors[3].TargetID));
    }

    [Fact]
    public void HandlerErrorCodeRaisesOnAppError()
    {
        using var receiver = new BUSMessageReceiver();
        // A non-zero ErrorCode set by the handler is expected to reach the client through
        // OnAppError, with AckMessage as its message, and to make Send return false.
        receiver.OnMessage(1, (sender, e) => { e.ErrorCode = 7; e.AckMessage = "refused"; });
        Wait(receiver, "R", 1);
        using var client = Client("C");
        EventArgs_BUSError error = null;
        client.OnAppError = (sender, e) => error = e;
        Assert.False(client.Send("R", 1, "m"));
        Assert.Equal((7, "refused", 1u, "C", "R"), (error.ErrorCode, error.ErrorMessage, error.Command, error.SourceID, error.TargetID));
    }

    [Fact]
    public void ReceiverRecoversWithItsSubscriptions()
    {
        using var receiver = new BUSMessageReceiver();
        var events = new ConcurrentQueue<string>();
        receiver.OnServerOnline = () => events.Enqueue("online");
        receiver.OnHeartbeat = () => events.Enqueue("heartbeat");
        receiver.OnServerOffline = () => events.Enqueue("offline");
        receiver.OnServerRecovered = () => events.Enqueue("recovered");
        receiver.OnMessage(1, (sender, e) => e.AckMessage = "handled");
        Wait(receiver, "R", 1);
        using var client = Client("C");
        Assert.True(Eventually(() => events.Contains("online") && events.Contains("heartbeat")));
        Server.Stop();
        Assert.True(Eventually(() => events.Contains("offline")));
        Server = Start(6060, 1000);
        Assert.True(Eventually(() => events.Contains("recovered") && client.IsOnline("R")));
        string ack = null;
        Assert.True(client.Send("R", 1, "m", ref ack));
        Assert.Equal("handled", ack);
    }

    [Fact]
    public void SilentBusIsAGlitch()
    {
        Server.Stop();
        // heartbeatMs 0 starts no timer, so the receiver gets no heartbeat frames at all.
        Server = Start(6060, 0);
        using var receiver = new BUSMessageReceiver();
        bool glitch = false;
        receiver.OnServerGlitch = () => glitch = true;
        Wait(receiver, "R", 1);
        Assert.True(Eventually(() => glitch));
    }

    [Fact]
    public void DisposeEndsStartWaitAndTheBusDropsTheID()
    {
        // Not in a using block, because it is disposed partway through the test.
        var receiver = new BUSMessageReceiver();
        Thread waiting = Wait(receiver, "R", 1);
        using var client = Client("C");
        Assert.True(client.IsOnline("R"));
        receiver.Dispose();
        Assert.True(waiting.Join(2000));
        Assert.True(Eventually(() => !client.IsOnline("R")));
    }
}
