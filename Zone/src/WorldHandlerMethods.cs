/*
 * Handles world-server messages for zone registration and character transfer. After authentication
 * succeeds, the connection is marked authenticated and the zone sends its ID to be assigned. After
 * assignment it sends its public address. Later transfer notices are stored in TransferCharacters.
 */
#region Using Directives

using Libs;
using ServerDLL;

#endregion

namespace Zone
{
    internal class WorldHandlerMethods
    {
        #region Static

        #region Methods

        public static void RequestZoneAssign(InterClient conn, InterPacket pkt)
        {
            conn.IsAuthenticated = true;

            var response = new InterPacket(InterHeader.Assign);
            response.WriteByte(Info.In.ID);

            conn.Send(response);
        }

        public static void SendZoneInfo(InterClient conn, InterPacket pkt)
        {
            // If RequestZoneAssign has not marked the connection authenticated, the message is
            // refused and the link is dropped.
            if (!conn.IsAuthenticated)
            {
                conn.Disconnect();
                return;
            }

            var response = new InterPacket(InterHeader.ServerInfo);
            // The IP is padded to 16 bytes and followed by the port.
            response.WriteString(Info.In.ZoneIP, 16);
            response.Write(Info.In.ZonePort);
            conn.Send(response);

            CIO.SetTitle("Zone [{0}]", Info.In.ID);
        }

        public static void StoreCharacterTransfer(InterClient conn, InterPacket pkt)
        {
            if (!conn.IsAuthenticated)
            {
                conn.Disconnect();
                return;
            }

            // The field order and widths must match the world server's packet: uint account,
            // 18-byte username, 16-byte name, ushort session; the 16-byte name width matches the
            // read in ConfirmVerificationInfo.
            var accID = pkt.ReadUInt();
            var username = pkt.ReadString(18);
            var name = pkt.ReadString(16);
            var sessID = pkt.ReadUShort();

            TransferCharacters.In.Add(accID, username, name, sessID);
        }

        /// <summary>
        /// Runs when assignment fails: logs the reason and closes the world link.
        /// </summary>
        public static void Disconnect(InterClient conn, InterPacket pkt)
        {
            CIO.Write(CType.Error, "Zone already assigned");
            conn.Disconnect();
        }
        #endregion

        #endregion
    }
}
