/*
 * Builds and parses binary messages over one MemoryStream with a single shared position: writes go
 * in at the position and reads move it forward. Numbers go through BitConverter and so use the
 * machine's byte order. Characters are written as one byte each, and strings are fixed-width with
 * zero padding that ReadString removes. A Packet built from received bytes is left positioned at
 * its end, so SetPosition(0) must come before reading it.
 */
using System;
using System.Text;
using System.IO;
using System.Linq;
using System.Globalization;

namespace ServerDLL
{
    public class Packet
    {
        private MemoryStream stream;

        public Packet(byte[] buf, int len)
        {
            this.stream = new MemoryStream();
            this.stream.Write(buf, 0, len);
        }
        public Packet(byte[] buf)
        {
            this.stream = new MemoryStream();
            this.stream.Write(buf, 0, buf.Length);
        }
        public Packet()
        {
            this.stream = new MemoryStream();
        }

        #region Methods - Write
        public void WriteString(string s, int len)
        {
            // For s "abcdef" with len 4, remain is -2 and only "abcd" is written; for s "ab" with
            // len 4, "ab" is followed by two zero bytes.
            var remain = len - s.Length;

            if (remain < 0)
            {
                for (int i = 0; i < len; i++)
                    Write(s[i]);
            }
            else
            {
                for (int i = 0; i < s.Length; i++)
                    Write(s[i]);
                Fill(remain);
            }
        }
        public void WriteString(string s)
        {
            WriteString(s, s.Length);
        }

        public void WriteHex(string hexs)
        {
            // Tokens must be separated by exactly one space: "0A FF 10" gives three bytes, while a
            // double space yields an empty token that byte.Parse rejects with a FormatException.
            var tokens = hexs.Split(' ');
            byte[] bytes = new byte[tokens.Length];

            for (int i = 0; i < bytes.Length; i++)
                bytes[i] = byte.Parse(tokens[i], NumberStyles.HexNumber);

            Write(bytes);
        }

        public void WriteByte(byte b)
        {
            this.stream.WriteByte(b);
        }
        public void Write(byte[] arr, int from, int len)
        {
            this.stream.Write(arr, from, len);
        }
        public void Write(byte[] arr, int len)
        {
            this.Write(arr, 0, len);
        }
        public void Write(byte[] arr)
        {
            this.Write(arr, 0, arr.Length);
        }

        public void Write(char c)
        {
            // Keeps only the low 8 bits of the char, so characters above U+00FF lose their high
            // byte.
            this.WriteByte((byte)c);
        }

        public void Write(short sh)
        {
            // All the numeric writes emit BitConverter's bytes in machine order, and the matching
            // Read methods below expect the same order.
            Write(BitConverter.GetBytes(sh));
        }
        public void Write(ushort us)
        {
            Write(BitConverter.GetBytes(us));
        }
        public void Write(int i)
        {
            Write(BitConverter.GetBytes(i));
        }
        public void Write(uint ui)
        {
            Write(BitConverter.GetBytes(ui));
        }
        public void Write(long l)
        {
            Write(BitConverter.GetBytes(l));
        }
        public void Write(ulong ul)
        {
            Write(BitConverter.GetBytes(ul));
        }
        public void Write(double d)
        {
            Write(BitConverter.GetBytes(d));
        }

        public void Fill(byte with, int len)
        {
            byte[] temp = new byte[len];
            for (int i = 0; i < len; i++)
            {
                temp[i] = with;
            }
            Write(temp);
        }
        public void Fill(int len)
        {
            Write(new byte[len]);
        }
        #endregion

        #region Methods - Read
        /// <summary>
        /// Zero bytes are dropped, undoing the padding from WriteString(s, len), and so is the end
        /// of the data, which ReadChar gives as char.MaxValue.
        /// </summary>
        public string ReadString(int len)
        {
            string ret = string.Empty;
            char c;
            for (int i = 0; i < len; i++)
            {
                c = ReadChar();
                // A real 0xFF byte reads as char 255 and is kept; only the end-of-data value
                // 0xFFFF is dropped.
                if (c != (char)0 && c != char.MaxValue)
                    ret += c;
            }
            return ret;
        }

        public byte ReadByte()
        {
            // At the end of the data, -1 becomes 255, which cannot be told apart from a real 255
            // byte.
            return (byte)this.stream.ReadByte();
        }
        public char ReadChar()
        {
            return (char)this.stream.ReadByte();
        }

        public short ReadShort()
        {
            return BitConverter.ToInt16(ReadArray(2), 0);
        }
        public ushort ReadUShort()
        {
            return BitConverter.ToUInt16(ReadArray(2), 0);
        }
        public int ReadInt()
        {
            return BitConverter.ToInt32(ReadArray(4), 0);
        }
        public uint ReadUInt()
        {
            return BitConverter.ToUInt32(ReadArray(4), 0);
        }
        public long ReadLong()
        {
            return BitConverter.ToInt64(ReadArray(8), 0);
        }
        public ulong ReadULong()
        {
            return BitConverter.ToUInt64(ReadArray(8), 0);
        }
        public double ReadDouble()
        {
            return BitConverter.ToDouble(ReadArray(8), 0);
        }

        public byte[] ReadArray(int inx, int len)
        {
            // Reads at an absolute index and then restores the position, so ongoing reads and
            // writes are unaffected.
            int pos = GetPosition();
            SetPosition(inx);
            byte[] tmp = ReadArray(len);
            SetPosition(pos);
            return tmp;
        }
        public byte[] ReadArray(int len)
        {
            byte[] buff = new byte[len];
            // Near the end the read returns fewer bytes and the rest of the array stays zero, so a
            // ReadInt with two bytes left builds its value from those two bytes plus zeros.
            this.stream.Read(buff, 0, len);
            return buff;
        }
        #endregion

        public byte[] ToArray()
        {
            byte[] ret = new byte[this.Length];
            // The position is saved and restored so that building the array does not move the read
            // or write cursor.
            int pos = GetPosition();
            SetPosition(0);
            this.stream.Read(ret, 0, this.Length);
            SetPosition(pos);
            return ret;
        }

        public void SetPositionToEnd()
        {
            this.stream.Position = this.Length;
        }
        public void SetPosition(int inx)
        {
            this.stream.Position = inx;
        }
        public int GetPosition()
        {
            return (int)this.stream.Position;
        }

        public void Clear()
        {
            // Replaces the stream with an empty one at position 0, without closing the old one.
            this.stream = new MemoryStream();
        }
        public void Close()
        {
            // After this, reads and writes on the stream throw ObjectDisposedException.
            this.stream.Close();
        }

        public int Length
        {
            get { return (int)this.stream.Length; }
        }
    }
}
