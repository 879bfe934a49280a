/*
 * Wires up the zone's parts and sets its start-up order. Construction loads settings, creates the
 * character database, the transfer list, the client listener and the world connection, and
 * subscribes to their events. Start connects to the world server and requests authentication. The
 * client listener is started only in WorldConnection_Authenticated, so listening waits until the
 * world server accepts this zone. The remaining handlers log to the console.
 */
#region Using Directives

using Libs;

#endregion

namespace Zone
{
    internal class ZoneServer
    {
        private ZoneListener zoneListener;

        public ZoneServer()
        {
            Initialize();
        }


        private void Initialize()
        {
            // Settings must be loaded first, because every object created below is built from
            // their values.
            Info.In = new Info();
            Info.In.Load("ZoneInfo.txt");

            CharacterDB.In = new CharacterDB(Info.In.SqlHost, Info.In.SqlPort, Info.In.SqlDB, Info.In.SqlUser,
                Info.In.SqlPass);
            // The list must exist before world messages arrive, because StoreCharacterTransfer
            // adds to it.
            TransferCharacters.In = new TransferCharacters();
            zoneListener = new ZoneListener(Info.In.ZoneIP, Info.In.ZonePort, Info.In.BufferSize,
                Info.In.ZoneQueueCapacity, Info.In.ZoneClientCapacity);
            WorldConnection.In = new WorldConnection(Info.In.BufferSize);

            this.zoneListener.SessionBegan += ZoneListener_SessionBegan;
            this.zoneListener.SessionEnded += ZoneListener_SessionEnded;
            this.zoneListener.ClientAccepted += ZoneListener_ClientAccepted;
            this.zoneListener.ClientDisconnected += ZoneListener_ClientDisconnected;
            this.zoneListener.ClientPacketReceived += ZoneListener_ClientPacketReceived;

            WorldConnection.In.Connected += WorldConnection_Connected;
            WorldConnection.In.Disconnected += WorldConnection_Disconnected;
            WorldConnection.In.Authenticated += WorldConnection_Authenticated;
            WorldConnection.In.PacketReceived += WorldConnection_PacketReceived;
        }

        /// <summary>
        /// The result of Connect decides whether authentication is requested; on failure only an
        /// error is logged.
        /// </summary>
        public void Start()
        {
            var success = WorldConnection.In.Connect(Info.In.WorldIP, Info.In.WorldPort);

            if (success)
                WorldConnection.In.RequestAuthentication();
            else
                CIO.Write(CType.Error, "Failed to connect to the World Server");
        }

        /// <summary>
        /// Stops only the client listener; the world connection is left as it is.
        /// </summary>
        public void Stop()
        {
            zoneListener.Stop();
        }

        private void ZoneListener_SessionEnded(ZoneListener sender)
        {
            CIO.Write(CType.Info, "Stopped listening for zone clients on {0}", sender.Port);
        }

        private void ZoneListener_SessionBegan(ZoneListener sender)
        {
            CIO.Write(CType.Info, "Listening for zone clients on {0}", sender.Port);
        }

        /// <summary>
        /// Logs packets flagged invalid together with their opcode and sender address; valid
        /// packets pass through with no action here.
        /// </summary>
        private void ZoneListener_ClientPacketReceived(ZoneClient cln, FiestaPacket pkt)
        {
            if (!pkt.IsValid)
            {
                CIO.Write(CType.Error, "Invalid packet {0} received from {1}", pkt.HexOpCode, cln.IpEndPoint);
                return;
            }
        }

        private void ZoneListener_ClientDisconnected(ZoneClient cln)
        {
            CIO.Write(CType.Info, "Zone client {0} has disconnected", cln.IpEndPoint);
        }

        private void ZoneListener_ClientAccepted(ZoneClient cln)
        {
            CIO.Write(CType.Info, "Zone client {0} has connected", cln.IpEndPoint);
        }

        private void WorldConnection_Connected(WorldConnection sender)
        {
            CIO.Write(CType.Info, "Connected to the World Server");
        }

        private void WorldConnection_Disconnected(WorldConnection sender)
        {
            CIO.Write(CType.Info, "Disconnected from the World Server");
        }

        /// <summary>
        /// This is the only place the listener is started, so zone clients are accepted only after
        /// the world server authenticates this zone.
        /// </summary>
        private void WorldConnection_Authenticated(InterClient sender)
        {
            CIO.Write(CType.Info, "Authenticated by the World Server");
            this.zoneListener.Listen();
        }

        /// <summary>
        /// A packet is invalid here when WorldPacketHandler rejected it, as flagged in
        /// WorldConnection.Base_PacketReceived.
        /// </summary>
        private void WorldConnection_PacketReceived(WorldConnection sender, InterPacket pkt)
        {
            if (!pkt.IsValid)
                CIO.Write(CType.Error, "Invalid inter packet received from World Server");
        }
    }
}
