using System.Linq;

namespace Libs
{
    /// <summary>
    /// Client packet cipher: XORs each byte against a table, from the handshake key's position on.
    /// The table here is a placeholder, each entry the low byte of its index, one for every key
    /// that FiestaClient.SendHandshake draws; it is not the game client's own table. XOR is its
    /// own inverse, so the same call encrypts.
    /// </summary>
    public class XOR
    {
        private static readonly byte[] table = Enumerable.Range(0, 498).Select(i => (byte)i).ToArray();
        private int position;

        public XOR(ushort key)
        {
            this.position = key;
        }

        /// <summary>
        /// Works in place, and the position carries on to the next packet of the connection.
        /// </summary>
        public void Decrypt(byte[] buf)
        {
            for (int i = 0; i < buf.Length; i++)
            {
                buf[i] ^= table[this.position];
                this.position = (this.position + 1) % table.Length;
            }
        }
    }
}
