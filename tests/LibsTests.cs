using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Libs;
using MySql.Data.MySqlClient;
using ServerDLL;
using Xunit;

namespace Tests
{
    public class LibsTests
    {
        /// <summary>
        /// Shared with ZoneTests, so both use the same database account.
        /// </summary>
        public static CharacterDB Db()
        {
            return new CharacterDB("127.0.0.1", 3306, "Characters", "zone", "zone");
        }

        [Fact]
        public void CharacterDB_CreatesReadsListsAndDeletesCharacters()
        {
            var db = Db();
            // Clears slot 2 of account 900001 so a row left by an earlier run cannot clash with
            // the one created next.
            db.DeleteCharacter(900001, 2);
            Assert.True(db.CreateCharacter(900001, new Character("Tess") { Slot = 2, Map = "Eld", MapX = 10, MapY = 20, Class = 3, Gender = 1, Hair = 4, HairColor = 5, Face = 6 }));

            Character byName, bySlot;
            Assert.True(db.TryGetCharacter(out byName, 900001, "Tess"));
            Assert.True(db.TryGetCharacter(out bySlot, 900001, (byte)2));
            // Class 3 and Gender 1 read back as ClassGender 141. Level reads back as 1 and
            // IsDeleted as false, though neither was set.
            Assert.Equal(new object[] { "Tess", (byte)2, "Eld", 10u, 20u, (byte)141, (byte)4, (byte)5, (byte)6, (byte)1, false },
                new object[] { byName.Name, byName.Slot, byName.Map, byName.MapX, byName.MapY, byName.ClassGender, byName.Hair, byName.HairColor, byName.Face, byName.Level, byName.IsDeleted });
            // A lookup by name and a lookup by slot must find the same row.
            Assert.Equal(byName.ID, bySlot.ID);

            string name;
            Character[] all;
            Assert.True(db.TryGetCharacterName(out name, 900001, 2));
            Assert.True(db.TryGetCharacters(out all, 900001));
            Assert.Equal("Tess", name);
            // The account holds only the one character, so the list has exactly its ID.
            Assert.Equal(new[] { byName.ID }, all.Select(c => c.ID));

            Assert.True(db.DeleteCharacter(900001, 2));
            Assert.True(db.TryGetCharacter(out bySlot, 900001, (byte)2));
            // After deletion the lookup still returns true, because the query ran. The out value
            // is null, which is how "no such character" differs from a failed call.
            Assert.Null(bySlot);
        }

        [Fact]
        public void SQLReader_ReturnsAFunctionsValue_AndFalseWhenRefused()
        {
            using (var conn = new MySqlConnection("Server=127.0.0.1;Database=Characters;Uid=zone;Pwd=zone"))
            {
                conn.Open();
                // Creates fEcho, which appends '!' to its argument. CREATE OR REPLACE keeps reruns
                // from failing on an existing function.
                new MySqlCommand("CREATE OR REPLACE FUNCTION fEcho(v VARCHAR(16)) RETURNS VARCHAR(16) DETERMINISTIC RETURN CONCAT(v, '!')", conn).ExecuteNonQuery();
            }
            // A call that the database refuses returns false and leaves the connection free.
            var db = Db();
            object result;
            Dictionary<string, string> row;
            Dictionary<string, string>[] rows;
            Assert.False(db.TryGetRow(out row, "pGetChar", "userID", 1));
            Assert.False(db.TryGetRows(out rows, "pGetChars"));
            Assert.False(db.TryExecuteProcedure("pDeleteChar"));
            Assert.False(db.TryExecuteFunction(out result, SQLType.String, "fEcho"));
            // Parameters go as name and value pairs. With v = "hi", fEcho returns "hi!".
            Assert.True(db.TryExecuteFunction(out result, SQLType.String, "fEcho", "v", "hi"));
            Assert.Equal("hi!", result);

            Character character;
            // Same server with a wrong password: connecting fails, TryGetCharacter returns false
            // and the out value is null.
            var refused = new CharacterDB("127.0.0.1", 3306, "Characters", "zone", "wrong");
            Assert.False(refused.TryGetCharacter(out character, 900001, "Tess"));
            Assert.Null(character);
        }

        [Fact]
        public void Settings_WritesDefaultsWhereMissing_AndReadsTheFileBack()
        {
            var path = Path.GetTempFileName();
            // Only a free name is wanted. Deleting the file makes Load start with nothing, so it
            // writes every default.
            File.Delete(path);
            new Zone.Info().Load(path);
            Assert.Contains("ZonePort=9210", File.ReadAllLines(path));
            // No key named In is written among the defaults.
            Assert.DoesNotContain(File.ReadAllLines(path), line => line.StartsWith("In="));

            // Changes two defaults in place, ZonePort 9210 to 9300 and ID 0 to 7, to show a second
            // Load reads the file.
            File.WriteAllText(path, File.ReadAllText(path).Replace("ZonePort=9210", "ZonePort=9300").Replace("ID=0", "ID=7"));
            var info = new Zone.Info();
            info.Load(path);
            // WorldIP keeps its written default, 127.0.0.1.
            Assert.Equal(new object[] { (ushort)9300, (byte)7, "127.0.0.1" }, new object[] { info.ZonePort, info.ID, info.WorldIP });
        }

        [Fact]
        public void FiestaPacket_FramesShortAndLongBodies_AndRefusesALengthPastTheEnd()
        {
            var shortPkt = new FiestaPacket((SOPCode)0x0C05);
            shortPkt.WriteByte(9);
            // Short form: one length byte counts the two opcode bytes (0x0C05 little-endian as 05
            // 0C) plus one body byte, which makes 3.
            Assert.Equal(new byte[] { 3, 0x05, 0x0C, 9 }, shortPkt.ToArray());
            // Header 3 and Type 5 fit 0x0C05 split into its top 6 bits (3) and low 10 bits (5).
            Assert.Equal(new object[] { (byte)3, (byte)5 }, new object[] { shortPkt.Header, shortPkt.Type });

            var longPkt = new FiestaPacket(SOPCode.CharacterInfo);
            // 298 body bytes plus the 2-byte opcode make 300, which does not fit one byte. The
            // frame starts with 0 and then 300 as a little-endian ushort (44, 1), followed by the
            // opcode bytes 0x38 0x10.
            longPkt.Fill(7, 298);
            var wire = longPkt.ToArray();
            Assert.Equal(new byte[] { 0, 44, 1, 0x38, 0x10 }, wire.Take(5));
            var parsed = new FiestaPacket(new Packet(wire));
            Assert.True(parsed.IsValid);
            Assert.Equal((ushort)SOPCode.CharacterInfo, parsed.OpCode);
            Assert.Equal(7, parsed.ReadArray(298).Last());

            // The length byte claims 5 bytes but only 2 follow, so the frame is invalid.
            Assert.False(new FiestaPacket(new Packet(new byte[] { 5, 0x05, 0x0C })).IsValid);
            // A long frame needs 3 + 300 = 303 bytes. Cut to 299 it is invalid.
            Assert.False(new FiestaPacket(new Packet(wire.Take(299).ToArray())).IsValid);
        }

        [Fact]
        public void InterPacket_PutsTheHeaderByteFirst_AndNeedsOne()
        {
            var pkt = new InterPacket(InterHeader.Assign);
            pkt.WriteByte(4);
            var parsed = new InterPacket(pkt.ToArray());
            // Assign is the single byte 0x03, followed directly by the body.
            Assert.Equal(new byte[] { 0x03, 4 }, pkt.ToArray());
            Assert.Equal(InterHeader.Assign, parsed.Header);
            Assert.Equal(4, parsed.ReadByte());

            Assert.False(new InterPacket(new byte[0]).IsValid);
            // With no bytes there is no header. Parsing gives an invalid packet, and serializing a
            // headerless packet throws.
            Assert.Throws<Exception>(() => new InterPacket().ToArray());
        }

        [Fact]
        public void Character_ToArray_LaysOutTheListRecordWithItsEquipment()
        {
            var character = new Character("Tess") { ID = 5, Level = 9, Slot = 1, Class = 3, Gender = 1 };
            character.Equipments.HeadItem = 0x1234;
            var record = character.ToArray();

            // The record is a fixed 130 bytes, whatever the name length.
            Assert.Equal(130, record.Length);
            Assert.Equal(5u, BitConverter.ToUInt32(record, 0));
            // Bytes 24–27 are 9, 0, 1 and 'R'. Byte 44 holds the same 141 that Class 3 and Gender
            // 1 gave in the database test.
            Assert.Equal(new byte[] { 9, 0, 1, (byte)'R' }, record.Skip(24).Take(4));
            Assert.Equal(141, record[44]);
            // Twenty ushort equipment slots start at offset 48. An empty slot is 0x00FF, so the
            // first two read FF 00 FF 00.
            Assert.Equal(new byte[] { 0xFF, 0, 0xFF, 0 }, record.Skip(48).Take(4));
            // HeadItem is slot 18, at offset 48 + 36. ZoneTests finds head item 1801 in the same
            // position.
            Assert.Equal(0x1234, BitConverter.ToUInt16(record, 48 + 18 * 2));
        }

        [Fact]
        public void XOR_CarriesItsPositionToTheNextPacket_WrapsAtTheTableEnd_AndUndoesItself()
        {
            byte[] first = { 1, 2 }, second = { 3, 4 }, whole = { 1, 2, 3, 4 };
            var split = new XOR(496);
            split.Decrypt(first);
            split.Decrypt(second);
            new XOR(496).Decrypt(whole);
            // One XOR that decrypts 2 bytes and then 2 more gives the same result as a fresh XOR
            // over all 4. The stream position carries from packet to packet.
            Assert.Equal(whole, first.Concat(second));

            new XOR(496).Decrypt(whole);
            // Applying a fresh XOR from the same start again restores the plain bytes.
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, whole);
        }

        [Fact]
        public void Handlers_DispatchKnownOpcodes_AndRefuseUnknownOnes()
        {
            var handled = 0;
            var client = new PacketHandler();
            client.AddMethod(COPCode.ExitZone, (cln, pkt) => handled++);
            var inter = new InterPacketHandler();
            inter.AddMethod(InterHeader.Auth, (conn, pkt) => handled++);

            // The client opcode is cast to SOPCode only to build a packet carrying that value. The
            // null connection is handed to the lambda, which ignores it.
            Assert.True(client.Handle(null, new FiestaPacket((SOPCode)COPCode.ExitZone)));
            Assert.False(client.Handle(null, new FiestaPacket(SOPCode.Ping)));
            Assert.True(inter.Handle(null, new InterPacket(InterHeader.Auth)));
            Assert.False(inter.Handle(null, new InterPacket(InterHeader.Assign)));
            // The unknown opcodes returned false without running anything, so only the two
            // registered calls counted.
            Assert.Equal(2, handled);
        }
    }
}
