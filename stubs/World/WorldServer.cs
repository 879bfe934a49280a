// Stand-in for the world server, which is not part of this project. It authenticates zones by
// their token, assigns zone IDs, prints what the zones report and hands characters over to them.

using System;
using System.Collections.Generic;

using Libs;
using ServerDLL;

namespace Stubs
{
    public class WorldServer : Listener
    {
        private string token;
        private InterPacketHandler handler;
        private Dictionary<InterClient, byte> zones;

        public WorldServer(ushort port, string token)
            : base("127.0.0.1", port, 0x8000, 10, 50)
        {
            this.token = token;
            this.zones = new Dictionary<InterClient, byte>();
            this.handler = new InterPacketHandler();
            this.handler.AddMethod(InterHeader.Auth, Auth);
            this.handler.AddMethod(InterHeader.Assign, Assign);
            this.handler.AddMethod(InterHeader.ServerInfo, ServerInfo);
            this.handler.AddMethod(InterHeader.CharTransferSuccess, CharTransferSuccess);
            this.ClientAccepted += WorldServer_ClientAccepted;
        }

        private void WorldServer_ClientAccepted(Client cln)
        {
            var zone = new InterClient(cln, this.BufferSize);
            zone.PacketReceived += (sender, pkt) => this.handler.Handle(sender, pkt);
            zone.Disconnected += Zone_Disconnected;
            zone.BeginReceive();
        }

        private void Zone_Disconnected(InterClient zone)
        {
            lock (this.zones)
                this.zones.Remove(zone);
        }

        private void Auth(InterClient zone, InterPacket pkt)
        {
            if (pkt.ReadString(pkt.Length) != this.token)
            {
                Console.WriteLine("A zone sent a wrong token");
                zone.Disconnect();
                return;
            }
            Console.WriteLine("A zone sent the token");
            zone.IsAuthenticated = true;
            zone.Send(InterHeader.AuthSuccess);
        }

        private void Assign(InterClient zone, InterPacket pkt)
        {
            var id = pkt.ReadByte();
            lock (this.zones)
            {
                if (this.zones.ContainsValue(id))
                {
                    Console.WriteLine("Zone {0} is already assigned", id);
                    zone.Send(InterHeader.AssignFail);
                    return;
                }
                this.zones[zone] = id;
            }
            zone.Send(InterHeader.AssignSuccess);
        }

        private void ServerInfo(InterClient zone, InterPacket pkt)
        {
            Console.WriteLine("Zone {0} is at {1}:{2}", this.zones[zone], pkt.ReadString(16), pkt.ReadUShort());
        }

        private void CharTransferSuccess(InterClient zone, InterPacket pkt)
        {
            Console.WriteLine("Account {0} came into zone {1} with slot {2}", pkt.ReadUInt(), this.zones[zone], pkt.ReadByte());
        }

        /// <summary>
        /// Hands the character over to every assigned zone.
        /// </summary>
        public void Transfer(uint accID, string username, string charName, ushort sessID)
        {
            var pkt = new InterPacket(InterHeader.CharacterTransfer);
            pkt.Write(accID);
            pkt.WriteString(username, 18);
            pkt.WriteString(charName, 16);
            pkt.Write(sessID);

            lock (this.zones)
                foreach (var zone in this.zones.Keys)
                    zone.Send(pkt);
        }
    }
}
