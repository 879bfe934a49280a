/*
 * Wraps an accepted client connection for the game protocol. On construction it sends a handshake
 * carrying a random key. It then splits the incoming byte stream into length-prefixed frames,
 * decrypts each frame with that key's XOR state and raises PacketReceived with the result. A
 * disconnect from either the wrapped client or this object is forwarded as this class's
 * Disconnected event.
 */
using ServerDLL;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace Libs
{
    public class FiestaClient : Client
    {
        public uint AccountID;
        public string Username;
        public bool IsAuthenticated;
        /// <summary>
        /// Its exclusive scheduler lets only one receive task run at a time.
        /// </summary>
        private TaskFactory methodQueue;
        /// <summary>
        /// Bytes received but not yet forming a whole frame; only methodQueue tasks touch this
        /// field.
        /// </summary>
        private byte[] received = new byte[0];

        public delegate void FiestaClientDisconnected(FiestaClient cln);
        public delegate void FiestaClientPacketReceived(FiestaClient cln, FiestaPacket pkt);
        public new event FiestaClientDisconnected Disconnected;
        public new event FiestaClientPacketReceived PacketReceived;

        public XOR Decryptor;

        public FiestaClient(Client cln, int buffSize) : base(cln.SocketC, buffSize)
        {
            methodQueue = new TaskFactory(new ConcurrentExclusiveSchedulerPair().ExclusiveScheduler);
            UID = cln.UID;
            Tag = cln.Tag;
            IsReceive = cln.IsReceive;
            base.Disconnected += Base_Client_Disconnected;
            cln.Disconnected += Base_Client_Disconnected;
            base.PacketReceived += Base_PacketReceived;

            SendHandshake();
        }

        public void Send(FiestaPacket pkt)
        {
            Send(pkt.ToArray());
        }

        public void SendHandshake()
        {
            // The key is sent as it is under XorPosition and also seeds Decryptor for incoming
            // data.
            ushort key = Tool.RandomUInt16(498);
            Decryptor = new XOR(key);
            FiestaPacket pkt = new FiestaPacket(SOPCode.XorPosition);
            pkt.Write(key);
            Send(pkt);
        }

        private void Base_PacketReceived(Client cln, Packet pkt)
        {
            // Reads are processed one at a time and in order, as the decryptor's position carries
            // on from one packet to the next. A read may hold several packets, or part of one.
            methodQueue.StartNew(() =>
            {
                // Without a key nothing can be decrypted, so the connection is dropped.
                if (Decryptor == null)
                {
                    Disconnect();
                    return;
                }
                received = received.Concat(pkt.ToArray()).ToArray();
                int len;
                // A first byte of 0 marks a long frame whose 16-bit length sits in bytes 1 and 2;
                // otherwise the first byte is the length. For example, 05 needs 6 bytes, and 00 2C
                // 01 needs 3+300=303 on a little-endian host. Requiring more than two buffered
                // bytes keeps the BitConverter read in range.
                while (received.Length > 2 && received.Length >= (len = (received[0] == 0) ? 3 + BitConverter.ToUInt16(received, 1) : 1 + received[0]))
                {
                    Packet frame = new Packet(received.Take(len).ToArray());
                    received = received.Skip(len).ToArray();
                    FiestaPacket pktDecrypt = new FiestaPacket(frame);
                    if (!pktDecrypt.IsValid)
                    {
                        Disconnect();
                        return;
                    }
                    // The cast selects Packet.ToArray, which returns the payload without the
                    // length prefix that FiestaPacket.ToArray would add; only that payload is
                    // decrypted.
                    byte[] buf = ((Packet)pktDecrypt).ToArray();
                    Decryptor.Decrypt(buf);
                    // The byte[] constructor leaves the read position after the opcode for
                    // handlers.
                    pktDecrypt = new FiestaPacket(buf);
                    if (PacketReceived != null)
                        PacketReceived(this, pktDecrypt);
                }
            });
        }

        private void Base_Client_Disconnected(Client cln)
        {
            if (Disconnected != null)
                Disconnected(this);
        }
    }
}
