/*
 * Handles packets from game clients entering this zone. ConfirmVerificationInfo matches the
 * client's session ID and name against a transfer entry that the world connection stored earlier.
 * It then loads the character and its equipment from CharacterDB and reports the transfer to the
 * world server. Last, it sends the client its character info, its shape and a fixed series of
 * pre-built packets, in that order. Any failed check ends with the client disconnected. The other
 * methods build packets or handle exit, and they are reached through ClientPacketHandler.
 */
#region Using Directives

using System.Runtime.CompilerServices;
using Libs;
using ServerDLL;

#endregion

namespace Zone
{
    internal class ClientHandlerMethods
    {
        #region Static

        #region Methods

        /// <summary>
        /// Each read moves the packet forward, so the order must match the client's layout: session
        /// ID, a 16-byte name, then a 0x600-byte block.
        /// </summary>
        public static void ConfirmVerificationInfo(FiestaClient cln, FiestaPacket pkt)
        {
            var sessID = pkt.ReadUShort();
            Character character = default(Character);

            var name = pkt.ReadString(16);
            var genuineVerification = pkt.ReadArray(0x600);
            // The lookup is a linear search of the shared list and returns null when the world
            // server never sent a transfer for this session ID; entries are never removed here, so
            // a second login with the same ID finds the same entry.
            var charInfo = TransferCharacters.In[sessID];

            // Both the session ID and the name must match, so an ID paired with a different name
            // is rejected before any database access.
            if (charInfo == null || charInfo.Name != name)
            {
                CIO.Write(CType.Error, "Invalid world session ID");
                cln.Disconnect();
                
                return;
            }


            // The lookup uses the account ID and name from the stored entry, not from the client
            // packet; equipment is loaded only when the character was found, so success is false
            // if either step fails.
            var success = CharacterDB.In.TryGetCharacter(out character, charInfo.AccountID, charInfo.Name) && character != null;
            if (success)
                success = CharacterDB.In.TryGetEquipment(character);


            if (charInfo == null)
            {
                cln.Disconnect();
                return;
            }
            else if (genuineVerification != genuineVerification)
            {
                SendZoneError(cln, ZoneError.Manipulated);
                return;
            }


            // When the character or its equipment could not be loaded, the client is dropped
            // without a zone error.
            if (!success)
            {
                cln.Disconnect();
                return;
            }
            // These values are copied to the client only after every check has passed; Disconnect
            // later logs Username.
            cln.Username = charInfo.Username;
            cln.AccountID = charInfo.AccountID;

            // The world server learns which account and slot finished transferring before the
            // client receives any character data.
            var wPkt = new InterPacket(InterHeader.CharTransferSuccess);
            wPkt.Write(cln.AccountID);
            wPkt.WriteByte(character.Slot);
            WorldConnection.In.Send(wPkt);

            // Field widths are fixed: the name is padded to 21 bytes, the map name to 12, and 18
            // filler bytes close the packet; changing any width shifts everything the client reads
            // after it.
            var zpkt = new FiestaPacket(SOPCode.CharacterInfo);
            zpkt.Write(character.ID);
            zpkt.WriteString(character.Name, 21);
            zpkt.WriteByte(character.Level);
            // The whole equipment collection is written as one array, so the packet length depends
            // on how many items were loaded.
            zpkt.Write(character.Equipments.ToArray());
            zpkt.WriteString(character.Map, 12);
            zpkt.Write(character.MapX);
            zpkt.Write(character.MapY);
            zpkt.WriteByte(character.MapD);
            zpkt.Fill(18);
            cln.Send(zpkt);

            zpkt = new FiestaPacket(SOPCode.CharacterShape);
            zpkt.WriteByte(character.ClassGender);
            zpkt.WriteByte(character.Hair);
            zpkt.WriteByte(character.HairColor);
            zpkt.WriteByte(character.Face);
            cln.Send(zpkt);

            // These follow-up packets always go out in this fixed order after the two built
            // packets; pkt is passed along, but none of these builders read it.
            SendUnkPacket01_02_03_04(cln, pkt);
            SendUnkPacket05_06_07(cln, pkt);
            SendUnkPacket08_09_10_11(cln, pkt);
            SendUnkPacket12_13_14(cln, pkt);
            SendUnkPacket15(cln, pkt);
            SendUnkPacket16(cln, pkt);
            SendUnkPacket17(cln, pkt);
        }

        /// <summary>
        /// Sends four packets: the first uses FiestaPacket with the QuestList opcode, and the other
        /// three are Packet objects built only from hex strings.
        /// </summary>
        public static void SendUnkPacket01_02_03_04(FiestaClient cln, FiestaPacket pkt)
        {
            var p = new FiestaPacket(SOPCode.QuestList);
            p.WriteHex("02 18 0B 00 01 02");
            p.WriteHex("03 00 06 DA 3A CF 55 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00");
            p.WriteHex("08 00 06 AE 3E CF 55 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00");
            cln.Send(p);




            // Packet is constructed with no opcode argument, so every byte sent comes from the hex
            // strings below.
            var rawPkt = new Packet();
            rawPkt.WriteHex("22 3B 10");
            rawPkt.WriteHex("02 18 0B 00 02 00");
            rawPkt.WriteHex("20 00 02 00 00 00 01 00 " +
                            "BE 3A CF 55 00 00 00 00 02 00 " +
                            "D3 3A CF 55 00 00 00 00");
            cln.Send(rawPkt);

            rawPkt = new Packet();
            rawPkt.WriteHex("0A CE 10");
            rawPkt.WriteHex("02 18 0B 00 01 00");
            rawPkt.WriteHex("57 4E");
            cln.Send(rawPkt);


            rawPkt = new Packet();
            rawPkt.WriteHex("08 D7 10 02 18 0B 00 00 00");
            cln.Send(rawPkt);
        }

        /// <summary>
        /// Sends one Packet built from a fixed hex string; its content is the same for every
        /// character.
        /// </summary>
        public static void SendUnkPacket05_06_07(FiestaClient cln, FiestaPacket pkt)
        {
            var p = new Packet();
            p.WriteHex("08 D7 10 03 18 0B 00 00 00 C0 3D 10 00 03 0F 00 03 18 0B 00 0F 00 49 71 00 00 00 00 00 00 00 00 00 00 16 72 00 00 00 00 00 00 00 00 00 00 F6 72 00 00 00 00 00 00 00 00 00 00 1C 73 00 00 00 00 00 00 00 00 00 00 1D 73 00 00 00 00 00 00 00 00 00 00 1E 73 00 00 00 00 00 00 00 00 00 00 20 73 00 00 00 00 00 00 00 00 00 00 45 73 00 00 00 00 00 00 00 00 00 00 4A 73 00 00 00 00 00 00 00 00 00 00 4B 73 00 00 00 00 00 00 00 00 00 00 4C 73 00 00 00 00 00 00 00 00 00 00 AD 73 00 00 00 00 00 00 00 00 00 00 AE 73 00 00 00 00 00 00 00 00 00 00 CC 73 00 00 00 00 00 00 00 00 00 00 CD 73 00 00 00 00 00 00 00 00 00 00 04 3E 10 00 00");
            cln.Send(p);
        }

        public static void SendUnkPacket08_09_10_11(FiestaClient cln, FiestaPacket pkt)
        {
            var p = new Packet();
            p.WriteHex("12 47 10 01 09 55 0C 00 24 B3 B3 00 00 00 00 00 00 00 00 47 47 10 01 08 15 41 0C 20 FA 00 00 00 00 00 00 00 00 FF FF 00 00 00 00 FF FF 00 00 00 00 FF FF 00 00 00 00 FF FF 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 FF FF FF FF FF FF FF FF FF 00 00 00 00 00 00 00 00 0E 47 10 01 0C 81 08 00 30 18 79 FF EC BB 76 05 47 10 00 0F DB");
            cln.Send(p);
        }

        public static void SendUnkPacket12_13_14(FiestaClient cln, FiestaPacket pkt)
        {
            var p = new Packet();
            p.WriteHex("08 49 10 00 00 00 00 00 00 04 4A " +
                       "10 00 00 06 48 10 FF FF FF FF");
            cln.Send(p);
        }

        public static void SendUnkPacket15(FiestaClient cln, FiestaPacket pkt)
        {
            var p = new Packet();
            p.WriteHex("12 DE 10 00 00 00 00 00 00 00 00 10 27 00 00 " +
                       "00 00 00 00");
            cln.Send(p);
        }

        public static void SendUnkPacket16(FiestaClient cln, FiestaPacket pkt)
        {
            var p = new Packet();
            p.WriteHex("12 1E 44 F0 7F A4 54 F0 99 F3 54 70 48 F2 54 70 " +
                       "31 FA 54");
            cln.Send(p);
        }

        /// <summary>
        /// Like the other numbered builders, this sends a fixed byte sequence that never depends on
        /// the character or on pkt.
        /// </summary>
        public static void SendUnkPacket17(FiestaClient cln, FiestaPacket pkt)
        {
            var p = new Packet();
            p.WriteHex("F4 02 18 FD 20 00 00 00 00 00 00 00 00 0A 00 00 00 00 00 00 00 06 00 00 00 06 00 00 00 05 00 00 00 05 00 00 00 03 00 00 00 03 00 00 00 01 00 00 00 01 00 00 00 00 00 FF FF FF FF FF FF 01 00 00 00 01 00 00 00 00 00 00 00 0A 00 00 00 00 00 00 00 0D 00 00 00 00 00 00 00 05 00 00 00 00 00 00 00 08 00 00 00 00 00 00 00 03 00 00 00 00 00 00 00 01 00 00 00 00 00 00 00 01 00 00 00 00 00 00 00 01 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 34 00 00 00 0A 00 00 00 00 00 00 00 00 00 00 00 0F 00 00 00 07 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 00 11 01 00 00 D4 00 00 00");

            cln.Send(p);
        }

        /// <summary>
        /// Disconnects first and then logs Username, which verification never set if the client
        /// failed it.
        /// </summary>
        public static void Disconnect(FiestaClient cln, FiestaPacket pkt)
        {
            cln.Disconnect();
            CIO.Write(CType.Debug, "{0} has disconnected", cln.Username);
        }

        /// <summary>
        /// The error packet body is the error code as a ushort followed by one zero byte.
        /// </summary>
        public static void SendZoneError(FiestaClient cln, ZoneError err)
        {
            var p = new FiestaPacket(SOPCode.ZoneError);
            p.Write((ushort)err);
            p.WriteByte(0);
            cln.Send(p);
        }
        #endregion

        #endregion
    }
}
