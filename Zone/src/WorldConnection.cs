/*
 * Connects this zone to the world server. It subscribes to the base client's events, runs every
 * received packet through WorldPacketHandler, and raises each event again with itself as the
 * sender. RequestAuthentication sends the configured token, and the world server's replies then
 * drive the assign and info steps in WorldHandlerMethods. ZoneServer creates the single instance
 * and stores it in the static In.
 */
#region Using Directives

using Libs;
using ServerDLL;

#endregion

namespace Zone
{
    public class WorldConnection : InterClient
    {
        #region Static

        #region Events

        public delegate void WorldConnectionConnectFail(WorldConnection sender);

        public delegate void WorldConnectionConnected(WorldConnection sender);

        public delegate void WorldConnectionDisconnected(WorldConnection sender);

        public delegate void WorldConnectionPacketReceived(WorldConnection sender, InterPacket pkt);
        #endregion
        #endregion

        #region Fields

        private WorldPacketHandler worldPacketHandler;
        #endregion

        public static WorldConnection In;


        #region Constructors

        public WorldConnection(int bufferSize)
            : base(bufferSize)
        {
            Initialize();
        }
        #endregion


        /// <summary>
        /// The handler must exist before PacketReceived is subscribed, because Base_PacketReceived
        /// uses it for every packet.
        /// </summary>
        private void Initialize()
        {
            this.worldPacketHandler = new WorldPacketHandler();

            base.ConnectionFailed += Base_ConnectionFailed;
            base.PacketReceived += Base_PacketReceived;
            base.Disconnected += Base_Disconnected;
            base.Connected += Base_Connected;
        }

        #region Events

        /// <summary>
        /// Each public event wraps a private backing event, so outside code can only add or remove
        /// handlers and only this class raises them.
        /// </summary>
        private event WorldConnectionConnected _Connected;
        public event WorldConnectionConnected Connected
        {
            add { _Connected += value; }
            remove { _Connected -= value; }
        }

        private event WorldConnectionConnectFail _ConnectionFailed;
        public event WorldConnectionConnectFail ConnectionFailed
        {
            add { _ConnectionFailed += value; }
            remove { _ConnectionFailed -= value; }
        }

        private event WorldConnectionDisconnected _Disconnected;
        public event WorldConnectionDisconnected Disconnected
        {
            add { _Disconnected += value; }
            remove { _Disconnected -= value; }
        }

        private event WorldConnectionPacketReceived _PacketReceived;
        public event WorldConnectionPacketReceived PacketReceived
        {
            add { _PacketReceived += value; }
            remove { _PacketReceived -= value; }
        }
        #endregion

        #region Event Methods

        /// <summary>
        /// Dispatches first and marks the packet invalid if the handler rejects it, then forwards
        /// it; subscribers such as ZoneServer therefore see the flag already set.
        /// </summary>
        private void Base_PacketReceived(InterClient sender, InterPacket pkt)
        {
            if (!this.worldPacketHandler.Handle(sender, pkt))
                pkt.IsValid = false;

            if (this._PacketReceived != null)
                this._PacketReceived(this, pkt);
        }

        private void Base_ConnectionFailed(InterClient cln)
        {
            if (this._ConnectionFailed != null)
                this._ConnectionFailed(this);
        }

        private void Base_Disconnected(InterClient sender)
        {
            if (this._Disconnected != null)
                this._Disconnected(this);
        }

        private void Base_Connected(InterClient sender)
        {
            if (this._Connected != null)
                this._Connected(this);
        }
        #endregion


        #region Methods

        /// <summary>
        /// The token is read from Info.In, so the settings must be loaded first; ZoneServer.Start
        /// calls this only after Connect succeeds.
        /// </summary>
        public void RequestAuthentication()
        {
            var p = new InterPacket(InterHeader.Auth);
            p.WriteString(Info.In.Token);
            Send(p);
        }
        #endregion
    }
}
