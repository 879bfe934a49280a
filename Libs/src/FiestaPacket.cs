/*
 * Models a game packet whose body starts with a two-byte opcode and converts between that body and
 * the framed form with a length prefix. The Packet constructor strips the prefix from an incoming
 * frame and sets IsValid to false when the stated length exceeds the data. ToArray adds the prefix
 * back: one length byte up to 255, otherwise a zero byte followed by a 16-bit length. OpCode,
 * Header and Type read or overwrite the start of the body and restore the read position
 * afterwards.
 */
using System;
using System.Linq;

namespace Libs
{
    public class FiestaPacket : ServerDLL.Packet
    {
        public bool IsValid = true;

        /// <summary>
        /// Creates a packet from opcode.
        /// </summary>
        public FiestaPacket(SOPCode opCode)
        {
            Write((ushort)opCode);
            
            this.IsValid = true;
        }

        /// <summary>
        /// Parses pkt for length
        /// </summary>
        /// <param name="pkt"></param>
        public FiestaPacket(ServerDLL.Packet pkt)
        {
            byte[] buf = pkt.ToArray();
            int len = pkt.Length;
            ushort bufLen;
            
            // A frame longer than 256 bytes can only be the long form, because a one-byte length
            // covers at most 1+255 bytes.
            if (len > 256)
            {
                pkt.SetPosition(1);
                bufLen = pkt.ReadUShort();
                // For example, a stated length of 300 needs at least 303 bytes in the frame.
                if (bufLen > buf.Length - 3)
                {
                    this.IsValid = false;
                    return;
                }
                // Bytes past the stated length are not copied.
                this.Write(buf, 3, bufLen);
            }
            else
            {
                if (buf.Length < 1)
                {
                    this.IsValid = false;
                    return;
                }
                bufLen = buf[0];
                if (bufLen > buf.Length - 1)
                {
                    this.IsValid = false;
                    return;
                }
                this.Write(buf, 1, bufLen);
            }
            
            // Reads start after the opcode, at the payload.
            this.SetPosition(2);
        }

        /// <summary>
        /// No length parsing
        /// </summary>
        /// <param name="buf"></param>
        public FiestaPacket(byte[] buf)
        {
            Write(buf, 0, buf.Length);
            SetPosition(2);
        }

        public new byte[] ToArray()
        {
            ServerDLL.Packet pkt = new ServerDLL.Packet();
            // For example, a 255-byte body gets the prefix FF, while a 256-byte body gets 00
            // followed by 256 as a ushort.
            if (Length > 0xFF)
            {
                pkt.WriteByte(0);
                pkt.Write((ushort)this.Length);
            }
            else pkt.WriteByte((byte)Length);
            pkt.Write(base.ToArray());
            return pkt.ToArray();
        }

        public string HexOpCode { get { return Tool.ToHexString(OpCode); } }

        public ushort OpCode
        {
            get
            {
                ushort opcode;
                int origPos = GetPosition();
                SetPosition(0);
                opcode = ReadUShort();
                SetPosition(origPos);
                return opcode;
            }
            set
            {
                int origPos = GetPosition();
                SetPosition(0);
                Write(value);
                SetPosition(origPos);
            }
        }

        public byte Header
        {
            // Header is the opcode divided by 1024, its top six bits; for example, opcode 3077
            // gives header 3 with 5 left below.
            get { return (byte)(OpCode / 1024); }
            // Rebuilding keeps the opcode's low ten bits, the whole type.
            set { OpCode = (ushort)((OpCode % 1024) + (value * 1024)); }
        }

        /// <summary>
        /// Reads or writes the opcode's first byte and restores the read position afterwards.
        /// </summary>
        public byte Type
        {
            get
            {
                int origPos = GetPosition();
                SetPosition(0);
                byte ret = ReadByte();
                SetPosition(origPos);
                return ret;
            }
            set
            {
                int origPos = GetPosition();
                SetPosition(0);
                WriteByte(value);
                SetPosition(origPos);
            }
        }
    }
}
