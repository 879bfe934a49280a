// Stand-in for the game client, which is not part of this project. It reads the zone's framed
// packets, takes the XOR key from the handshake and sends its own packets encrypted with it.

using System;
using System.Linq;

using Libs;
using ServerDLL;

namespace Stubs
{
    public class GameClient : Client
    {
        public XOR Encryptor;
        private byte[] pending;

        public delegate void GameClientPacketReceived(GameClient sender, FiestaPacket pkt);
        public new event GameClientPacketReceived PacketReceived;

        public GameClient()
            : base(0x8000)
        {
            this.pending = new byte[0];
            base.PacketReceived += Base_PacketReceived;
        }

        /// <summary>
        /// A read may hold several frames, or part of one: whole frames are raised one by one.
        /// </summary>
        private void Base_PacketReceived(Client cln, Packet pkt)
        {
            this.pending = this.pending.Concat(pkt.ToArray()).ToArray();
            while (this.pending.Length > 2)
            {
                int head = (this.pending[0] == 0) ? 3 : 1;
                int len = (head == 3) ? BitConverter.ToUInt16(this.pending, 1) : this.pending[0];
                if (this.pending.Length < head + len)
                    return;

                var frame = new FiestaPacket(this.pending.Skip(head).Take(len).ToArray());
                this.pending = this.pending.Skip(head + len).ToArray();
                if (frame.OpCode == (ushort)SOPCode.XorPosition)
                    this.Encryptor = new XOR(frame.ReadUShort());

                if (PacketReceived != null)
                    PacketReceived(this, frame);
            }
        }

        public void Send(COPCode opCode, Packet body)
        {
            var pkt = new Packet();
            pkt.Write((ushort)opCode);
            pkt.Write(body.ToArray());

            byte[] buf = pkt.ToArray();
            this.Encryptor.Decrypt(buf);
            Send(new FiestaPacket(buf).ToArray());
        }

        public void SendVerification(ushort sessID, string charName)
        {
            var body = new Packet();
            body.Write(sessID);
            body.WriteString(charName, 16);
            body.Fill(0x600);
            Send(COPCode.VerificationInfo, body);
        }

        public static string Describe(FiestaPacket pkt)
        {
            if (pkt.OpCode != (ushort)SOPCode.CharacterInfo)
                return pkt.HexOpCode;

            pkt.SetPosition(2);
            var id = pkt.ReadUInt();
            var name = pkt.ReadString(21);
            var level = pkt.ReadByte();
            var equipment = string.Join(" ", Enumerable.Range(0, 20).Select(i => pkt.ReadUShort()).ToArray());
            return string.Format("{0} CharacterInfo: ID {1}, {2}, level {3}, equipment {4}, {5} at {6},{7}",
                pkt.HexOpCode, id, name, level, equipment, pkt.ReadString(12), pkt.ReadUInt(), pkt.ReadUInt());
        }
    }
}
