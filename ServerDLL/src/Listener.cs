/*
 * Runs a TCP server on one IPv4 address and port. Listen builds a fresh Clients list and a bound
 * socket, starts listening and keeps one asynchronous accept pending at a time. Each accepted
 * socket becomes a Client, which is added to the list unless ClientCapacity is reached, and the
 * list's packet and disconnect events are passed on as the listener's own. Stop disconnects every
 * client, closes the socket and raises SessionEnded. Restart runs Stop then Listen. Nothing here
 * calls BeginReceive on accepted clients.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

using ServerDLL.Utilities;

namespace ServerDLL
{
    public class Listener
    {
        public ushort Port;
        public string IpAddress;
        public int BufferSize;
        public int QueueCapacity;
        public int ClientCapacity;
        private Socket listenSocket;

        public bool IsListening;
        public Clients ClientList;
        /// <summary>
        /// Relative to the working directory, and the same folder that Log writes its files into.
        /// </summary>
        private string logDir = "Log/";

        /// <summary>
        /// Creates the log folder up front, because Log drops file writes silently when the folder
        /// is missing.
        /// </summary>
        public Listener(string ip, ushort port, int buffSize, int queueMax, int connMax)
        {
            // create directory
            Directory.CreateDirectory(logDir);

            this.IsListening = false;
            // Compared with the list's Count before each accepted client is added.
            this.ClientCapacity = connMax;
            // Passed to Socket.Listen as the backlog of pending connections.
            this.QueueCapacity = queueMax;
            this.BufferSize = buffSize;
            this.IpAddress = ip;
            this.Port = port;
        }


        #region Listen & Stop

        /// <summary>
        /// This is to reset instances (not available on the constructor)
        /// </summary>
        private void PreparationInitialize()
        {
            // A new list for each session means a restart begins empty, and the old list's
            // handlers go with it.
            this.ClientList = new Clients();
            this.ClientList.ClientPacketReceived += ClientList_ClientPacketReceived;
            this.ClientList.ClientDisconnected += ClientList_ClientDisconnected;

            this.listenSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            // A malformed address makes Parse throw, and an address already in use makes Bind
            // throw; either way the socket is closed and the exception reaches Listen before
            // IsListening is set.
            try
            {
                IPAddress ip = IPAddress.Parse(this.IpAddress);
                this.listenSocket.Bind(new IPEndPoint(ip, this.Port));
            }
            catch
            {
                this.listenSocket.Close();
                throw;
            }
        }

        public void Listen()
        {
            if (this.IsListening) throw new Exception(MSG.LSR_IS_LISTEN);

            this.PreparationInitialize();
            this.listenSocket.Listen(this.QueueCapacity);
            this.IsListening = true;
            // The socket is passed as state so the callback can tell whether it belongs to the
            // current session's socket.
            this.listenSocket.BeginAccept(new AsyncCallback(SocketAcceptedCallback), this.listenSocket);

            OnSessionBegan();
        }
        public void Stop()
        {
            if (!this.IsListening) throw new Exception(MSG.LSR_NOT_LISTEN);

            this.IsListening = false;
            // Each client's disconnect raises ClientDisconnected here, before SessionEnded is
            // raised below.
            this.ClientList.Dispose();
            this.listenSocket.Close();

            OnSessionEnded();
        }
        public void Restart()
        {
            if (!this.IsListening) throw new Exception(MSG.LSR_NOT_LISTEN);
            Stop();
            Listen();
        }
        #endregion

        public void SetBufferSize(int buffSize)
        {
            // ClientList is null until the first Listen, so only the stored size is kept then.
            if (this.ClientList != null)
                this.ClientList.SetBufferSize(buffSize);
            this.BufferSize = buffSize;
        }
        
        private void SocketAcceptedCallback(IAsyncResult iar)
        {
            // Closing the listen socket completes the pending accept, and returning here ends the
            // accept loop, also when a restart has opened a new socket since.
            if (!this.IsListening || iar.AsyncState != this.listenSocket)
            {
                // ** This is probably the Socket.Close() flag
                Log.WriteLine("Is not accepting clients");
                return;
            }

            Socket sck = null;
            Client cln = null;
            try
            {
                // Throws if the socket has been closed since the check above; the catch-all below
                // absorbs that.
                sck = listenSocket.EndAccept(iar);
                cln = new Client(sck, BufferSize);

                // With ClientCapacity at 10 and 10 clients listed, the eleventh connection is
                // accepted and then closed at once.
                if (ClientList.Count >= ClientCapacity)
                {
                    Log.WriteLine("Max clients reached");
                    // Raises Disconnected on a client nobody has subscribed to yet, so no list or
                    // listener event follows.
                    cln.Disconnect();
                    // Skips Add and OnClientAccepted; the empty catch below absorbs it so
                    // accepting continues.
                    throw new Exception();
                }

                ClientList.Add(cln);
                OnClientAccepted(cln);
            }
            catch (ArgumentException)
            {
                // EndAccept throws ArgumentException when the result did not come from this
                // socket's BeginAccept.
                Log.WriteLine(MSG.LSR_INVLD_ASYNC);
            }
            catch (Exception) { }

            // Re-arms the accept so that exactly one is pending again, whether or not this
            // connection was kept.
            this.listenSocket.BeginAccept(new AsyncCallback(SocketAcceptedCallback), this.listenSocket);
        }

        #region Client

        void ClientList_ClientDisconnected(Client cln)
        {
            OnClientDisconnected(cln);
        }

        void ClientList_ClientPacketReceived(Client cln, Packet pkt)
        {
            OnClientPacketReceived(cln, pkt);
        }

        #endregion

        #region Events

        public delegate void ListenerSessionBegan(Listener sender);
        public event ListenerSessionBegan SessionBegan;

        protected virtual void OnSessionBegan()
        {
            if (SessionBegan != null)
                SessionBegan(this);
        }

        public delegate void ListenerSessionEnded(Listener sender);
        public event ListenerSessionEnded SessionEnded;

        protected virtual void OnSessionEnded()
        {
            if (SessionEnded != null)
                SessionEnded(this);
        }

        public delegate void ListenerClientAccepted(Client cln);
        public event ListenerClientAccepted ClientAccepted;

        /// <summary>
        /// Raised on the accept callback's thread, before the next accept is issued, so a slow
        /// handler delays further connections.
        /// </summary>
        protected virtual void OnClientAccepted(Client cln)
        {
            if (ClientAccepted != null)
                ClientAccepted(cln);
        }

        public delegate void ListenerClientDisconnected(Client cln);
        public event ListenerClientDisconnected ClientDisconnected;

        protected virtual void OnClientDisconnected(Client cln)
        {
            if (ClientDisconnected != null)
                ClientDisconnected(cln);
        }

        public delegate void ListenerClientPacketReceived(Client cln, Packet pkt);
        public event ListenerClientPacketReceived ClientPacketReceived;

        protected virtual void OnClientPacketReceived(Client cln, Packet pkt)
        {
            if (ClientPacketReceived != null)
                ClientPacketReceived(cln, pkt);
        }

        #endregion
    }
}
