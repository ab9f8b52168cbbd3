/*
 * Wraps bus clients and receivers around cells that Module1 resolves to link and relay objects,
 * and defines the argument types that travel with messages, BLOBs and errors. Client classes keep
 * an m_Client cell and an m_Relay cell. Receiver classes keep m_Receiver and m_Relay and add
 * connection-state callbacks plus per-command dispatch. A leaf receiver constructor puts its relay
 * methods on the relay object and then builds the link in the receiver cell around that same
 * object. Disposal runs the leaf step first and the base step in a finally.
 */
namespace BELROREL.ServiceBus.Controller {
    using System;
    using System.Collections.Generic;
    
    public class BUSClient {
        
        /// <summary>
        /// Stores msTimeOut as the process-wide default and returns the value it replaced. The
        /// Subscribe(uint) overloads read that value when they are called, so a change affects only
        /// later calls. With the start value 5000, SetDefTimeOut(2000) returns 5000, and the next
        /// Subscribe(cmd) passes 2000 as its timeout.
        /// </summary>
        public static int SetDefTimeOut(int msTimeOut) {
            return Module1.BUSClient_SetDefTimeOut(msTimeOut);
        }
        
        public BUSClient() {
        }
    }
    
    // Event Management.
    /// Message passed between client and server.
    /// 
    public class EventArgs_BUSMessage : System.EventArgs {
        
        /// <summary>
        /// The fields are protected internal, so code in this assembly can fill an instance and
        /// read back what a handler left in it. Outside code sees only the properties: the request
        /// side is read-only and the reply side (AckMessage, ErrorCode) is write-only.
        /// </summary>
        protected internal uint m_Command;
        
        protected internal string m_SourceID;
        
        protected internal string m_TargetID;
        
        protected internal string m_Message;
        
        protected internal string m_AckMessage;
        
        protected internal uint m_ErrorCode;
        
        /// <summary>
        /// Both constructors set this to null, and the IntPtr property hands it out unchanged.
        /// </summary>
        protected internal System.ValueType m_LegacyEventArgs;
        
        /// <summary>
        /// Fills only the request side. m_AckMessage and m_ErrorCode keep their defaults (null and
        /// 0) until a handler sets them.
        /// </summary>
        public EventArgs_BUSMessage(uint Command, string SourceID, string TargetID, string Message) {
            this.m_Command = Command;
            this.m_SourceID = SourceID;
            this.m_TargetID = TargetID;
            this.m_Message = Message;
            this.m_LegacyEventArgs = null;
        }
        
        /// <summary>
        /// Used by EventArgs_BUSBLOB. Source, target and message stay null, and ToString prints
        /// these as empty brackets.
        /// </summary>
        public EventArgs_BUSMessage() {
            this.m_Command = 0;
            this.m_ErrorCode = 0;
            this.m_LegacyEventArgs = null;
        }
        
        public uint Command {
            get {
                return this.m_Command;
            }
        }
        
        public string SourceID {
            get {
                return this.m_SourceID;
            }
        }
        
        public string TargetID {
            get {
                return this.m_TargetID;
            }
        }
        
        public string Message {
            get {
                return this.m_Message;
            }
        }
        
        /// <summary>
        /// Write-only, so a handler can give back a reply string but cannot read one. The value
        /// goes to m_AckMessage, which only code with access to that field can read.
        /// </summary>
        public string AckMessage {
            set {
                this.m_AckMessage = value;
            }
        }
        
        /// <summary>
        /// Write-only, like AckMessage. A handler sets the reply error here, and it stays 0 if no
        /// handler does.
        /// </summary>
        public uint ErrorCode {
            set {
                this.m_ErrorCode = value;
            }
        }
        
        /// <summary>
        /// Despite its name, this returns m_LegacyEventArgs typed as System.ValueType, not a
        /// System.IntPtr. It is null after either constructor.
        /// </summary>
        public System.ValueType IntPtr {
            get {
                return this.m_LegacyEventArgs;
            }
        }
        
        /// <summary>
        /// String concatenation turns null IDs into empty text. Command 7 with no IDs gives
        /// "EventArgs_BUSMessage { Command : 7, SourceID : &lt;&gt;, TargetID : &lt;&gt; } ", with
        /// a trailing space. Message and the reply fields are not printed.
        /// </summary>
        public override string ToString() {
            return "EventArgs_BUSMessage { Command : " + this.m_Command.ToString() + ", SourceID : <" + this.m_SourceID + ">, TargetID : <" + this.m_TargetID + "> } ";
        }
    }
    
    /// Data BLOB passed between client and server.
    /// 
    public class EventArgs_BUSBLOB : EventArgs_BUSMessage {
        
        /// <summary>
        /// The BLOB getter returns this array itself, so a handler that changes the returned bytes
        /// changes this instance's data.
        /// </summary>
        protected internal byte[] m_BLOB;
        
        /// <summary>
        /// The AckBLOB setter stores the caller's array itself, so later changes the caller makes
        /// to that array show through.
        /// </summary>
        protected internal byte[] m_AckBLOB;
        
        /// <summary>
        /// Goes through the base's parameterless constructor, so Command and ErrorCode start at 0
        /// and every string and array is null.
        /// </summary>
        public EventArgs_BUSBLOB() : 
                base() {
        }
        
        public byte[] BLOB {
            get {
                return this.m_BLOB;
            }
        }
        
        public byte[] AckBLOB {
            set {
                this.m_AckBLOB = value;
            }
        }
    }
    
    /// Error from of the BUSClient.
    /// 
    public class EventArgs_BUSError : System.EventArgs {
        
        /// <summary>
        /// None of the error fields has a setter, so only code with access to these protected
        /// internal fields can fill them. A default instance reports Command 0, ErrorCode 0 and
        /// null strings.
        /// </summary>
        protected internal int m_ErrorCode;
        
        protected internal string m_ErrorMessage;
        
        protected internal uint m_Command;
        
        protected internal string m_SourceID;
        
        protected internal string m_TargetID;
        
        public EventArgs_BUSError() {
            this.m_ErrorCode = 0;
            this.m_Command = 0;
        }
        
        public uint Command {
            get {
                return this.m_Command;
            }
        }
        
        public string SourceID {
            get {
                return this.m_SourceID;
            }
        }
        
        public string TargetID {
            get {
                return this.m_TargetID;
            }
        }
        
        public int ErrorCode {
            get {
                return this.m_ErrorCode;
            }
        }
        
        public string ErrorMessage {
            get {
                return this.m_ErrorMessage;
            }
        }
        
        /// <summary>
        /// Uses the same null-as-empty rule as EventArgs_BUSMessage.ToString. A default instance
        /// gives "EventArgs_BUSError { Command : 0, SourceID : &lt;&gt;, TargetID : &lt;&gt;,
        /// ErrorCode : 0, Message : &lt;&gt; }".
        /// </summary>
        public override string ToString() {
            return "EventArgs_BUSError { Command : " + this.m_Command.ToString() + ", SourceID : <" + this.m_SourceID + ">, TargetID : <" + this.m_TargetID + ">, ErrorCode : " + this.m_ErrorCode.ToString() + ", Message : <" + this.m_ErrorMessage + "> }";
        }
    }
    
    /// <summary>
    /// Pairs a command code with the handler that OnMessage registered for it. The message
    /// receivers keep these in registration order, and their OnMessageRelay calls the first one
    /// whose m_Command matches.
    /// </summary>
    internal class _BUSMessageEventHandler {
        
        public uint m_Command;
        
        public System.EventHandler<EventArgs_BUSMessage> m_Handler;
        
        public _BUSMessageEventHandler(uint Command, System.EventHandler<EventArgs_BUSMessage> Handler) {
            this.m_Command = Command;
            this.m_Handler = Handler;
        }
    }
    
    /// <summary>
    /// BLOB counterpart of _BUSMessageEventHandler. It is kept in ManagedBLOBReceiver's own list
    /// and matched only by OnBLOBRelay.
    /// </summary>
    internal class _BUSBLOBEventHandler {
        
        public uint m_Command;
        
        public System.EventHandler<EventArgs_BUSBLOB> m_Handler;
        
        public _BUSBLOBEventHandler(uint Command, System.EventHandler<EventArgs_BUSBLOB> Handler) {
            this.m_Command = Command;
            this.m_Handler = Handler;
        }
    }
    
    // Only for advanced usage.
    public partial class MessageClientBase : iClient, System.IDisposable {
        
        /// <summary>
        /// These are plain public delegate fields, not events. Callers can combine handlers with +=
        /// but can also replace or clear them. The relay methods below invoke whatever is there
        /// with a null sender.
        /// </summary>
        public System.EventHandler<EventArgs_BUSError> OnAppError;
        
        public System.EventHandler<EventArgs_BUSError> OnBusError;
        
        /// <summary>
        /// Cell whose start holds the handle of this client's link. Casting it to Client*, as
        /// SetTcpNoDelay does, reaches the same link because Module1 reads only that handle.
        /// </summary>
        protected internal unsafe MessageClient* m_Client;
        
        /// <summary>
        /// Relay cell. In Module1, the object it holds carries the app-error and bus-error
        /// delegates, and client links are built around that object.
        /// </summary>
        protected internal unsafe BUSClientRelay* m_Relay;
        
        /// <summary>
        /// Private, so a subclass's own Destroy hides it rather than overriding it. Dispose(true)
        /// reaches Release through here.
        /// </summary>
        private void Destroy() {
            this.Release();
        }
        
        /// <summary>
        /// Forwards to the link in m_Client and returns its result. m_Client must already hold a
        /// link, since Module1 dereferences the cell to find it.
        /// </summary>
        [return : System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        public unsafe bool SetTcpNoDelay([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool bSet) {
            return Module1.Client_SetTcpNoDelay(((Client*)(this.m_Client)), bSet);
        }
        
        /// <summary>
        /// Returns the cell as an untyped pointer for code in this assembly, which has to cast it
        /// back to the cell kind.
        /// </summary>
        protected internal unsafe void* GetClient() {
            return this.m_Client;
        }
        
        /// <summary>
        /// Both branches end in Release. The disposing path goes through Destroy, which adds
        /// nothing before calling it.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
            if (disposing) {
                this.Destroy();
            }
            else {
                this.Release();
            }
        }
        
        /// <summary>
        /// Finalization is suppressed only after Dispose(true) returns. If cleanup throws, the
        /// object stays registered for finalization.
        /// </summary>
        public void Dispose() {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        
        /// <summary>
        /// Passes a null sender. With no handler attached, the error is dropped.
        /// </summary>
        protected void OnAppErrorRelay(EventArgs_BUSError arg) {
            if ((this.OnAppError != null)) {
                this.OnAppError(null, arg);
            }
        }
        
        /// <summary>
        /// Same null check and null sender as OnAppErrorRelay, but for bus-level errors.
        /// </summary>
        protected void OnBusErrorRelay(EventArgs_BUSError arg) {
            if ((this.OnBusError != null)) {
                this.OnBusError(null, arg);
            }
        }
    }
    
    /// <summary>
    /// Adds no members. It only joins MessageClientBase to iMessageClient.
    /// </summary>
    public class ManagedMessageClient : MessageClientBase, iMessageClient {
        
        public ManagedMessageClient() {
        }
    }
    
    /// <summary>
    /// Leaf message client. Its only code is the disposal chain below.
    /// </summary>
    public class BUSMessageClient : ManagedMessageClient {
        
        // Constructor
        public BUSMessageClient() : 
                base() {
        }
        
        /// <summary>
        /// These private Destroy and Release methods hide, and do not override, the base's private
        /// methods of the same names. The base's Dispose therefore never calls them.
        /// </summary>
        private void Destroy() {
            this.Release();
        }
        
        private void Release() {
        }
        
        /// <summary>
        /// Runs this class's step first and base.Dispose in a finally, so the base's cleanup runs
        /// even if the derived step throws. disposing is passed through unchanged, so the base
        /// takes the matching branch.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
        protected override void Dispose([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
            if (disposing) {
                try {
                    this.Destroy();
                }
                finally {
                    base.Dispose(true);
                }
            }
            else {
                try {
                    this.Release();
                }
                finally {
                    base.Dispose(false);
                }
            }
        }
    }
    
    // Only for advanced usage.
    public partial class BLOBClientBase : iClient, System.IDisposable {
        
        /// <summary>
        /// Same error-delegate fields as MessageClientBase. OnAppErrorRelay and OnBusErrorRelay
        /// below invoke them with a null sender.
        /// </summary>
        public System.EventHandler<EventArgs_BUSError> OnAppError;
        
        public System.EventHandler<EventArgs_BUSError> OnBusError;
        
        /// <summary>
        /// BLOB client cell. SetTcpNoDelay casts it to Client*, which reaches the link because
        /// Module1 reads only the handle at the start of any cell.
        /// </summary>
        protected internal unsafe BLOBClient* m_Client;
        
        protected internal unsafe BUSClientRelay* m_Relay;
        
        private void Destroy() {
            this.Release();
        }
        
        [return : System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        public unsafe bool SetTcpNoDelay([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool bSet) {
            return Module1.Client_SetTcpNoDelay(((Client*)(this.m_Client)), bSet);
        }
        
        protected void OnAppErrorRelay(EventArgs_BUSError arg) {
            if ((this.OnAppError != null)) {
                this.OnAppError(null, arg);
            }
        }
        
        protected void OnBusErrorRelay(EventArgs_BUSError arg) {
            if ((this.OnBusError != null)) {
                this.OnBusError(null, arg);
            }
        }
        
        protected internal unsafe void* GetClient() {
            return this.m_Client;
        }
        
        /// <summary>
        /// Same disposal order as MessageClientBase: Destroy then Release when disposing, Release
        /// alone otherwise.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
            if (disposing) {
                this.Destroy();
            }
            else {
                this.Release();
            }
        }
        
        public void Dispose() {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
    }
    
    // Managed Definition of Message Client.
    public class ManagedBLOBMessageClient : BLOBClientBase, iMessageClient {
        
        public ManagedBLOBMessageClient() {
        }
    }
    
    // Blob Client...
    // Managed Definition of BLOB Client.
    public class ManagedBLOBClient : ManagedBLOBMessageClient, iBLOBClient {
        
        /// <summary>
        /// ManagedBLOBClient adds iBLOBClient on top of the BLOB message client and has no code of
        /// its own.
        /// </summary>
        public ManagedBLOBClient() {
        }
    }
    
    /// <summary>
    /// Leaf BLOB client. It has the same private Destroy and Release and the same disposal order as
    /// BUSMessageClient.
    /// </summary>
    public class BUSBLOBClient : ManagedBLOBClient {
        
        // Constructor
        public BUSBLOBClient() : 
                base() {
        }
        
        private void Destroy() {
            this.Release();
        }
        
        private void Release() {
        }
        
        /// <summary>
        /// The leaf step runs first and base.Dispose runs in the finally, as in BUSMessageClient.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
        protected override void Dispose([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
            if (disposing) {
                try {
                    this.Destroy();
                }
                finally {
                    base.Dispose(true);
                }
            }
            else {
                try {
                    this.Release();
                }
                finally {
                    base.Dispose(false);
                }
            }
        }
    }
    
    // Only for advanced usage.
    public partial class FixedMessageClientBase : iClient, System.IDisposable {
        
        public System.EventHandler<EventArgs_BUSError> OnAppError;
        
        public System.EventHandler<EventArgs_BUSError> OnBusError;
        
        /// <summary>
        /// Fixed-message cell. Module1's FixedMessageClient_Alloc builds this kind of cell from a
        /// port and channel count given by the caller, instead of the 6060 and 0 used for
        /// MessageClient and BLOBClient.
        /// </summary>
        protected internal unsafe FixedMessageClient* m_Client;
        
        /// <summary>
        /// Relay cell. It gives the link created in m_Client its object holding the error
        /// delegates.
        /// </summary>
        protected internal unsafe BUSClientRelay* m_Relay;
        
        private void Destroy() {
            this.Release();
        }
        
        [return : System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        public unsafe bool SetTcpNoDelay([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool bSet) {
            return Module1.Client_SetTcpNoDelay(((Client*)(this.m_Client)), bSet);
        }

        protected internal unsafe void* GetClient() {
            return this.m_Client;
        }
        
        /// <summary>
        /// Destroy then Release when disposing, Release alone otherwise, as in the other client
        /// bases.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
            if (disposing) {
                this.Destroy();
            }
            else {
                this.Release();
            }
        }
        
        public void Dispose() {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        
        protected void OnAppErrorRelay(EventArgs_BUSError arg) {
            if ((this.OnAppError != null)) {
                this.OnAppError(null, arg);
            }
        }
        
        protected void OnBusErrorRelay(EventArgs_BUSError arg) {
            if ((this.OnBusError != null)) {
                this.OnBusError(null, arg);
            }
        }
    }
    
    // Managed Definition of Fixed Length Message Client.
    public class ManagedFixedMessageClient : FixedMessageClientBase, iMessageClient {
        
        /// <summary>
        /// Port and NbOfChannel go to FixedMessageClientBase unchanged. No range check happens at
        /// this level, so zero or negative values reach the base as given.
        /// </summary>
        public ManagedFixedMessageClient(int Port, int NbOfChannel) : 
                base(Port, NbOfChannel) {
        }
        
        public ManagedFixedMessageClient(int Port) : 
                base(Port) {
        }
    }
    
    /// <summary>
    /// Leaf fixed-message client. It only forwards its constructor arguments and chains disposal.
    /// </summary>
    public class BUSFixedMessageClient : ManagedFixedMessageClient {
        
        // Constructor
        public BUSFixedMessageClient(int CmdPort, int NbOfChannel) : 
                base(CmdPort, NbOfChannel) {
        }
        
        /// <summary>
        /// CmdPort is forwarded as the base's Port. The channel count is whatever the one-argument
        /// base constructor chooses.
        /// </summary>
        public BUSFixedMessageClient(int CmdPort) : 
                base(CmdPort) {
        }
        
        private void Destroy() {
            this.Release();
        }
        
        private void Release() {
        }
        
        /// <summary>
        /// The leaf step runs first and base.Dispose runs in the finally, so the base cleanup
        /// happens even if the leaf step throws.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
        protected override void Dispose([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
            if (disposing) {
                try {
                    this.Destroy();
                }
                finally {
                    base.Dispose(true);
                }
            }
            else {
                try {
                    this.Release();
                }
                finally {
                    base.Dispose(false);
                }
            }
        }
    }
    
    // Only for advanced usage.
    public partial class FixedBLOBClientBase : iClient, System.IDisposable {
        
        public System.EventHandler<EventArgs_BUSError> OnAppError;
        
        public System.EventHandler<EventArgs_BUSError> OnBusError;
        
        /// <summary>
        /// Fixed BLOB cell. FixedBLOBClient_Alloc in Module1 builds this kind from a port and
        /// channel count.
        /// </summary>
        protected internal unsafe FixedBLOBClient* m_Client;
        
        protected internal unsafe BUSClientRelay* m_Relay;
        
        private void Destroy() {
            this.Release();
        }
        
        [return : System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        public unsafe bool SetTcpNoDelay([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool bSet) {
            return Module1.Client_SetTcpNoDelay(((Client*)(this.m_Client)), bSet);
        }
        
        protected internal unsafe void* GetClient() {
            return this.m_Client;
        }
        
        /// <summary>
        /// Same two-branch disposal as the other client bases, with both branches ending in
        /// Release.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
            if (disposing) {
                this.Destroy();
            }
            else {
                this.Release();
            }
        }
        
        public void Dispose() {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        
        protected void OnAppErrorRelay(EventArgs_BUSError arg) {
            if ((this.OnAppError != null)) {
                this.OnAppError(null, arg);
            }
        }
        
        protected void OnBusErrorRelay(EventArgs_BUSError arg) {
            if ((this.OnBusError != null)) {
                this.OnBusError(null, arg);
            }
        }
    }
    
    // Managed Definition of Fixed Length Message Client.
    public class ManagedFixedBLOBMessageClient : FixedBLOBClientBase, iMessageClient {
        
        /// <summary>
        /// Both arguments pass unchanged to FixedBLOBClientBase. The one-argument form below passes
        /// only Port.
        /// </summary>
        public ManagedFixedBLOBMessageClient(int Port, int NbOfChannel) : 
                base(Port, NbOfChannel) {
        }
        
        public ManagedFixedBLOBMessageClient(int Port) : 
                base(Port) {
        }
    }
    
    // Fixed Length Blob Client...
    // Managed Definition of Fixed Length BLOB Client.
    public class ManagedFixedBLOBClient : ManagedFixedBLOBMessageClient, iBLOBClient {
        
        /// <summary>
        /// Adds iBLOBClient to the fixed BLOB message client and forwards the port and channel
        /// count unchanged.
        /// </summary>
        public ManagedFixedBLOBClient(int Port, int NbOfChannel) : 
                base(Port, NbOfChannel) {
        }
        
        public ManagedFixedBLOBClient(int Port) : 
                base(Port) {
        }
    }
    
    /// <summary>
    /// Leaf fixed-BLOB client. It forwards CmdPort as Port and chains disposal like the other
    /// leaves.
    /// </summary>
    public class BUSFixedBLOBClient : ManagedFixedBLOBClient {
        
        // Constructor
        public BUSFixedBLOBClient(int CmdPort, int NbOfChannel) : 
                base(CmdPort, NbOfChannel) {
        }
        
        public BUSFixedBLOBClient(int CmdPort) : 
                base(CmdPort) {
        }
        
        private void Destroy() {
            this.Release();
        }
        
        private void Release() {
        }
        
        /// <summary>
        /// This class's step runs first and base.Dispose runs in the finally.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
        protected override void Dispose([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
            if (disposing) {
                try {
                    this.Destroy();
                }
                finally {
                    base.Dispose(true);
                }
            }
            else {
                try {
                    this.Release();
                }
                finally {
                    base.Dispose(false);
                }
            }
        }
    }
    
    // Only for advanced usage.
    public partial class MessageReceiverBase : iClient, System.IDisposable {
        
        /// <summary>
        /// Connection-state callbacks as plain Action fields. Each matching relay method below
        /// calls its field only when it is non-null, so an unset callback skips that notification.
        /// </summary>
        public System.Action OnHeartbeat;
        
        public System.Action OnServerGlitch;
        
        public System.Action OnServerOffline;
        
        public System.Action OnServerOnline;
        
        public System.Action OnServerRecovered;
        
        /// <summary>
        /// Receiver cell, cast to BaseReceiver* for every forwarded call. An empty cell, as
        /// BaseReceiver_Alloc returns it, has no link until MyMessageReceiver_Alloc fills it. Calls
        /// made before then throw inside Module1.
        /// </summary>
        protected internal unsafe MyMessageReceiver* m_Receiver;
        
        /// <summary>
        /// Relay cell. The leaf constructor puts its message delegate on the relay's object, and
        /// the link created in m_Receiver is built around that same object.
        /// </summary>
        protected internal unsafe BUSReceiverRelay* m_Relay;
        
        private void Destroy() {
            this.Release();
        }
        
        /// <summary>
        /// Returns the link's result. The cast to BaseReceiver* works because every cell kind
        /// starts with the same handle.
        /// </summary>
        [return : System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        public unsafe bool SetTcpNoDelay([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool bSet) {
            return Module1.BaseReceiver_SetTcpNoDelay(((BaseReceiver*)(this.m_Receiver)), bSet);
        }
        
        /// <summary>
        /// Subscribes to one command with an explicit timeout and returns the link's Subscribe
        /// result.
        /// </summary>
        [return : System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        public unsafe bool Subscribe(uint Command, int msTimeOut) {
            return Module1.BaseReceiver_Subscribe(((BaseReceiver*)(this.m_Receiver)), Command, msTimeOut);
        }
        
        /// <summary>
        /// Reads *Module1.MEVT_DEFAULT at call time. That is 5000 unless BUSClient.SetDefTimeOut
        /// has changed it.
        /// </summary>
        [return : System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        public unsafe bool Subscribe(uint Command) {
            return Module1.BaseReceiver_Subscribe(((BaseReceiver*)(this.m_Receiver)), Command, *Module1.MEVT_DEFAULT);
        }
        
        protected internal unsafe void* GetReceiver() {
            return this.m_Receiver;
        }
        
        /// <summary>
        /// Destroy then Release when disposing, Release alone otherwise.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
            if (disposing) {
                this.Destroy();
            }
            else {
                this.Release();
            }
        }
        
        public void Dispose() {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        
        /// <summary>
        /// These five relays share one rule: each invokes its Action only when the field is
        /// non-null, and with no arguments.
        /// </summary>
        protected void OnHeartbeatRelay() {
            if ((this.OnHeartbeat != null)) {
                this.OnHeartbeat();
            }
        }
        
        protected void OnServerGlitchRelay() {
            if ((this.OnServerGlitch != null)) {
                this.OnServerGlitch();
            }
        }
        
        protected void OnServerOfflineRelay() {
            if ((this.OnServerOffline != null)) {
                this.OnServerOffline();
            }
        }
        
        protected void OnServerOnlineRelay() {
            if ((this.OnServerOnline != null)) {
                this.OnServerOnline();
            }
        }
        
        protected void OnServerRecoveredRelay() {
            if ((this.OnServerRecovered != null)) {
                this.OnServerRecovered();
            }
        }
    }
    
    /// <summary>
    /// Adds per-command dispatch on top of MessageReceiverBase. OnMessage appends to a list, and
    /// OnMessageRelay picks at most one registered handler per message.
    /// </summary>
    public class ManagedMessageReceiver : MessageReceiverBase, iMessageReceiver {
        
        // Message Reception
        public System.EventHandler<EventArgs_BUSMessage> OnMessageNoResponse;
        
        /// <summary>
        /// Registrations in call order. Duplicates for a command are kept, but only the earliest
        /// one is ever called.
        /// </summary>
        private List<_BUSMessageEventHandler> _OnMessage;
        
        /// <summary>
        /// Hook for subclasses. It runs for every message before dispatch, whether or not a handler
        /// matches, and does nothing here.
        /// </summary>
        protected virtual void OnBUSMessage(EventArgs_BUSMessage arg) {
        }
        
        /// <summary>
        /// Appends without checking for an earlier entry or for a null Handler. A null Handler is
        /// stored and throws NullReferenceException when a message with its command arrives.
        /// </summary>
        public void OnMessage(uint Command, System.EventHandler<EventArgs_BUSMessage> Handler) {
            this._OnMessage.Add(new _BUSMessageEventHandler(Command, Handler));
        }
        
        /// <summary>
        /// Runs the hook, then the first matching handler, then stops. With registrations (5,A),
        /// (7,B), (5,C): command 5 calls only A, command 7 calls B, and command 9 matches nothing
        /// and goes to OnMessageNoResponse, if one is set.
        /// </summary>
        protected void OnMessageRelay(EventArgs_BUSMessage arg) {
            this.OnBUSMessage(arg);
            uint command = arg.m_Command;
            foreach (_BUSMessageEventHandler handler in this._OnMessage) {
                if ((handler.m_Command == command)) {
                    handler.m_Handler(null, arg);
                    return;
                }
            }
            if ((this.OnMessageNoResponse != null)) {
                this.OnMessageNoResponse(null, arg);
            }
        }
        
        /// <summary>
        /// The constructed flag tells the finally whether the body finished. If creating the list
        /// throws, base.Dispose(true) releases what the base already set up, and then the exception
        /// continues.
        /// </summary>
        public ManagedMessageReceiver() : 
                base() {
            bool constructed = false;
            try {
                this._OnMessage = new List<_BUSMessageEventHandler>();
                constructed = true;
            }
            finally {
                if (!constructed) {
                    base.Dispose(true);
                }
            }
        }
    }
    
    /// <summary>
    /// Leaf message receiver. Its constructor connects the relay to OnMessageRelay and creates the
    /// link.
    /// </summary>
    public class BUSMessageReceiver : ManagedMessageReceiver {
        
        /// <summary>
        /// Both calls dereference their cells, so m_Relay and m_Receiver must already be allocated
        /// when this body runs. If either call throws, the flag stays false and base.Dispose(true)
        /// runs.
        /// </summary>
        public unsafe BUSMessageReceiver() : 
                base() {
            bool constructed = false;
            try {
                // The delegate is stored on the relay's object. That object is held through a
                // GCHandle, which keeps the delegate reachable for as long as the relay cell
                // lives.
                Module1.BUSReceiverRelay_SetMessage(this.m_Relay, new _MessageDelegate(this.OnMessageRelay));
                // Fills the receiver cell with a link on port 6060 with zero channels, built
                // around the relay's object that now carries the message delegate.
                Module1.MyMessageReceiver_Alloc(this.m_Receiver, this.m_Relay);
                constructed = true;
            }
            finally {
                if (!constructed) {
                    base.Dispose(true);
                }
            }
        }
        
        /// <summary>
        /// Private Destroy and Release hide the base's methods. The base's Dispose reaches its own
        /// versions, not these.
        /// </summary>
        private void Destroy() {
            this.Release();
        }
        
        private void Release() {
        }
        
        /// <summary>
        /// The leaf step runs first and base.Dispose runs in the finally, passing disposing
        /// through.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
        protected override void Dispose([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
            if (disposing) {
                try {
                    this.Destroy();
                }
                finally {
                    base.Dispose(true);
                }
            }
            else {
                try {
                    this.Release();
                }
                finally {
                    base.Dispose(false);
                }
            }
        }
    }
    
    // Only for advanced usage.
    public partial class BLOBReceiverBase : iClient, System.IDisposable {
        
        /// <summary>
        /// Same connection-state Action fields as MessageReceiverBase, each invoked only when
        /// non-null.
        /// </summary>
        public System.Action OnHeartbeat;
        
        public System.Action OnServerGlitch;
        
        public System.Action OnServerOffline;
        
        public System.Action OnServerOnline;
        
        public System.Action OnServerRecovered;
        
        /// <summary>
        /// BLOB receiver cell, cast to BaseReceiver* for each call. MyBLOBReceiver_Alloc fills it
        /// with a link on port 6060 with zero channels.
        /// </summary>
        protected internal unsafe MyBLOBReceiver* m_Receiver;
        
        /// <summary>
        /// Relay cell. The BLOB leaf constructor puts both its message delegate and its BLOB
        /// delegate on this relay's object.
        /// </summary>
        protected internal unsafe BUSReceiverRelay* m_Relay;
        
        private void Destroy() {
            this.Release();
        }
        
        [return : System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        public unsafe bool SetTcpNoDelay([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool bSet) {
            return Module1.BaseReceiver_SetTcpNoDelay(((BaseReceiver*)(this.m_Receiver)), bSet);
        }
        
        /// <summary>
        /// Explicit-timeout subscribe. Subscribe(uint) below uses the shared default instead.
        /// </summary>
        [return : System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        public unsafe bool Subscribe(uint Command, int msTimeOut) {
            return Module1.BaseReceiver_Subscribe(((BaseReceiver*)(this.m_Receiver)), Command, msTimeOut);
        }
        
        [return : System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        public unsafe bool Subscribe(uint Command) {
            // The default timeout is read when the call is made, not when the receiver is
            // constructed.
            return Module1.BaseReceiver_Subscribe(((BaseReceiver*)(this.m_Receiver)), Command, *Module1.MEVT_DEFAULT);
        }
        
        protected internal unsafe void* GetReceiver() {
            return this.m_Receiver;
        }
        
        /// <summary>
        /// Destroy then Release when disposing, Release alone otherwise.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
            if (disposing) {
                this.Destroy();
            }
            else {
                this.Release();
            }
        }
        
        public void Dispose() {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        
        protected void OnHeartbeatRelay() {
            if ((this.OnHeartbeat != null)) {
                this.OnHeartbeat();
            }
        }
        
        protected void OnServerGlitchRelay() {
            if ((this.OnServerGlitch != null)) {
                this.OnServerGlitch();
            }
        }
        
        protected void OnServerOfflineRelay() {
            if ((this.OnServerOffline != null)) {
                this.OnServerOffline();
            }
        }
        
        protected void OnServerOnlineRelay() {
            if ((this.OnServerOnline != null)) {
                this.OnServerOnline();
            }
        }
        
        protected void OnServerRecoveredRelay() {
            if ((this.OnServerRecovered != null)) {
                this.OnServerRecovered();
            }
        }
    }
    
    /// <summary>
    /// Message dispatch for the BLOB receiver chain. It works like ManagedMessageReceiver but has
    /// its own list.
    /// </summary>
    public class ManagedBLOBMessageReceiver : BLOBReceiverBase, iMessageReceiver {
        
        // Message Reception
        public System.EventHandler<EventArgs_BUSMessage> OnMessageNoResponse;
        
        private List<_BUSMessageEventHandler> _OnMessage;
        
        /// <summary>
        /// Runs before every message dispatch and does nothing unless a subclass overrides it.
        /// </summary>
        protected virtual void OnBUSMessage(EventArgs_BUSMessage arg) {
        }
        
        /// <summary>
        /// Appends without checking for duplicates or null. Only the first entry for a command is
        /// ever called.
        /// </summary>
        public void OnMessage(uint Command, System.EventHandler<EventArgs_BUSMessage> Handler) {
            this._OnMessage.Add(new _BUSMessageEventHandler(Command, Handler));
        }
        
        /// <summary>
        /// If creating the list throws, base.Dispose(true) releases what BLOBReceiverBase set up
        /// before the exception continues.
        /// </summary>
        public ManagedBLOBMessageReceiver() : 
                base() {
            bool constructed = false;
            try {
                this._OnMessage = new List<_BUSMessageEventHandler>();
                constructed = true;
            }
            finally {
                if (!constructed) {
                    base.Dispose(true);
                }
            }
        }
        
        /// <summary>
        /// First matching registration wins and ends the search. A message with no match goes to
        /// OnMessageNoResponse, or is dropped if that field is null.
        /// </summary>
        protected void OnMessageRelay(EventArgs_BUSMessage arg) {
            this.OnBUSMessage(arg);
            uint command = arg.m_Command;
            foreach (_BUSMessageEventHandler handler in this._OnMessage) {
                if ((handler.m_Command == command)) {
                    handler.m_Handler(null, arg);
                    return;
                }
            }
            if ((this.OnMessageNoResponse != null)) {
                this.OnMessageNoResponse(null, arg);
            }
        }
    }
    
    /// <summary>
    /// Adds BLOB dispatch, kept apart from message dispatch. A command registered with OnMessage
    /// does not catch BLOBs, and one registered with OnBLOB does not catch messages.
    /// </summary>
    public class ManagedBLOBReceiver : ManagedBLOBMessageReceiver, iBLOBReceiver {
        
        public System.EventHandler<EventArgs_BUSBLOB> OnBLOBNoResponse;
        
        /// <summary>
        /// BLOB registrations in call order, searched by OnBLOBRelay.
        /// </summary>
        private List<_BUSBLOBEventHandler> _OnBLOB;
        
        /// <summary>
        /// Appends without checking for duplicates or a null Handler. A null Handler throws when
        /// its command arrives.
        /// </summary>
        public void OnBLOB(uint Command, System.EventHandler<EventArgs_BUSBLOB> Handler) {
            this._OnBLOB.Add(new _BUSBLOBEventHandler(Command, Handler));
        }
        
        /// <summary>
        /// Runs for every BLOB before dispatch, matched or not.
        /// </summary>
        protected virtual void OnBUSBLOB(EventArgs_BUSBLOB arg) {
        }
        
        /// <summary>
        /// If creating the BLOB list throws, base.Dispose(true) releases what the bases already set
        /// up.
        /// </summary>
        public ManagedBLOBReceiver() : 
                base() {
            bool constructed = false;
            try {
                this._OnBLOB = new List<_BUSBLOBEventHandler>();
                constructed = true;
            }
            finally {
                if (!constructed) {
                    base.Dispose(true);
                }
            }
        }
        
        /// <summary>
        /// With registrations (3,X) and (3,Y), a BLOB with command 3 calls only X. Command 4 goes
        /// to OnBLOBNoResponse if it is set.
        /// </summary>
        protected void OnBLOBRelay(EventArgs_BUSBLOB arg) {
            this.OnBUSBLOB(arg);
            uint command = arg.m_Command;
            foreach (_BUSBLOBEventHandler handler in this._OnBLOB) {
                if ((handler.m_Command == command)) {
                    handler.m_Handler(null, arg);
                    return;
                }
            }
            if ((this.OnBLOBNoResponse != null)) {
                this.OnBLOBNoResponse(null, arg);
            }
        }
    }
    
    public partial class BUSBLOBReceiver : ManagedBLOBReceiver {
        
        /// <summary>
        /// Puts both delegates on the relay's object before creating the link around it. If any
        /// step throws, base.Dispose(true) runs.
        /// </summary>
        public unsafe BUSBLOBReceiver() : 
                base() {
            bool constructed = false;
            try {
                Module1.BUSReceiverRelay_SetMessage(this.m_Relay, new _MessageDelegate(this.OnMessageRelay));
                // This delegate is stored on the same relay object as the message delegate, so one
                // relay serves both kinds of traffic.
                Module1.BUSReceiverRelay_SetBLOB(this.m_Relay, new _BLOBDelegate(this.OnBLOBRelay));
                // Fills the empty receiver cell with a link on port 6060 with zero channels, built
                // around the relay's object.
                Module1.MyBLOBReceiver_Alloc(this.m_Receiver, this.m_Relay);
                constructed = true;
            }
            finally {
                if (!constructed) {
                    base.Dispose(true);
                }
            }
        }
        
        /// <summary>
        /// Private, so it hides rather than overrides the base's Destroy. Only this class's Dispose
        /// calls it.
        /// </summary>
        private void Destroy() {
            this.Release();
        }
        
        /// <summary>
        /// The leaf step runs first and base.Dispose runs in the finally, passing disposing
        /// through.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
        protected override void Dispose([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
            if (disposing) {
                try {
                    this.Destroy();
                }
                finally {
                    base.Dispose(true);
                }
            }
            else {
                try {
                    this.Release();
                }
                finally {
                    base.Dispose(false);
                }
            }
        }
    }
    
    // Only for advanced usage.
    public partial class FixedMessageReceiverBase : iClient, System.IDisposable {
        
        /// <summary>
        /// Connection-state callbacks. The matching relay method calls each one only when it is
        /// non-null.
        /// </summary>
        public System.Action OnHeartbeat;
        
        public System.Action OnServerGlitch;
        
        public System.Action OnServerOffline;
        
        public System.Action OnServerOnline;
        
        public System.Action OnServerRecovered;
        
        /// <summary>
        /// Fixed-message receiver cell, cast to BaseReceiver*. MyFixedMessageReceiver_Alloc fills
        /// it with a link on a caller-given port.
        /// </summary>
        protected internal unsafe MyFixedMessageReceiver* m_Receiver;
        
        /// <summary>
        /// Relay cell whose object the fixed receiver's link is built around.
        /// </summary>
        protected internal unsafe BUSReceiverRelay* m_Relay;
        
        private void Destroy() {
            this.Release();
        }
        
        [return : System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        public unsafe bool SetTcpNoDelay([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool bSet) {
            return Module1.BaseReceiver_SetTcpNoDelay(((BaseReceiver*)(this.m_Receiver)), bSet);
        }
        
        [return : System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        public unsafe bool Subscribe(uint Command, int msTimeOut) {
            // Subscribes with an explicit timeout and returns the link's result.
            return Module1.BaseReceiver_Subscribe(((BaseReceiver*)(this.m_Receiver)), Command, msTimeOut);
        }
        
        [return : System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)]
        public unsafe bool Subscribe(uint Command) {
            // Uses the shared default timeout, read at call time.
            return Module1.BaseReceiver_Subscribe(((BaseReceiver*)(this.m_Receiver)), Command, *Module1.MEVT_DEFAULT);
        }
        
        protected internal unsafe void* GetReceiver() {
            return this.m_Receiver;
        }
        
        /// <summary>
        /// Destroy then Release when disposing, Release alone otherwise.
        /// </summary>
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
        protected virtual void Dispose([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing) {
            if (disposing) {
                this.Destroy();
            }
            else {
                this.Release();
            }
        }
        
        public void Dispose() {
            this.Dispose(true);
            System.GC.SuppressFinalize(this);
        }
        
        /// <summary>
        /// Each relay below calls its Action only when the field is non-null, with no arguments.
        /// </summary>
        protected void OnHeartbeatRelay() {
            if ((this.OnHeartbeat != null)) {
                this.OnHeartbeat();
            }
        }
        
        protected void OnServerGlitchRelay() {
            if ((this.OnServerGlitch != null)) {
                this.OnServerGlitch();
            }
        }
        
        protected void OnServerOfflineRelay() {
            if ((this.OnServerOffline != null)) {
                this.OnServerOffline();
            }
        }
        
        protected void OnServerOnlineRelay() {
            if ((this.OnServerOnline != null)) {
                this.OnServerOnline();
            }
        }
        
        protected void OnServerRecoveredRelay() {
            if ((this.OnServerRecovered != null)) {
                this.OnServerRecovered();
            }
        }
    }
}
