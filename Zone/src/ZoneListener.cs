/*
 * Adapts the general Listener to zone clients. Each accepted socket is wrapped in a ZoneClient,
 * which then reports packets and disconnection back here. Every received packet first goes to a
 * ClientPacketHandler, and a false result marks it invalid before ClientPacketReceived subscribers
 * see it. Session start and end are raised again with this listener as the sender. On disconnect
 * the client's entry is removed from the base ClientList by UID, which frees its place under
 * connMax, and only then are subscribers told. All base events are hooked once, in the
 * constructor.
 */
#region Using Directives

using Libs;
using ServerDLL;

#endregion

namespace Zone
{
    internal class ZoneListener : Listener
    {
        #region Static

        #region Events

        /// <summary>
        /// Listener-level delegates carry this ZoneListener. Client-level ones carry the ZoneClient
        /// wrapper, not the base Client.
        /// </summary>
        public delegate void ZoneListenerSessionBegan(ZoneListener sender);

        public delegate void ZoneListenerSessionEnded(ZoneListener sender);

        public delegate void ZoneListenerClientAccepted(ZoneClient cln);

        public delegate void ZoneListenerClientDisconnected(ZoneClient cln);

        public delegate void ZoneListenerClientPacketReceived(ZoneClient cln, FiestaPacket pkt);
        #endregion
        #endregion

        #region Fields

        /// <summary>
        /// Set in Initialize and used for every packet from every client. Its verdict is already in
        /// IsValid by the time subscribers get the packet.
        /// </summary>
        private ClientPacketHandler clientPacketHandler;
        #endregion


        #region Constructors

        /// <summary>
        /// All sizes and limits go unchanged to the base Listener. connMax is the capacity that
        /// ClientList is counted against.
        /// </summary>
        public ZoneListener(string ip, ushort port, int buffSize, int queueMax, int connMax)
            : base(ip, port, buffSize, queueMax, connMax)
        {
            Initialize();
        }
        #endregion


        private void Initialize()
        {
            this.clientPacketHandler = new ClientPacketHandler();

            base.SessionBegan += Base_SessionBegan;
            base.SessionEnded += Base_SessionEnded;
            base.ClientAccepted += Base_ClientAccepted;
        }

        #region Events

        /// <summary>
        /// Each public event forwards add and remove to a private backing event. An event with
        /// explicit accessors cannot be invoked by name, so the handlers below null-check and raise
        /// the backing event instead.
        /// </summary>
        private event ZoneListenerSessionBegan _SessionBegan;
        public event ZoneListenerSessionBegan SessionBegan
        {
            add { _SessionBegan += value; }
            remove { _SessionBegan -= value; }
        }

        private event ZoneListenerSessionEnded _SessionEnded;
        public event ZoneListenerSessionEnded SessionEnded
        {
            add { _SessionEnded += value; }
            remove { _SessionEnded -= value; }
        }

        private event ZoneListenerClientAccepted _ClientAccepted;
        public event ZoneListenerClientAccepted ClientAccepted
        {
            add { _ClientAccepted += value; }
            remove { _ClientAccepted -= value; }
        }

        private event ZoneListenerClientDisconnected _ClientDisconnected;
        public event ZoneListenerClientDisconnected ClientDisconnected
        {
            add { _ClientDisconnected += value; }
            remove { _ClientDisconnected -= value; }
        }

        private event ZoneListenerClientPacketReceived _ClientPacketReceived;
        public event ZoneListenerClientPacketReceived ClientPacketReceived
        {
            add { _ClientPacketReceived += value; }
            remove { _ClientPacketReceived -= value; }
        }
        #endregion

        #region Event Methods

        /// <summary>
        /// The base sender is ignored and replaced by this, so subscribers get the ZoneListener
        /// with its zone events.
        /// </summary>
        private void Base_SessionBegan(Listener sender)
        {
            if (this._SessionBegan != null)
                this._SessionBegan(this);
        }

        private void Base_SessionEnded(Listener sender)
        {
            if (this._SessionEnded != null)
                this._SessionEnded(this);
        }

        /// <summary>
        /// The accepted client stays in ClientList for the capacity count; the ZoneClient that
        /// wraps its socket sends the handshake and does the receiving.
        /// </summary>
        private void Base_ClientAccepted(Client cln)
        {
            // The wrapper uses the listener's BufferSize, so zone clients read with the same
            // buffer as the base.
            var zoneClient = new ZoneClient(cln, this.BufferSize);
            // Both handlers are attached before BeginReceive, so a packet or disconnect that
            // arrives at once still reaches them.
            zoneClient.PacketReceived += ZoneClient_PacketReceived;
            zoneClient.Disconnected += ZoneClient_Disconnected;
            zoneClient.BeginReceive();

            // Subscribers get the ZoneClient only after it has started receiving.
            if (this._ClientAccepted != null)
                this._ClientAccepted(zoneClient);
        }

        private void ZoneClient_PacketReceived(ZoneClient cln, FiestaPacket pkt)
        {
            // An unhandled packet is not dropped. It is passed on with IsValid false, so
            // subscribers can tell and log it.
            if (!this.clientPacketHandler.Handle(cln, pkt))
                pkt.IsValid = false;

            if (this._ClientPacketReceived != null)
                this._ClientPacketReceived(cln, pkt);
        }

        private void ZoneClient_Disconnected(ZoneClient cln)
        {
            // The ClientList entry is looked up by the ZoneClient's UID. Removing it lowers the
            // count checked against capacity, so a refused client can get in after this one
            // leaves.
            this.ClientList.Remove(this.ClientList[cln.UID]);

            if (this._ClientDisconnected != null)
                this._ClientDisconnected(cln);
        }
        #endregion
    }
}
