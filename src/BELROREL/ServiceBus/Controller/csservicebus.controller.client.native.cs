/*
 * Binds the managed client and receiver base classes to native cells kept in m_Client or
 * m_Receiver plus a relay in m_Relay. Each constructor first allocates a relay from the object's
 * own relay delegates, then allocates the client or receiver cell. All other members forward to
 * one Module1 entry point, casting the stored pointer to Client* or BaseReceiver*, so one family
 * of entry points serves every client class and another serves every receiver class. The many
 * Send, SendBLOB and PostBLOB overloads end in a single Client_Send or Client_Post call. Whatever
 * the caller left out is filled with null, a discarded local, or the default timeout read through
 * *Module1.MEVT_DEFAULT. Release frees the cell before its relay and then clears both fields.
 */
namespace BELROREL.ServiceBus.Controller {
    using System.Runtime.InteropServices;

    public partial class MessageClientBase {

        /// <summary>
        /// Allocates the relay with both error relays, then the client that raises through it.
        /// </summary>
        public unsafe MessageClientBase() {
            // The relay is built first because MessageClient_Alloc takes it as its argument. Both
            // error delegates are bound to this instance, so errors raised through the relay reach
            // OnAppErrorRelay and OnBusErrorRelay of this same object.
            this.m_Relay = Module1.BUSClientRelay_Alloc(new _ErrorDelegate(this.OnAppErrorRelay), new _ErrorDelegate(this.OnBusErrorRelay));
            this.m_Client = Module1.MessageClient_Alloc(this.m_Relay);
        }

        /// <summary>
        /// The release step that Dispose runs: closes the link (no more reconnects) and frees both
        /// cells. Harmless when run twice.
        /// </summary>
        private unsafe void Release() {
            // The client goes before the relay it was allocated with, the reverse of the
            // constructor's order.
            Module1.Client_Release(((Client*)(this.m_Client)));
            Module1.BUSClientRelay_Release(this.m_Relay);
            // Both fields are cleared only after both release calls, so each call still receives
            // its live pointer; any later member call hands Module1 a null pointer.
            this.m_Client = null;
            this.m_Relay = null;
        }

        /// <summary>
        /// No managed copy of the address is kept; GetConnectIPAddress asks the native client for
        /// it instead.
        /// </summary>
        public unsafe void ConnectTo(string IPAddress) {
            Module1.Client_ConnectTo(((Client*)(this.m_Client)), IPAddress);
        }

        public unsafe string GetConnectIPAddress() {
            return Module1.Client_GetConnectIPAddress(((Client*)(this.m_Client)));
        }

        /// <summary>
        /// Returns nothing, so a caller that needs the id now in force reads it back with
        /// GetSourceID.
        /// </summary>
        public unsafe void SetSourceID(string SourceID) {
            Module1.Client_SetSourceID(((Client*)(this.m_Client)), SourceID);
        }

        /// <summary>
        /// The one id setter with a result, which is the string passed straight back from
        /// Client_SetUniqueSourceID.
        /// </summary>
        public unsafe string SetUniqueSourceID(string SourceID) {
            return Module1.Client_SetUniqueSourceID(((Client*)(this.m_Client)), SourceID);
        }

        public unsafe string GetSourceID() {
            return Module1.Client_GetSourceID(((Client*)(this.m_Client)));
        }

        /// <summary>
        /// U1 marshals the bool result as a single byte when the method is called across a native
        /// boundary; managed callers see an ordinary bool.
        /// </summary>
        [return : MarshalAs(UnmanagedType.U1)]
        public unsafe bool BUSSetting(uint COmmand, string Key, string Value) {
            // COmmand, Key and Value pass through unchanged, and the bool comes straight from the
            // native call.
            return Module1.Client_BUSSetting(((Client*)(this.m_Client)), COmmand, Key, Value);
        }

        [return : MarshalAs(UnmanagedType.U1)]
        public unsafe bool IsOnline(string TargetID) {
            // The example asks this for a receiver it registered and for an id nobody uses; the
            // answer is whatever Client_IsOnline gives.
            return Module1.Client_IsOnline(((Client*)(this.m_Client)), TargetID);
        }

        [return : MarshalAs(UnmanagedType.U1)]
        public unsafe bool Send(string TargetID, uint Command, string Message, ref string AckMessage, int msTimeOut) {
            // AckBLOB is a local passed by ref, so anything Client_Send puts there is dropped on
            // return and a text Send never shows a BLOB to its caller.
            byte[] AckBLOB = null;
            // A null BLOB argument is all that separates this text send from the BLOB sends, which
            // use the same entry point with the caller's array.
            return Module1.Client_Send(((Client*)(this.m_Client)), TargetID, Command, Message, null, ref AckMessage, ref AckBLOB, msTimeOut);
        }

        [return : MarshalAs(UnmanagedType.U1)]
        public bool Send(string TargetID, uint Command, string Message, int msTimeOut) {
            // AckMessage is a throw-away local, so this overload still passes msTimeOut on to
            // Client_Send but keeps none of the acknowledgement text.
            string AckMessage = null;
            return this.Send(TargetID, Command, Message, ref AckMessage, msTimeOut);
        }

        [return : MarshalAs(UnmanagedType.U1)]
        public unsafe bool Send(string TargetID, uint Command, string Message, ref string AckMessage) {
            // The default timeout is dereferenced at each call, so it is whatever that location
            // holds when Send runs, not a value fixed earlier; that pointer read is why the method
            // is unsafe.
            return this.Send(TargetID, Command, Message, ref AckMessage, *Module1.MEVT_DEFAULT);
        }

        [return : MarshalAs(UnmanagedType.U1)]
        public unsafe bool Send(string TargetID, uint Command, string Message) {
            // Two hops: this picks the default timeout, the msTimeOut overload supplies a
            // discarded AckMessage, and the five-argument overload supplies a discarded AckBLOB
            // before Client_Send.
            return this.Send(TargetID, Command, Message, *Module1.MEVT_DEFAULT);
        }

        [return : MarshalAs(UnmanagedType.U1)]
        public unsafe bool Post(string TargetID, uint Command, string Message) {
            // Post passes null as the BLOB and has neither acknowledgement nor timeout parameters,
            // so its bool is only what Client_Post returns.
            return Module1.Client_Post(((Client*)(this.m_Client)), TargetID, Command, Message, null);
        }

        /// <summary>
        /// The bus stamps the sender's own id on every message, so a forward is a post.
        /// </summary>
        [return : MarshalAs(UnmanagedType.U1)]
        public bool Forward(string TargetID, uint Command, string Message) {
            return this.Post(TargetID, Command, Message);
        }
    }

    public partial class BLOBClientBase {

        /// <summary>
        /// Allocates the relay with both error relays, then the client that raises through it.
        /// </summary>
        public unsafe BLOBClientBase() {
            // Same order as MessageClientBase; only the allocating call differs, so both classes
            // share the relay layout and every Client_* entry point below.
            this.m_Relay = Module1.BUSClientRelay_Alloc(new _ErrorDelegate(this.OnAppErrorRelay), new _ErrorDelegate(this.OnBusErrorRelay));
            this.m_Client = Module1.BLOBClient_Alloc(this.m_Relay);
        }

        /// <summary>
        /// The release step that Dispose runs: closes the link (no more reconnects) and frees both
        /// cells. Harmless when run twice.
        /// </summary>
        private unsafe void Release() {
            // Same two-step release as the message client: cell first, then relay, then both
            // fields cleared.
            Module1.Client_Release(((Client*)(this.m_Client)));
            Module1.BUSClientRelay_Release(this.m_Relay);
            this.m_Client = null;
            this.m_Relay = null;
        }

        /// <summary>
        /// The BLOB client shares this connect path with every other client class through the
        /// Client* cast.
        /// </summary>
        public unsafe void ConnectTo(string IPAddress) {
            Module1.Client_ConnectTo(((Client*)(this.m_Client)), IPAddress);
        }

        public unsafe string GetConnectIPAddress() {
            return Module1.Client_GetConnectIPAddress(((Client*)(this.m_Client)));
        }

        public unsafe void SetSourceID(string SourceID) {
            Module1.Client_SetSourceID(((Client*)(this.m_Client)), SourceID);
        }

        public unsafe string SetUniqueSourceID(string SourceID) {
            return Module1.Client_SetUniqueSourceID(((Client*)(this.m_Client)), SourceID);
        }

        public unsafe string GetSourceID() {
            return Module1.Client_GetSourceID(((Client*)(this.m_Client)));
        }

        [return : MarshalAs(UnmanagedType.U1)]
        public unsafe bool BUSSetting(uint COmmand, string Key, string Value) {
            return Module1.Client_BUSSetting(((Client*)(this.m_Client)), COmmand, Key, Value);
        }

        [return : MarshalAs(UnmanagedType.U1)]
        public unsafe bool IsOnline(string TargetID) {
            return Module1.Client_IsOnline(((Client*)(this.m_Client)), TargetID);
        }

        [return : MarshalAs(UnmanagedType.U1)]
        public unsafe bool Send(string TargetID, uint Command, string Message, ref string AckMessage, int msTimeOut) {
            byte[] AckBLOB = null;
            // A text Send on a BLOB client behaves like MessageClientBase.Send. The null BLOB here
            // is the only difference from SendBLOB's call below.
            return Module1.Client_Send(((Client*)(this.m_Client)), TargetID, Command, Message, null, ref AckMessage, ref AckBLOB, msTimeOut);
        }

        [return : MarshalAs(UnmanagedType.U1)]
        public bool Send(string TargetID, uint Command, string Message, int msTimeOut) {
            string AckMessage = null;
            return this.Send(TargetID, Command, Message, ref AckMessage, msTimeOut);
        }

        [return : MarshalAs(UnmanagedType.U1)]
        public unsafe bool Send(string TargetID, uint Command, string Message, ref string AckMessage) {
            return this.Send(TargetID, Command, Message, ref AckMessage, *Module1.MEVT_DEFAULT);
        }

        [return : MarshalAs(UnmanagedType.U1)]
        public unsafe bool Send(string TargetID, uint Command, string Message) {
            return this.Send(TargetID, Command, Message, *Module1.MEVT_DEFAULT);
        }

        [return : MarshalAs(UnmanagedType.U1)]
        public unsafe bool Post(string TargetID, uint Command, string Message) {
            return Module1.Client_Post(((Client*)(this.m_Client)), TargetID, Command, Message, null);
        }

        /// <summary>
        /// The bus stamps the sender's own id on every message, so a forward is a post.
        /// </summary>
        [return : MarshalAs(UnmanagedType.U1)]
        public bool Forward(string TargetID, uint Command, string Message) {
            return this.Post(TargetID, Command, Message);
        }

        [return : MarshalAs(UnmanagedType.U1)]
        public unsafe bool SendBLOB(string TargetID, uint Command, string Message, byte[] BLOB, ref string AckMessage, ref byte[] AckBLOB, int msTimeOut) {
            // The one SendBLOB overload that reaches native code. Text and bytes may travel
            // together, and both acknowledgement parts are handed to Client_Send by ref from this
            // single call.
            return Module1.Client_Send(((Client*)(this.m_Client)), TargetID, Command, Message, BLOB, ref AckMessage, ref AckBLOB, msTimeOut);
        }

        [return : MarshalAs(UnmanagedType.U1)]
        public unsafe bool SendBLOB(string TargetID, uint Command, string Message, byte[] BLOB, ref string AckMessage, ref byte[] AckBLOB) {
            // Default-timeout form, read through *Module1.MEVT_DEFAULT at call time, as in Send.
            return this.SendBLOB(TargetID, Command, Message, BLOB, ref AckMessage, ref AckBLOB, *Module1.MEVT_DEFAULT);
        }

        [return : MarshalAs(UnmanagedType.U1)]
        public bool SendBLOB(string TargetID, uint Command, string Message, byte[] BLOB, ref string AckMessage) {
            // Any returned BLOB is dropped here because AckBLOB is a local; only AckMessage
            // reaches the caller.
            byte[] AckBLOB = null;
            return this.SendBLOB(TargetID, Command, Message, BLOB, ref AckMessage, ref AckBLOB);
        }

        [return : MarshalAs(UnmanagedType.U1)]
        public bool SendBLOB(string TargetID, uint Command, string Message, byte[] BLOB, ref byte[] AckBLOB) {
            // The mirror of the overload above: the acknowledgement text is dropped and only
            // AckBLOB comes back to the caller.
            string AckMessage = null;
            return this.SendBLOB(TargetID, Command, Message, BLOB, ref AckMessage, ref AckBLOB);
        }

        [return : MarshalAs(UnmanagedType.U1)]
        public bool SendBLOB(string TargetID, uint Command, string Message, byte[] BLOB) {
            // Both acknowledgement parts are discarded, but the result is still the bool from
            // Client_Send.
            byte[] AckBLOB = null;
            return this.SendBLOB(TargetID, Command, Message, BLOB, ref AckBLOB);
        }

        [return : MarshalAs(UnmanagedType.U1)]
        public bool SendBLOB(string TargetID, uint Command, byte[] BLOB, ref byte[] AckBLOB) {
            // Trace for the example's SendBLOB("Echo", 1, {1,2,3,4}, ref ackBLOB). This call
            // passes a null Message to the ref-AckBLOB overload, which adds a discarded
            // AckMessage. The default timeout is then read, and Client_Send gets null text with
            // the four bytes.
            return this.SendBLOB(TargetID, Command, null, BLOB, ref AckBLOB);
        }

        [return : MarshalAs(UnmanagedType.U1)]
        public bool SendBLOB(string TargetID, uint Command, byte[] BLOB) {
            // Shortest form: null Message, no acknowledgement kept and the default timeout,
            // reached after four overload calls before Client_Send.
            return this.SendBLOB(TargetID, Command, null, BLOB);
        }

        [return : MarshalAs(UnmanagedType.U1)]
        public unsafe bool PostBLOB(string TargetID, uint Command, string Message, byte[] BLOB) {
            // Uses Client_Post like Post but passes the caller's array instead of null. A BLOB
            // post therefore has no acknowledgement parameters either.
            return Module1.Client_Post(((Client*)(this.m_Client)), TargetID, Command, Message, BLOB);
        }

        [return : MarshalAs(UnmanagedType.U1)]
        public bool PostBLOB(string TargetID, uint Command, byte[] BLOB) {
            // Null Message, so the post carries the bytes alone.
            return this.PostBLOB(TargetID, Command, null, BLOB);
        }
    }

    public partial class FixedMessageClientBase {

        /// <summary>
        /// Allocates the relay with both error relays, then the client on Port, where at most
        /// NbOfChannel sends wait for their acknowledgement at once.
        /// </summary>
        public unsafe FixedMessageClientBase(int Port, int NbOfChannel) {
            this.m_Relay = Module1.BUSClientRelay_Alloc(new _ErrorDelegate(this.OnAppErrorRelay), new _ErrorDelegate(this.OnBusErrorRelay));
            // Port and NbOfChannel go only to FixedMessageClient_Alloc; no managed field keeps
            // them.
            this.m_Client = Module1.FixedMessageClient_Alloc(this.m_Relay, Port, NbOfChannel);
        }

        /// <summary>
        /// NbOfChannel is fixed at 1, so by the rule above only one send at a time can be waiting
        /// for its acknowledgement.
        /// </summary>
        public FixedMessageClientBase(int Port) : 
                this(Port, 1) {
        }

        /// <summary>
        /// The release step that Dispose runs: closes the link (no more reconnects) and frees both
        /// cells. Harmless when run twice.
        /// </summary>
        private unsafe void Release() {
            // The fixed client is released through the same Client_Release as the plain ones,
            // thanks to the Client* cast.
            Module1.Client_Release(((Client*)(this.m_Client)));
            Module1.BUSClientRelay_Release(this.m_Relay);
            this.m_Client = null;
            this.m_Relay = null;
        }

        public unsafe void ConnectTo(string IPAddress) {
            Module1.Client_ConnectTo(((Client*)(this.m_Client)), IPAddress);
        }

        public unsafe string GetConnectIPAddress() {
            return Module1.Client_GetConnectIPAddress(((Client*)(this.m_Client)));
        }

        public unsafe void SetSourceID(string SourceID) {
            Module1.Client_SetSourceID(((Client*)(this.m_Client)), SourceID);
        }

        public unsafe string SetUniqueSourceID(string SourceID) {
            return Module1.Client_SetUniqueSourceID(((Client*)(this.m_Client)), SourceID);
        }

        public unsafe string GetSourceID() {
            return Module1.Client_GetSourceID(((Client*)(this.m_Client)));
        }

        [return : MarshalAs(UnmanagedType.U1)]
        public unsafe bool BUSSetting(uint COmmand, string Key, string Value) {
            return Module1.Client_BUSSetting(((Client*)(this.m_Client)), COmmand, Key, Value);
        }

        [return : MarshalAs(UnmanagedType.U1)]
        public unsafe bool IsOnline(string TargetID) {
            return Module1.Client_IsOnline(((Client*)(this.m_Client)), TargetID);
        }

        [return : MarshalAs(UnmanagedType.U1)]
        public unsafe bool Send(string TargetID, uint Command, string Message, ref string AckMessage, int msTimeOut) {
            byte[] AckBLOB = null;
            // This is the same text-only path as the plain clients; the channel limit, if any, is
            // applied on the native side, not here.
            return Module1.Client_Send(((Client*)(this.m_Client)), TargetID, Command, Message, null, ref AckMessage, ref AckBLOB, msTimeOut);
        }

        [return : MarshalAs(UnmanagedType.U1)]
        public bool Send(string TargetID, uint Command, string Message, int msTimeOut) {
            string AckMessage = null;
            return this.Send(TargetID, Command, Message, ref AckMessage, msTimeOut);
        }

        [return : MarshalAs(UnmanagedType.U1)]
        public unsafe bool Send(string TargetID, uint Command, string Message, ref string AckMessage) {
            // The default timeout is read at call time, as in the plain clients.
            return this.Send(TargetID, Command, Message, ref AckMessage, *Module1.MEVT_DEFAULT);
        }

        [return : MarshalAs(UnmanagedType.U1)]
        public unsafe bool Send(string TargetID, uint Command, string Message) {
            return this.Send(TargetID, Command, Message, *Module1.MEVT_DEFAULT);
        }

        [return : MarshalAs(UnmanagedType.U1)]
        public unsafe bool Post(string TargetID, uint Command, string Message) {
            return Module1.Client_Post(((Client*)(this.m_Client)), TargetID, Command, Message, null);
        }

        /// <summary>
        /// The bus stamps the sender's own id on every message, so a forward is a post.
        /// </summary>
        [return : MarshalAs(UnmanagedType.U1)]
        public bool Forward(string TargetID, uint Command, string Message) {
            return this.Post(TargetID, Command, Message);
        }
    }

    public partial class FixedBLOBClientBase {

        /// <summary>
        /// Allocates the relay with both error relays, then the client on Port, where at most
        /// NbOfChannel sends wait for their acknowledgement at once.
        /// </summary>
        public unsafe FixedBLOBClientBase(int Port, int NbOfChannel) {
            this.m_Relay = Module1.BUSClientRelay_Alloc(new _ErrorDelegate(this.OnAppErrorRelay), new _ErrorDelegate(this.OnBusErrorRelay));
            // Port and NbOfChannel reach FixedBLOBClient_Alloc together with the relay allocated
            // on the line before.
            this.m_Client = Module1.FixedBLOBClient_Alloc(this.m_Relay, Port, NbOfChannel);
        }

        /// <summary>
        /// Same single-channel default as FixedMessageClientBase(int).
        /// </summary>
        public FixedBLOBClientBase(int Port) : 
                this(Port, 1) {
        }

        /// <summary>
        /// The release step that Dispose runs: closes the link (no more reconnects) and frees both
        /// cells. Harmless when run twice.
        /// </summary>
        private unsafe void Release() {
            // Cell first, then relay, as in every other Release here.
            Module1.Client_Release(((Client*)(this.m_Client)));
            Module1.BUSClientRelay_Release(this.m_Relay);
            this.m_Client = null;
            this.m_Relay = null;
        }

        public unsafe void ConnectTo(string IPAddress) {
            Module1.Client_ConnectTo(((Client*)(this.m_Client)), IPAddress);
        }

        public unsafe string GetConnectIPAddress() {
            return Module1.Client_GetConnectIPAddress(((Client*)(this.m_Client)));
        }

        public unsafe void SetSourceID(string SourceID) {
            Module1.Client_SetSourceID(((Client*)(this.m_Client)), SourceID);
        }

        public unsafe string SetUniqueSourceID(string SourceID) {
            return Module1.Client_SetUniqueSourceID(((Client*)(this.m_Client)), SourceID);
        }

        public unsafe string GetSourceID() {
            return Module1.Client_GetSourceID(((Client*)(this.m_Client)));
        }

        [return : MarshalAs(UnmanagedType.U1)]
        public unsafe bool BUSSetting(uint COmmand, string Key, string Value) {
            return Module1.Client_BUSSetting(((Client*)(this.m_Client)), COmmand, Key, Value);
        }

        [return : MarshalAs(UnmanagedType.U1)]
        public unsafe bool IsOnline(string TargetID) {
            return Module1.Client_IsOnline(((Client*)(this.m_Client)), TargetID);
        }

        [return : MarshalAs(UnmanagedType.U1)]
        public unsafe bool Send(string TargetID, uint Command, string Message, ref string AckMessage, int msTimeOut) {
            byte[] AckBLOB = null;
            return Module1.Client_Send(((Client*)(this.m_Client)), TargetID, Command, Message, null, ref AckMessage, ref AckBLOB, msTimeOut);
        }

        [return : MarshalAs(UnmanagedType.U1)]
        public bool Send(string TargetID, uint Command, string Message, int msTimeOut) {
            string AckMessage = null;
            return this.Send(TargetID, Command, Message, ref AckMessage, msTimeOut);
        }

        [return : MarshalAs(UnmanagedType.U1)]
        public unsafe bool Send(string TargetID, uint Command, string Message, ref string AckMessage) {
            return this.Send(TargetID, Command, Message, ref AckMessage, *Module1.MEVT_DEFAULT);
        }

        [return : MarshalAs(UnmanagedType.U1)]
        public unsafe bool Send(string TargetID, uint Command, string Message) {
            return this.Send(TargetID, Command, Message, *Module1.MEVT_DEFAULT);
        }

        [return : MarshalAs(UnmanagedType.U1)]
        public unsafe bool Post(string TargetID, uint Command, string Message) {
            return Module1.Client_Post(((Client*)(this.m_Client)), TargetID, Command, Message, null);
        }

        /// <summary>
        /// The bus stamps the sender's own id on every message, so a forward is a post.
        /// </summary>
        [return : MarshalAs(UnmanagedType.U1)]
        public bool Forward(string TargetID, uint Command, string Message) {
            return this.Post(TargetID, Command, Message);
        }

        [return : MarshalAs(UnmanagedType.U1)]
        public unsafe bool SendBLOB(string TargetID, uint Command, string Message, byte[] BLOB, ref string AckMessage, ref byte[] AckBLOB, int msTimeOut) {
            // Like BLOBClientBase's full SendBLOB. The timeout given here covers the whole call
            // into Client_Send.
            return Module1.Client_Send(((Client*)(this.m_Client)), TargetID, Command, Message, BLOB, ref AckMessage, ref AckBLOB, msTimeOut);
        }

        [return : MarshalAs(UnmanagedType.U1)]
        public unsafe bool SendBLOB(string TargetID, uint Command, string Message, byte[] BLOB, ref string AckMessage, ref byte[] AckBLOB) {
            return this.SendBLOB(TargetID, Command, Message, BLOB, ref AckMessage, ref AckBLOB, *Module1.MEVT_DEFAULT);
        }

        [return : MarshalAs(UnmanagedType.U1)]
        public bool SendBLOB(string TargetID, uint Command, string Message, byte[] BLOB, ref string AckMessage) {
            byte[] AckBLOB = null;
            return this.SendBLOB(TargetID, Command, Message, BLOB, ref AckMessage, ref AckBLOB);
        }

        [return : MarshalAs(UnmanagedType.U1)]
        public bool SendBLOB(string TargetID, uint Command, string Message, byte[] BLOB, ref byte[] AckBLOB) {
            string AckMessage = null;
            return this.SendBLOB(TargetID, Command, Message, BLOB, ref AckMessage, ref AckBLOB);
        }

        [return : MarshalAs(UnmanagedType.U1)]
        public bool SendBLOB(string TargetID, uint Command, string Message, byte[] BLOB) {
            byte[] AckBLOB = null;
            return this.SendBLOB(TargetID, Command, Message, BLOB, ref AckBLOB);
        }

        [return : MarshalAs(UnmanagedType.U1)]
        public bool SendBLOB(string TargetID, uint Command, byte[] BLOB, ref byte[] AckBLOB) {
            return this.SendBLOB(TargetID, Command, null, BLOB, ref AckBLOB);
        }

        [return : MarshalAs(UnmanagedType.U1)]
        public bool SendBLOB(string TargetID, uint Command, byte[] BLOB) {
            // Null Message plus no kept acknowledgement; this follows the same four-hop chain as
            // BLOBClientBase.
            return this.SendBLOB(TargetID, Command, null, BLOB);
        }

        [return : MarshalAs(UnmanagedType.U1)]
        public unsafe bool PostBLOB(string TargetID, uint Command, string Message, byte[] BLOB) {
            return Module1.Client_Post(((Client*)(this.m_Client)), TargetID, Command, Message, BLOB);
        }

        [return : MarshalAs(UnmanagedType.U1)]
        public bool PostBLOB(string TargetID, uint Command, byte[] BLOB) {
            // Bytes-only post over the fixed link, with no acknowledgement to wait for.
            return this.PostBLOB(TargetID, Command, null, BLOB);
        }
    }

    public partial class MessageReceiverBase {

        /// <summary>
        /// Allocates the relay with the five lifecycle relays and an empty receiver cell; the leaf
        /// hands on its message relays and creates the receiver in that cell.
        /// </summary>
        public unsafe MessageReceiverBase() {
            // The five delegates are passed in the order heartbeat, glitch, offline, online,
            // recovered. Each is bound to this object's relay method of that name. Unlike the
            // clients, no error delegates are handed over.
            this.m_Relay = Module1.BUSReceiverRelay_Alloc(new _VoidVoidDelegate(this.OnHeartbeatRelay), new _VoidVoidDelegate(this.OnServerGlitchRelay), new _VoidVoidDelegate(this.OnServerOfflineRelay), new _VoidVoidDelegate(this.OnServerOnlineRelay), new _VoidVoidDelegate(this.OnServerRecoveredRelay));
            // The cell from BaseReceiver_Alloc is stored as MyMessageReceiver* but cast back to
            // BaseReceiver* for every call below. Nothing in this constructor gives the cell a
            // relay.
            this.m_Receiver = ((MyMessageReceiver*)(Module1.BaseReceiver_Alloc()));
        }

        /// <summary>
        /// The release step that Dispose runs: closes the link (no more reconnects) and frees both
        /// cells. Harmless when run twice.
        /// </summary>
        private unsafe void Release() {
            // The receiver cell goes before the relay, as with the clients, and the fields are
            // cleared only after both calls.
            Module1.BaseReceiver_Release(((BaseReceiver*)(this.m_Receiver)));
            Module1.BUSReceiverRelay_Release(this.m_Relay);
            this.m_Receiver = null;
            this.m_Relay = null;
        }

        public unsafe void ConnectTo(string IPAddress) {
            // Every receiver class connects through BaseReceiver_ConnectTo, whatever type its
            // m_Receiver field holds.
            Module1.BaseReceiver_ConnectTo(((BaseReceiver*)(this.m_Receiver)), IPAddress);
        }

        public unsafe string GetConnectIPAddress() {
            return Module1.BaseReceiver_GetConnectIPAddress(((BaseReceiver*)(this.m_Receiver)));
        }

        public unsafe void SetSourceID(string SourceID) {
            Module1.BaseReceiver_SetSourceID(((BaseReceiver*)(this.m_Receiver)), SourceID);
        }

        /// <summary>
        /// As with the clients, the string result is passed back unchanged from the native call.
        /// </summary>
        public unsafe string SetUniqueSourceID(string SourceID) {
            return Module1.BaseReceiver_SetUniqueSourceID(((BaseReceiver*)(this.m_Receiver)), SourceID);
        }

        public unsafe string GetSourceID() {
            return Module1.BaseReceiver_GetSourceID(((BaseReceiver*)(this.m_Receiver)));
        }

        [return : MarshalAs(UnmanagedType.U1)]
        public unsafe bool BUSSetting(uint COmmand, string Key, string Value) {
            // The same pass-through as on the clients, but through the BaseReceiver entry points.
            return Module1.BaseReceiver_BUSSetting(((BaseReceiver*)(this.m_Receiver)), COmmand, Key, Value);
        }

        /// <summary>
        /// Runs the queued messages and lifecycle events on the calling thread until StopWait or
        /// Dispose.
        /// </summary>
        public unsafe void StartWait() {
            // Blocks the calling thread, which is why the example runs it on its own background
            // thread after Subscribe.
            Module1.BaseReceiver_StartWait(((BaseReceiver*)(this.m_Receiver)));
        }

        public unsafe void StopWait() {
            Module1.BaseReceiver_StopWait(((BaseReceiver*)(this.m_Receiver)));
        }
    }

    public partial class BLOBReceiverBase {

        /// <summary>
        /// Allocates the relay with the five lifecycle relays and an empty receiver cell; the leaf
        /// hands on its message relays and creates the receiver in that cell.
        /// </summary>
        public unsafe BLOBReceiverBase() {
            this.m_Relay = Module1.BUSReceiverRelay_Alloc(new _VoidVoidDelegate(this.OnHeartbeatRelay), new _VoidVoidDelegate(this.OnServerGlitchRelay), new _VoidVoidDelegate(this.OnServerOfflineRelay), new _VoidVoidDelegate(this.OnServerOnlineRelay), new _VoidVoidDelegate(this.OnServerRecoveredRelay));
            // Same allocation as MessageReceiverBase, except that the cell is typed
            // MyBLOBReceiver* here.
            this.m_Receiver = ((MyBLOBReceiver*)(Module1.BaseReceiver_Alloc()));
        }

        /// <summary>
        /// The release step that Dispose runs: closes the link (no more reconnects) and frees both
        /// cells. Harmless when run twice.
        /// </summary>
        private unsafe void Release() {
            // The cell is cast back to BaseReceiver* so the shared release entry point can take
            // it.
            Module1.BaseReceiver_Release(((BaseReceiver*)(this.m_Receiver)));
            Module1.BUSReceiverRelay_Release(this.m_Relay);
            this.m_Receiver = null;
            this.m_Relay = null;
        }

        public unsafe void ConnectTo(string IPAddress) {
            Module1.BaseReceiver_ConnectTo(((BaseReceiver*)(this.m_Receiver)), IPAddress);
        }

        public unsafe string GetConnectIPAddress() {
            return Module1.BaseReceiver_GetConnectIPAddress(((BaseReceiver*)(this.m_Receiver)));
        }

        public unsafe void SetSourceID(string SourceID) {
            Module1.BaseReceiver_SetSourceID(((BaseReceiver*)(this.m_Receiver)), SourceID);
        }

        public unsafe string SetUniqueSourceID(string SourceID) {
            return Module1.BaseReceiver_SetUniqueSourceID(((BaseReceiver*)(this.m_Receiver)), SourceID);
        }

        public unsafe string GetSourceID() {
            return Module1.BaseReceiver_GetSourceID(((BaseReceiver*)(this.m_Receiver)));
        }

        [return : MarshalAs(UnmanagedType.U1)]
        public unsafe bool BUSSetting(uint COmmand, string Key, string Value) {
            return Module1.BaseReceiver_BUSSetting(((BaseReceiver*)(this.m_Receiver)), COmmand, Key, Value);
        }

        /// <summary>
        /// Runs the queued messages and lifecycle events on the calling thread until StopWait or
        /// Dispose.
        /// </summary>
        public unsafe void StartWait() {
            // Blocks like MessageReceiverBase.StartWait, so the caller supplies a thread it can
            // spare.
            Module1.BaseReceiver_StartWait(((BaseReceiver*)(this.m_Receiver)));
        }

        public unsafe void StopWait() {
            Module1.BaseReceiver_StopWait(((BaseReceiver*)(this.m_Receiver)));
        }
    }

    public partial class FixedMessageReceiverBase {

        /// <summary>
        /// Allocates the relay with the five lifecycle relays and the receiver on Port. It has no
        /// message handlers, so what reaches it is acknowledged empty.
        /// </summary>
        public unsafe FixedMessageReceiverBase(int Port) {
            this.m_Relay = Module1.BUSReceiverRelay_Alloc(new _VoidVoidDelegate(this.OnHeartbeatRelay), new _VoidVoidDelegate(this.OnServerGlitchRelay), new _VoidVoidDelegate(this.OnServerOfflineRelay), new _VoidVoidDelegate(this.OnServerOnlineRelay), new _VoidVoidDelegate(this.OnServerRecoveredRelay));
            // The cell has to exist before the next line, which takes it as its first argument.
            this.m_Receiver = ((MyFixedMessageReceiver*)(Module1.BaseReceiver_Alloc()));
            // Unlike the two plain receiver bases, this constructor fills the cell itself. It
            // builds the receiver inside that cell with the relay from two lines above and the
            // Port.
            Module1.MyFixedMessageReceiver_Alloc(this.m_Receiver, this.m_Relay, Port);
        }

        /// <summary>
        /// The release step that Dispose runs: closes the link (no more reconnects) and frees both
        /// cells. Harmless when run twice.
        /// </summary>
        private unsafe void Release() {
            // Frees the cell that MyFixedMessageReceiver_Alloc built in, then the relay.
            Module1.BaseReceiver_Release(((BaseReceiver*)(this.m_Receiver)));
            Module1.BUSReceiverRelay_Release(this.m_Relay);
            this.m_Receiver = null;
            this.m_Relay = null;
        }

        public unsafe void ConnectTo(string IPAddress) {
            Module1.BaseReceiver_ConnectTo(((BaseReceiver*)(this.m_Receiver)), IPAddress);
        }

        public unsafe string GetConnectIPAddress() {
            return Module1.BaseReceiver_GetConnectIPAddress(((BaseReceiver*)(this.m_Receiver)));
        }

        public unsafe void SetSourceID(string SourceID) {
            Module1.BaseReceiver_SetSourceID(((BaseReceiver*)(this.m_Receiver)), SourceID);
        }

        public unsafe string SetUniqueSourceID(string SourceID) {
            return Module1.BaseReceiver_SetUniqueSourceID(((BaseReceiver*)(this.m_Receiver)), SourceID);
        }

        public unsafe string GetSourceID() {
            return Module1.BaseReceiver_GetSourceID(((BaseReceiver*)(this.m_Receiver)));
        }

        [return : MarshalAs(UnmanagedType.U1)]
        public unsafe bool BUSSetting(uint COmmand, string Key, string Value) {
            // Settings go through the shared BaseReceiver entry point, so a fixed receiver takes
            // the same keys as the others.
            return Module1.BaseReceiver_BUSSetting(((BaseReceiver*)(this.m_Receiver)), COmmand, Key, Value);
        }

        /// <summary>
        /// Runs the queued messages and lifecycle events on the calling thread until StopWait or
        /// Dispose.
        /// </summary>
        public unsafe void StartWait() {
            // A fixed receiver still needs this loop running for its lifecycle relays and its
            // empty acknowledgements to happen.
            Module1.BaseReceiver_StartWait(((BaseReceiver*)(this.m_Receiver)));
        }

        public unsafe void StopWait() {
            Module1.BaseReceiver_StopWait(((BaseReceiver*)(this.m_Receiver)));
        }
    }

    public partial class BUSBLOBReceiver {

        /// <summary>
        /// The body is empty. Being private, this method neither overrides nor replaces a base
        /// class's private Release, so it frees nothing itself.
        /// </summary>
        private void Release() {
        }
    }
}
