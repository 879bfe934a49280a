/*
 * Wraps a FiestaClient for zone use and raises its packet and disconnect events again with the
 * ZoneClient as sender, so listeners receive the typed object.
 */
#region Using Directives


using Libs;

#endregion

namespace Zone
{
    internal class ZoneClient : FiestaClient
    {
        #region Static

        #region Events

        public delegate void ZoneClientDisconnected(ZoneClient cln);

        public delegate void ZoneClientPacketReceived(ZoneClient cln, FiestaPacket pkt);
        #endregion
        #endregion
        #region Constructors

        /// <summary>
        /// Subscribing in the constructor means base events are forwarded from the moment the
        /// client exists.
        /// </summary>
        public ZoneClient(ServerDLL.Client cln, int buffSize)
            : base(cln, buffSize)
        {
            base.PacketReceived += Base_PacketReceived;
            base.Disconnected += Base_Disconnected;
        }
        #endregion


        #region Event

        /// <summary>
        /// A private backing event sits behind public add and remove accessors; nothing is raised
        /// when no handler is attached.
        /// </summary>
        private event ZoneClientDisconnected _Disconnected;
        public event ZoneClientDisconnected Disconnected
        {
            add { _Disconnected += value; }
            remove { _Disconnected -= value; }
        }

        private event ZoneClientPacketReceived _PacketReceived;
        public event ZoneClientPacketReceived PacketReceived
        {
            add { _PacketReceived += value; }
            remove { _PacketReceived -= value; }
        }
        #endregion

        #region Event Methods

        /// <summary>
        /// Forwards every packet unchanged, whether or not it is valid.
        /// </summary>
        private void Base_PacketReceived(FiestaClient cln, FiestaPacket pkt)
        {
            if (this._PacketReceived != null)
                this._PacketReceived(this, pkt);
        }

        private void Base_Disconnected(FiestaClient cln)
        {
            if (this._Disconnected != null)
                this._Disconnected(this);
        }
        #endregion
    }
}
