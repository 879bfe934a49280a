/*
 * Keeps a lock-protected list of Client objects and passes their packet and disconnect events on
 * as its own. Add subscribes to a client's events. When that client disconnects, the handler
 * unsubscribes, removes the client and raises ClientDisconnected, so entries leave the list on
 * their own. Anything that walks the clients does it over a snapshot array from ToList, outside
 * the lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;

namespace ServerDLL
{
    public class Clients
    {
        private List<Client> clientList;
        public Clients()
        {
            this.clientList = new List<Client>();
        }

        #region Client

        private void Client_PacketReceived(Client cln, Packet pkt)
        {
            OnClientPacketReceived(cln, pkt);
        }
        private void Client_Disconnected(Client cln)
        {
            // Unsubscribing first means a later Disconnect on the same client no longer reaches
            // this list.
            cln.PacketReceived -= Client_PacketReceived;
            cln.Disconnected -= Client_Disconnected;
            // Removing a client that is not in the list leaves the list as it was.
            this.Remove(cln);

            OnClientDisconnected(cln);
        }

        #endregion

        public void Add(Client cln)
        {
            cln.PacketReceived += Client_PacketReceived;
            cln.Disconnected += Client_Disconnected;
            // The list itself is the lock object for every access in this class.
            lock (this.clientList)
                this.clientList.Add(cln);
        }
        public void Remove(Client cln)
        {
            lock (this.clientList)
                this.clientList.Remove(cln);
        }
        public Client Find(Predicate<Client> match)
        {
            lock (this.clientList)
                return this.clientList.Find(match);
        }
        public Client this[Socket sck]
        {
            // Returns the first matching client, or null when none matches.
            get { return this.Find(x => x.SocketC == sck); }
        }
        public Client this[string ip]
        {
            // Several clients can share one address, and only the first one found is returned.
            get { return this.Find(x => x.IpAddress == ip); }
        }
        public Client this[Guid uid]
        {
            get { return this.Find(x => x.UID == uid); }
        }
        public void SetBufferSize(int buffSize)
        {
            // Works on a snapshot, and each client uses the new size from its next receive.
            foreach (var c in this.ToList())
            {
                c.BufferSize = buffSize;
            }
        }
        public Client[] ToList()
        {
            lock (this.clientList)
                return clientList.ToArray();
        }

        public void Dispose()
        {
            // A snapshot is needed because each Disconnect raises Disconnected, which removes that
            // client from the live list during the loop.
            var arr = this.ToList();
            foreach (Client cln in arr)
            {
                cln.Disconnect();
            }
        }

        public int Count
        {
            get { return this.clientList.Count; }
        }

        #region Events

        public delegate void ClientsClientDisconnected(Client cln);
        public event ClientsClientDisconnected ClientDisconnected;

        protected virtual void OnClientDisconnected(Client cln)
        {
            if (ClientDisconnected != null)
                ClientDisconnected(cln);
        }

        public delegate void ClientsClientPacketReceived(Client cln, Packet pkt);
        public event ClientsClientPacketReceived ClientPacketReceived;

        protected virtual void OnClientPacketReceived(Client cln, Packet pkt)
        {
            if (ClientPacketReceived != null)
                ClientPacketReceived(cln, pkt);
        }

        #endregion
    }
}
