using System;
using System.Threading;
using BELROREL.ServiceBus.Controller;
using Stubs;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs each test against the bus stand-in started in-process on 127.0.0.1:6060, one test at a time.
/// </summary>
public abstract class BusTest : IDisposable
{
    protected const string Local = "127.0.0.1";

    protected BusServer Server = Start(6060, 1000);

    public void Dispose() => Server.Stop();

    protected static BusServer Start(int port, int heartbeatMs)
    {
        var server = new BusServer(port, heartbeatMs);
        server.Start();
        return server;
    }

    /// <summary>
    /// Connects the receiver as id, subscribes it to command and runs StartWait on its own thread.
    /// </summary>
    protected static Thread Wait<T>(T receiver, string id, uint command) where T : iClient, iMessageReceiver
    {
        receiver.ConnectTo(Local);
        receiver.SetSourceID(id);
        Assert.True(receiver.Subscribe(command));
        var thread = new Thread(receiver.StartWait) { IsBackground = true };
        thread.Start();
        return thread;
    }

    protected static BUSMessageClient Client(string id)
    {
        var client = new BUSMessageClient();
        client.ConnectTo(Local);
        client.SetSourceID(id);
        return client;
    }

    /// <summary>
    /// Whether condition holds within 6 s.
    /// </summary>
    protected static bool Eventually(Func<bool> condition)
    {
        for (int i = 0; i < 60 && !condition(); i++)
        {
            Thread.Sleep(100);
        }
        return condition();
    }
}
