/*
 * Backs the bus classes with eight-byte cells that each store a GCHandle to a managed BUSLink or
 * BUSRelay, and forwards each bus call to the object found through that handle. A relay cell is
 * allocated first and passed to a client or receiver allocator, which builds the link around the
 * relay's object. Receiver cells can start empty and be filled later by a My*Receiver_Alloc call.
 * DString and WString are four-byte keys into a locked string table, and MEVT_DEFAULT holds the
 * shared default timeout.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>
/// Its four bytes are read as the int key that CopyFrom and Release work on.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size=4), NativeCppClass]
internal struct DString
{
    /// <summary>
    /// Gives target a fresh key to the same text rather than sharing source's key, so releasing one
    /// handle leaves the other intact.
    /// </summary>
    [SpecialName]
    public static unsafe void CopyFrom(DString* target, DString* source)
    {
        Module1.DString_CopyFrom(target, source);
    }

    /// <summary>
    /// Removes the entry and zeroes the handle. For a zero or unknown key, only the zeroing has any
    /// effect.
    /// </summary>
    [SpecialName]
    public static unsafe void Release(DString* value)
    {
        Module1.DString_Release(value);
    }
}

/// <summary>
/// Uses the same table and the same key counter as DString, so DString and WString keys never
/// coincide.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size=4), NativeCppClass]
internal struct WString
{
    [SpecialName]
    public static unsafe void CopyFrom(WString* target, WString* source)
    {
        Module1.WString_CopyFrom(target, source);
    }

    [SpecialName]
    public static unsafe void Release(WString* value)
    {
        Module1.WString_Release(value);
    }
}

// The native cells. Each holds the GCHandle of the managed object that does its work, so that a
// pointer to one kind can be cast to another (MessageClient* to Client*, MyBLOBReceiver* to
// BaseReceiver*) and still reach it.
[StructLayout(LayoutKind.Sequential, Size=8), NativeCppClass]
public struct Client { }

[StructLayout(LayoutKind.Sequential, Size=8), NativeCppClass]
public struct MessageClient { }

[StructLayout(LayoutKind.Sequential, Size=8), NativeCppClass]
public struct BLOBClient { }

[StructLayout(LayoutKind.Sequential, Size=8), NativeCppClass]
public struct FixedMessageClient { }

[StructLayout(LayoutKind.Sequential, Size=8), NativeCppClass]
public struct FixedBLOBClient { }

[StructLayout(LayoutKind.Sequential, Size=8), NativeCppClass]
public struct BaseReceiver { }

[StructLayout(LayoutKind.Sequential, Size=8), NativeCppClass]
public struct MyMessageReceiver { }

[StructLayout(LayoutKind.Sequential, Size=8), NativeCppClass]
public struct MyBLOBReceiver { }

[StructLayout(LayoutKind.Sequential, Size=8), NativeCppClass]
public struct MyFixedMessageReceiver { }

/// <summary>
/// Relay cells hold a BUSRelay, not a BUSLink, so FreeCell frees their handle without closing
/// anything.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size=8), NativeCppClass]
public struct BUSClientRelay { }

[StructLayout(LayoutKind.Sequential, Size=8), NativeCppClass]
public struct BUSReceiverRelay { }

/// <summary>
/// The native routines that the managed classes call. Each forwards to the BUSLink or BUSRelay whose
/// GCHandle the cell holds.
/// </summary>
internal static unsafe class Module1
{
    /// <summary>
    /// The process-wide default timeout in milliseconds, 5000 at start.
    /// </summary>
    internal static readonly int* MEVT_DEFAULT = NewDefault();

    // The string table behind DString and WString handles; 0 is no entry.
    private static readonly Dictionary<int, string> Strings = new Dictionary<int, string>();

    /// <summary>
    /// Last key handed out. Only CopyString advances it, under the Strings lock, so a released key
    /// is not handed out again.
    /// </summary>
    private static int LastString;

    /// <summary>
    /// The memory comes from NativeMemory, outside the garbage-collected heap, so the pointer stays
    /// fixed. Nothing here frees it.
    /// </summary>
    private static int* NewDefault()
    {
        int* value = (int*)NativeMemory.Alloc(sizeof(int));
        *value = 5000;
        return value;
    }

    /// <summary>
    /// Stores the new default and returns the previous one.
    /// </summary>
    internal static int BUSClient_SetDefTimeOut(int msTimeOut)
    {
        // From the start value, SetDefTimeOut(2000) returns 5000 and leaves 2000 for later
        // readers.
        int previous = *MEVT_DEFAULT;
        *MEVT_DEFAULT = msTimeOut;
        return previous;
    }

    internal static void DString_CopyFrom(DString* target, DString* source) => CopyString((int*)target, (int*)source);

    internal static void DString_Release(DString* value) => ReleaseString((int*)value);

    internal static void WString_CopyFrom(WString* target, WString* source) => CopyString((int*)target, (int*)source);

    internal static void WString_Release(WString* value) => ReleaseString((int*)value);

    /// <summary>
    /// If source holds 3, mapped to "abc", and LastString is 10, then target gets 11, mapped to
    /// "abc", and key 3 stays as it was.
    /// </summary>
    private static void CopyString(int* target, int* source)
    {
        lock (Strings)
        {
            // A missing key, such as 0, leaves text null, and a new entry holding null is still
            // created.
            Strings.TryGetValue(*source, out string text);
            Strings[++LastString] = text;
            *target = LastString;
        }
    }

    private static void ReleaseString(int* value)
    {
        lock (Strings)
        {
            // Removing an absent key does nothing. The handle is zeroed after the lock is left in
            // either case.
            Strings.Remove(*value);
        }
        *value = 0;
    }

    /// <summary>
    /// A new cell holding target, or nothing yet when target is null.
    /// </summary>
    private static T* NewCell<T>(object target) where T : unmanaged
    {
        // Always eight zeroed bytes, which matches the declared size of each cell struct. A zero
        // IntPtr marks the cell as empty for FreeCell.
        T* cell = (T*)NativeMemory.AllocZeroed(8);
        if (target != null)
        {
            SetCell(cell, target);
        }
        return cell;
    }

    /// <summary>
    /// GCHandle.Alloc with the default type keeps target alive until the handle is freed. This
    /// keeps a relay's delegates reachable while only native memory points at the relay.
    /// </summary>
    private static void SetCell(void* cell, object target) => *(IntPtr*)cell = GCHandle.ToIntPtr(GCHandle.Alloc(target));

    /// <summary>
    /// An empty cell holds IntPtr.Zero, and GCHandle.FromIntPtr throws InvalidOperationException on
    /// it. Any forwarder called on an unfilled receiver cell therefore throws here.
    /// </summary>
    private static object Target(void* cell) => GCHandle.FromIntPtr(*(IntPtr*)cell).Target;

    /// <summary>
    /// The cast throws InvalidCastException if the cell holds a BUSRelay. Relay below fails the
    /// same way on a cell holding a BUSLink.
    /// </summary>
    private static BUSLink Link(void* cell) => (BUSLink)Target(cell);

    private static BUSRelay Relay(void* cell) => (BUSRelay)Target(cell);

    /// <summary>
    /// Closes the link the cell holds, if any, and frees the cell; a null cell is skipped.
    /// </summary>
    private static void FreeCell(void* cell)
    {
        if (cell == null)
        {
            return;
        }
        // A cell that is still empty, such as a receiver cell that was never filled, goes straight
        // to freeing its memory.
        if (*(IntPtr*)cell != IntPtr.Zero)
        {
            GCHandle handle = GCHandle.FromIntPtr(*(IntPtr*)cell);
            (handle.Target as BUSLink)?.Close();
            // The handle is freed after Close returns, so the link stays reachable while it
            // closes.
            handle.Free();
        }
        // After this the caller's pointer no longer refers to allocated memory and must not be
        // passed in again.
        NativeMemory.Free(cell);
    }

    /// <summary>
    /// The client relay carries only the two error delegates. The receiver relay below carries the
    /// five connection-state delegates and gets its message and BLOB delegates later.
    /// </summary>
    internal static BUSClientRelay* BUSClientRelay_Alloc(_ErrorDelegate onAppError, _ErrorDelegate onBusError) =>
        NewCell<BUSClientRelay>(new BUSRelay { OnAppError = onAppError, OnBusError = onBusError });

    internal static BUSReceiverRelay* BUSReceiverRelay_Alloc(_VoidVoidDelegate onHeartbeat, _VoidVoidDelegate onServerGlitch, _VoidVoidDelegate onServerOffline, _VoidVoidDelegate onServerOnline, _VoidVoidDelegate onServerRecovered) =>
        NewCell<BUSReceiverRelay>(new BUSRelay { OnHeartbeat = onHeartbeat, OnServerGlitch = onServerGlitch, OnServerOffline = onServerOffline, OnServerOnline = onServerOnline, OnServerRecovered = onServerRecovered });

    /// <summary>
    /// Replaces any message delegate the relay already held. The BUSRelay is looked up through the
    /// cell on each call.
    /// </summary>
    internal static void BUSReceiverRelay_SetMessage(BUSReceiverRelay* relay, _MessageDelegate onMessage) => Relay(relay).OnMessage = onMessage;

    internal static void BUSReceiverRelay_SetBLOB(BUSReceiverRelay* relay, _BLOBDelegate onBLOB) => Relay(relay).OnBLOB = onBLOB;

    internal static void BUSClientRelay_Release(BUSClientRelay* relay) => FreeCell(relay);

    internal static void BUSReceiverRelay_Release(BUSReceiverRelay* relay) => FreeCell(relay);

    /// <summary>
    /// Uses fixed port 6060 and zero channels. The fixed allocators below take both values from the
    /// caller.
    /// </summary>
    internal static MessageClient* MessageClient_Alloc(BUSClientRelay* relay) => NewCell<MessageClient>(new BUSLink(Relay(relay), 6060, 0));

    internal static BLOBClient* BLOBClient_Alloc(BUSClientRelay* relay) => NewCell<BLOBClient>(new BUSLink(Relay(relay), 6060, 0));

    internal static FixedMessageClient* FixedMessageClient_Alloc(BUSClientRelay* relay, int port, int nbOfChannel) =>
        NewCell<FixedMessageClient>(new BUSLink(Relay(relay), port, nbOfChannel));

    internal static FixedBLOBClient* FixedBLOBClient_Alloc(BUSClientRelay* relay, int port, int nbOfChannel) =>
        NewCell<FixedBLOBClient>(new BUSLink(Relay(relay), port, nbOfChannel));

    /// <summary>
    /// An empty receiver cell; the leaf's My*Receiver_Alloc creates the receiver in it.
    /// </summary>
    internal static BaseReceiver* BaseReceiver_Alloc() => NewCell<BaseReceiver>(null);

    /// <summary>
    /// Writes a new handle over the cell without freeing one already there, so the cell is expected
    /// to be empty, as BaseReceiver_Alloc returns it.
    /// </summary>
    internal static void MyMessageReceiver_Alloc(MyMessageReceiver* receiver, BUSReceiverRelay* relay) => SetCell(receiver, new BUSLink(Relay(relay), 6060, 0));

    internal static void MyBLOBReceiver_Alloc(MyBLOBReceiver* receiver, BUSReceiverRelay* relay) => SetCell(receiver, new BUSLink(Relay(relay), 6060, 0));

    /// <summary>
    /// Takes the port from the caller but always passes 0 channels.
    /// </summary>
    internal static void MyFixedMessageReceiver_Alloc(MyFixedMessageReceiver* receiver, BUSReceiverRelay* relay, int port) => SetCell(receiver, new BUSLink(Relay(relay), port, 0));

    internal static void Client_ConnectTo(Client* client, string ipAddress) => Link(client).ConnectTo(ipAddress);

    internal static string Client_GetConnectIPAddress(Client* client) => Link(client).IPAddress;

    /// <summary>
    /// The string SetSourceID returns is discarded here. Client_SetUniqueSourceID below passes true
    /// and returns it.
    /// </summary>
    internal static void Client_SetSourceID(Client* client, string sourceID) => Link(client).SetSourceID(sourceID, false);

    internal static string Client_SetUniqueSourceID(Client* client, string sourceID) => Link(client).SetSourceID(sourceID, true);

    internal static string Client_GetSourceID(Client* client) => Link(client).SourceID;

    internal static bool Client_SetTcpNoDelay(Client* client, bool bSet) => Link(client).SetTcpNoDelay(bSet);

    internal static bool Client_BUSSetting(Client* client, uint command, string key, string value) => Link(client).BUSSetting(command, key, value);

    internal static bool Client_IsOnline(Client* client, string targetID) => Link(client).IsOnline(targetID);

    /// <summary>
    /// The reply text and reply bytes come back through the ref parameters. The bool is the link's
    /// own result.
    /// </summary>
    internal static bool Client_Send(Client* client, string targetID, uint command, string message, byte[] blob, ref string ackMessage, ref byte[] ackBLOB, int msTimeOut) =>
        Link(client).Send(targetID, command, message, blob, ref ackMessage, ref ackBLOB, msTimeOut);

    internal static bool Client_Post(Client* client, string targetID, uint command, string message, byte[] blob) => Link(client).Post(targetID, command, message, blob);

    /// <summary>
    /// Frees the cell whatever its kind. Callers pass MessageClient and other client cells cast to
    /// Client*.
    /// </summary>
    internal static void Client_Release(Client* client) => FreeCell(client);

    internal static void BaseReceiver_ConnectTo(BaseReceiver* receiver, string ipAddress) => Link(receiver).ConnectTo(ipAddress);

    internal static string BaseReceiver_GetConnectIPAddress(BaseReceiver* receiver) => Link(receiver).IPAddress;

    internal static void BaseReceiver_SetSourceID(BaseReceiver* receiver, string sourceID) => Link(receiver).SetSourceID(sourceID, false);

    internal static string BaseReceiver_SetUniqueSourceID(BaseReceiver* receiver, string sourceID) => Link(receiver).SetSourceID(sourceID, true);

    internal static string BaseReceiver_GetSourceID(BaseReceiver* receiver) => Link(receiver).SourceID;

    internal static bool BaseReceiver_SetTcpNoDelay(BaseReceiver* receiver, bool bSet) => Link(receiver).SetTcpNoDelay(bSet);

    internal static bool BaseReceiver_BUSSetting(BaseReceiver* receiver, uint command, string key, string value) => Link(receiver).BUSSetting(command, key, value);

    internal static bool BaseReceiver_Subscribe(BaseReceiver* receiver, uint command, int msTimeOut) => Link(receiver).Subscribe(command, msTimeOut);

    internal static void BaseReceiver_StartWait(BaseReceiver* receiver) => Link(receiver).StartWait();

    internal static void BaseReceiver_StopWait(BaseReceiver* receiver) => Link(receiver).StopWait();

    internal static void BaseReceiver_Release(BaseReceiver* receiver) => FreeCell(receiver);
}
