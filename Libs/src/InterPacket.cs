/*
 * Packet between servers made of one header byte followed by a body. The header is kept apart in
 * Header, and the packet data holds only the body.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Libs
{
    public class InterPacket : ServerDLL.Packet
    {
        public bool IsValid;

        public InterHeader Header;

        public InterPacket(byte[] buf) : this(buf, buf.Length) { }

        public InterPacket(ServerDLL.Packet pkt) : this(pkt.ToArray()) { }

        public InterPacket() { }

        public InterPacket(InterHeader header)
        {
            this.Header = header;
            this.IsValid = true;
        }

        /// <summary>
        /// For example, bytes h, a, b give Header h and the body a, b, with reading from the body's
        /// start. A len below 1 or past the end of the buffer gives IsValid false and no data.
        /// </summary>
        public InterPacket(byte[] buf, int len)
        {
            if (len < 1 || len > buf.Length)
            {
                IsValid = false;
                return;
            }
            Header = (InterHeader)buf[0];
            Write(buf, 1, len - 1);
            SetPosition(0);
            IsValid = true;
        }

        public void WriteHeader(InterHeader header)
        {
            this.Header = header;
        }

        /// <summary>
        /// Puts the header back in front of the whole body; a packet with no header set cannot be
        /// serialized.
        /// </summary>
        public new byte[] ToArray()
        {
            if (Header == InterHeader.None)
                throw new Exception("No header specified");

            List<byte> buf = new List<byte>();
            buf.Add((byte)this.Header);
            buf.AddRange(ReadArray(0, Length));
            return buf.ToArray();
        }
    }
}
