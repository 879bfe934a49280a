/*
 * Connection between servers, either wrapped around an accepted client or created to connect out.
 * It turns raw packets into InterPacket objects and re-raises the base socket events with itself
 * as sender. It also tracks authentication and raises Authenticated whenever IsAuthenticated is
 * set to true.
 */
using ServerDLL;
using System.Linq;

namespace Libs
{
    public class InterClient : Client
    {
        private bool isAuthenticated;

        public delegate void InterClientConnected(InterClient sender);
        public delegate void InterClientConnectFail(InterClient sender);
        public delegate void InterClientDisconnected(InterClient sender);
        public delegate void InterClientAuthenticated(InterClient sender);
        public delegate void InterClientPacketReceived(InterClient sender, InterPacket pkt);

        public new event InterClientConnected Connected;
        public new event InterClientConnectFail ConnectionFailed;
        public new event InterClientDisconnected Disconnected;
        public event InterClientAuthenticated Authenticated;
        public new event InterClientPacketReceived PacketReceived;

        public bool IsAuthenticated
        {
            get { return isAuthenticated; }
            // Setting true raises Authenticated every time, even when it was already true; setting
            // false raises nothing.
            set
            {
                isAuthenticated = value;
                if (value && Authenticated != null)
                    Authenticated(this);
            }
        }

        /// <summary>
        /// For an accepted socket, disconnects from both the wrapped client and this object are
        /// forwarded, so Disconnected may come from either.
        /// </summary>
        public InterClient(Client cln, int buffSize) : base(cln.SocketC, buffSize)
        {
            UID = cln.UID;
            Tag = cln.Tag;
            IsReceive = cln.IsReceive;
            base.Disconnected += Base_Client_Disconnected;
            cln.Disconnected += Base_Client_Disconnected;
            base.PacketReceived += Base_PacketReceived;
        }

        /// <summary>
        /// For an outgoing connection, receiving starts only after Connected fires.
        /// </summary>
        public InterClient(int buffSize) : base(buffSize)
        {
            base.ConnectionFailed += Base_ConnectionFailed;
            base.PacketReceived += Base_PacketReceived;
            base.Disconnected += Base_Client_Disconnected;
            base.Connected += Base_Connected;
        }

        public void Send(InterPacket pkt)
        {
            Send(pkt.ToArray());
        }

        public void Send(InterHeader header)
        {
            // Sends a packet holding only the header byte.
            Send(new InterPacket(header));
        }

        private void Base_PacketReceived(Client sender, Packet pkt)
        {
            if (PacketReceived != null)
                PacketReceived(this, new InterPacket(pkt));
        }

        private void Base_ConnectionFailed(Client cln)
        {
            if (ConnectionFailed != null)
                ConnectionFailed(this);
        }

        private void Base_Connected(Client sender)
        {
            BeginReceive();
            if (Connected != null)
                Connected(this);
        }

        private void Base_Client_Disconnected(Client cln)
        {
            if (Disconnected != null)
                Disconnected(this);
        }
    }
}
