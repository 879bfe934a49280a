/*
 * Wraps one TCP socket and turns the bytes it receives into Packet objects raised through
 * PacketReceived. The socket is either one that is already connected, or a new IPv4 socket that
 * Connect opens. BeginReceive starts a chain of asynchronous receives: each callback wraps the
 * bytes just read in a Packet, allocates a fresh buffer of BufferSize and issues the next receive
 * while IsReceive is still set. A zero-byte read or a socket error leads to Disconnect, which
 * closes the socket and raises Disconnected. Connect and BeginReceive both throw while a receive
 * chain is running.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace ServerDLL
{
    public class Client
    {
        public Guid UID;
        public object Tag;
        public Socket SocketC;
        public ushort Port;
        public string IpAddress;
        public IPEndPoint IpEndPoint;
        public int BufferSize;

        /// <summary>
        /// Reallocated before every receive, so a new BufferSize takes effect from the next receive
        /// onward.
        /// </summary>
        private byte[] buffer;

        public bool IsReceive;
        public bool IsConnected;

        public Client(Socket skt, int buffSize)
        {
            this.SocketC = skt;
            // The socket must already be connected, since the address and port are read from its
            // remote end point.
            this.IpEndPoint = (IPEndPoint)skt.RemoteEndPoint;
            this.IpAddress = this.IpEndPoint.Address.ToString();
            // TCP ports run from 0 to 65535, so the cast to ushort keeps the value whole.
            this.Port = (ushort)this.IpEndPoint.Port;
            this.BufferSize = buffSize;

            this.UID = Guid.NewGuid();
            this.IsConnected = true;
            this.IsReceive = false;
        }
        public Client(int buffSize)
        {
            // This is an IPv4 socket, so Connect must reach an IPv4 address.
            this.SocketC = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            this.BufferSize = buffSize;

            this.UID = Guid.NewGuid();
            this.IsConnected = false;
            this.IsReceive = false;
        }

        public bool Connect(string ip, ushort port)
        {
            if (this.IsReceive) throw new Exception(MSG.CLT_IS_RECEIVE);

            try
            {
                // Blocks until connected; any exception from here on, including one thrown by a
                // Connected handler, ends in ConnectionFailed and a false result.
                this.SocketC.Connect(ip, port);
                this.IsConnected = true;
                this.IpEndPoint = (IPEndPoint)this.SocketC.RemoteEndPoint;

                // Stores the string as passed, which may be a host name rather than the numeric
                // address held in IpEndPoint.
                this.IpAddress = ip;
                this.Port = port;

                OnConnected();
            }
            catch
            {
                OnConnectionFailed();
                return false;
            }

            return true;
        }
        public void BeginReceive()
        {
            if (this.IsReceive) throw new Exception(MSG.CLT_IS_RECEIVE);

            this.buffer = new byte[this.BufferSize];
            // Set before the receive is issued, so the callback finds it true and continues the
            // chain.
            this.IsReceive = true;
            this.SocketC.BeginReceive(buffer, 0, this.BufferSize, SocketFlags.None, new AsyncCallback(ReceiveCallback), null);
        }
        private void ReceiveCallback(IAsyncResult iar)
        {
            try
            {
                int received = this.SocketC.EndReceive(iar);
                // Zero bytes means the peer closed its side; raising SocketException sends that
                // case to the Disconnect path below.
                if (received < 1) throw new SocketException();
                // The Packet copies only the bytes this one receive returned, which need not match
                // one message the peer sent, since TCP keeps no message boundaries.
                OnPacketReceived(new Packet(this.buffer, received));

                this.buffer = new byte[this.BufferSize];
                // Once EndReceive or Disconnect has cleared the flag, the chain stops after this
                // packet.
                if (this.IsReceive)
                    this.SocketC.BeginReceive(buffer, 0, this.BufferSize, SocketFlags.None, new AsyncCallback(ReceiveCallback), null);
            }
            catch (SocketException ex)
            {
                Log.WriteLine(ex.Message);
                Disconnect();
            }
            catch (ObjectDisposedException ex)
            {
                // Raised when the socket was closed while a receive was pending; it is only
                // logged, because whoever closed the socket has already handled the disconnect.
                Log.WriteLine(ex.Message);
            }
        }
        /// <summary>
        /// The socket is closed and Disconnected is raised even when the socket was already down
        /// or Shutdown threw, so the owning list still removes the client.
        /// </summary>
        public void Disconnect()
        {
            try
            {
                if (this.SocketC.Connected)
                {
                    // The flag is cleared first so that a callback still in flight does not start
                    // another receive.
                    this.IsReceive = false;
                    this.SocketC.Shutdown(SocketShutdown.Both);
                }
                else
                    Log.WriteLine(MSG.CLT_DISC);
            }
            catch { }
            this.SocketC.Close();

            OnDisconnected();
        }
        /// <summary>
        /// Clears only the flag; a receive already started stays pending on the socket, and its
        /// callback starts no other.
        /// </summary>
        public void EndReceive()
        {
            if (!this.IsReceive) throw new Exception(MSG.CLT_NOT_RECEIVE);
            this.IsReceive = false;
        }

        public void Send(string content)
        {
            // The text goes out as UTF-8 through Converter, and the call blocks until the socket
            // accepts the data.
            byte[] data = Converter.GetBytes(content);
            this.SocketC.Send(data);
        }

        public void Send(byte[] buffer)
        {
            this.SocketC.Send(buffer);
        }

        public void Send(Packet pkt)
        {
            this.SocketC.Send(pkt.ToArray());
        }

        #region Events

        public delegate void ClientConnectFail(Client cln);
        public event ClientConnectFail ConnectionFailed;

        public delegate void ClientConnected(Client cln);
        public event ClientConnected Connected;
                
        public delegate void ClientDisconnected(Client cln);
        public event ClientDisconnected Disconnected;
            
        public delegate void ClientPacketReceived(Client cln, Packet pkt);
        public event ClientPacketReceived PacketReceived;

        protected virtual void OnConnectionFailed()
        {
            if (ConnectionFailed != null)
                ConnectionFailed(this);
        }
        protected virtual void OnConnected()
        {
            if (Connected != null)
                Connected(this);
        }
        protected virtual void OnDisconnected()
        {
            if (Disconnected != null)
                Disconnected(this);
        }
        /// <summary>
        /// PacketReceived is raised on the thread running the receive callback, so handlers must
        /// not block for long or the next receive is held up.
        /// </summary>
        protected virtual void OnPacketReceived(Packet packet)
        {
            if (PacketReceived != null)
                PacketReceived(this, packet);
        }

        #endregion
    }
}
