using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

using Libs;
using MySql.Data.MySqlClient;
using ServerDLL;
using Stubs;
using Xunit;
using Zone;

namespace Tests
{
    /// <summary>
    /// Runs the zone against the world and client stand-ins, each test in a working folder of its
    /// own, reading what the zone and the world print.
    /// </summary>
    public class ZoneTests : IDisposable
    {
        private StringWriter output;
        private WorldServer world;

        public ZoneTests()
        {
            this.output = new StringWriter();
            // Process-wide, so the zone's and the world's prints both land in this writer.
            Console.SetOut(this.output);
            Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
            this.world = new WorldServer(ServerDLLTests.FreePort(), "secret");
            this.world.Listen();
        }

        public void Dispose()
        {
            this.world.Stop();
        }

        private string Output()
        {
            // Console.Out is the synchronized wrapper that SetOut puts around the StringWriter.
            // Locking it stops a write from landing while the text is read.
            lock (Console.Out)
                return this.output.ToString();
        }

        private void WaitFor(string text)
        {
            // Waits up to about 10 s and then asserts, so a timeout fails with the missing text
            // shown.
            ServerDLLTests.WaitUntil(() => this.Output().Contains(text));
            Assert.Contains(text, this.Output());
        }

        private ushort WriteZoneInfo(byte id, int capacity)
        {
            // WorldPort points at this test's world, and Token matches its "secret" so Auth
            // succeeds. The zone port is chosen free.
            var info = new Info { SqlUser = "zone", SqlPass = "zone", ZonePort = ServerDLLTests.FreePort(), ZoneClientCapacity = capacity, WorldPort = this.world.Port, ID = id, Token = "secret" };
            info.Save("ZoneInfo.txt");
            return info.ZonePort;
        }

        private ushort StartZone(byte id, int capacity)
        {
            var port = this.WriteZoneInfo(id, capacity);
            new ZoneServer().Start();
            // The zone is ready only once it prints the port just written.
            this.WaitFor("Listening for zone clients on " + port);
            return port;
        }

        /// <summary>
        /// Connects a client and waits for its handshake; seen gets what it is sent, and "dropped".
        /// </summary>
        private static GameClient Connect(ushort port, out ConcurrentQueue<string> seen)
        {
            var client = new GameClient();
            var packets = seen = new ConcurrentQueue<string>();
            client.PacketReceived += (cln, pkt) => packets.Enqueue(GameClient.Describe(pkt));
            client.Disconnected += cln => packets.Enqueue("dropped");
            Assert.True(client.Connect("127.0.0.1", port));
            client.BeginReceive();
            // Returns once the handshake has set Encryptor or the client was dropped. Callers then
            // check which one happened.
            ServerDLLTests.WaitUntil(() => client.Encryptor != null || packets.Contains("dropped"));
            return client;
        }

        private GameClient LogIn(byte id, uint accID, string name, out ConcurrentQueue<string> seen, bool equipped = false)
        {
            var db = LibsTests.Db();
            // Recreates slot 1 on Rou at 100,200, so each run starts from the same stored
            // character.
            db.DeleteCharacter(accID, 1);
            db.CreateCharacter(accID, new Character(name) { Slot = 1, Map = "Rou", MapX = 100, MapY = 200 });
            if (equipped)
                using (var conn = new MySqlConnection("Server=127.0.0.1;Database=Characters;Uid=zone;Pwd=zone"))
                {
                    conn.Open();
                    // Puts weapon 1201 and head item 1801 into the character's equipment row.
                    // Login_SendsTheStoredCharacter expects them in the CharacterInfo it receives.
                    var store = new MySqlCommand("INSERT INTO tEquipment (nCharID, nWeaponEquip, nHeadItem) SELECT nCharID, @weapon, @head FROM tCharacter WHERE nUserID = @accID AND nSlot = 1", conn);
                    store.Parameters.AddWithValue("@weapon", 1201);
                    store.Parameters.AddWithValue("@head", 1801);
                    store.Parameters.AddWithValue("@accID", accID);
                    store.ExecuteNonQuery();
                }
            var port = this.StartZone(id, 10);
            // Only an assigned zone that has reported is sent transfers, so this wait must come
            // before Transfer.
            this.WaitFor("Zone " + id + " is at");
            // The session ID is the account ID cast to ushort, so 7701 also serves as session
            // 7701.
            this.world.Transfer(accID, "user" + accID, name, (ushort)accID);
            // The zone keeps a transfer under its session ID. Verification is sent only after it
            // is there.
            Assert.True(ServerDLLTests.WaitUntil(() => TransferCharacters.In[(ushort)accID] != null));

            var client = Connect(port, out seen);
            client.SendVerification((ushort)accID, name);
            return client;
        }

        [Fact]
        public void Start_AuthenticatesWithTheWorld_ReportsItsAddress_AndListens()
        {
            var port = this.StartZone(5, 10);
            this.WaitFor("Zone 5 is at 127.0.0.1:" + port);
            Assert.Contains("A zone sent the token", this.Output());

            ConcurrentQueue<string> seen;
            Assert.NotNull(Connect(port, out seen).Encryptor);
        }

        [Fact]
        public void Commands_TypedAtTheConsole_AndCloseDropsTheClients()
        {
            var port = this.WriteZoneInfo(12, 10);
            var printed = new StringBuilder();
            var zone = new Process { StartInfo = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Zone.dll")) { RedirectStandardInput = true, RedirectStandardOutput = true } };
            zone.OutputDataReceived += (sender, e) => { lock (printed) printed.AppendLine(e.Data); };
            zone.Start();
            zone.BeginOutputReadLine();
            Func<string> text = () => { lock (printed) return printed.ToString(); };
            ServerDLLTests.WaitUntil(() => text().Contains("Listening for zone clients on " + port));

            ConcurrentQueue<string> seen;
            Connect(port, out seen);
            // An empty line, the unknown "foo", then "close". Closing stdin ends the input.
            zone.StandardInput.Write("\nfoo\nclose\n");
            zone.StandardInput.Close();

            Assert.True(zone.WaitForExit(10000));
            zone.WaitForExit(); // and for the last of what it printed
            Assert.True(ServerDLLTests.WaitUntil(() => seen.Contains("dropped")));
            // Split gives 2 parts, so "Unknown command" was printed exactly once and the empty
            // line gave none.
            Assert.Equal(2, text().Split("Unknown command").Length);
            Assert.Contains("Stopped listening for zone clients on " + port, text());
        }

        [Fact]
        public void Zone_WhoseIDIsTaken_DropsTheWorldConnection()
        {
            this.StartZone(9, 10);
            this.WaitFor("Zone 9 is at");
            // A second zone with the same ID 9 gets AssignFail from the world.
            this.StartZone(9, 10);
            this.WaitFor("Zone already assigned");
            this.WaitFor("Disconnected from the World Server");
        }

        [Fact]
        public void CharacterTransfer_IsKeptForItsSession()
        {
            this.StartZone(7, 10);
            this.WaitFor("Zone 7 is at");
            this.world.Transfer(42, "user42", "Bob", 777);

            Assert.True(ServerDLLTests.WaitUntil(() => TransferCharacters.In[777] != null));
            var kept = TransferCharacters.In[777];
            // The zone keeps account ID, username and name exactly as the world sent them.
            Assert.Equal(new object[] { 42u, "user42", "Bob" }, new object[] { kept.AccountID, kept.Username, kept.Name });
        }

        [Fact]
        public void Login_SendsTheStoredCharacter_AndTellsTheWorld()
        {
            ConcurrentQueue<string> seen;
            this.LogIn(6, 7701, "Alice", out seen, true);

            this.WaitFor("Account 7701 came into zone 6 with slot 1");
            Assert.True(ServerDLLTests.WaitUntil(() => seen.Contains("0x1039")));
            // Equipment is 20 slots: 255, 255, weapon 1201 at slot 2, 15 × 255, head 1801 at slot
            // 18, then 255.
            Assert.Contains(seen, line => line.EndsWith(", Alice, level 1, equipment 255 255 1201" + string.Concat(Enumerable.Repeat(" 255", 15)) + " 1801 255, Rou at 100,200"));
        }

        [Fact]
        public void Login_WithAnUnknownSessionOrAnotherName_OrNoStoredCharacter_DropsTheClient()
        {
            var port = this.StartZone(8, 10);
            // Account 43 keeps no stored character, which is the third failing case below.
            LibsTests.Db().DeleteCharacter(43, 1);
            this.world.Transfer(43, "user43", "Bob", 778);
            Assert.True(ServerDLLTests.WaitUntil(() => TransferCharacters.In[778] != null));

            ConcurrentQueue<string> unknown, other, unstored;
            // Session 779 was never transferred. Session 778 is sent with the wrong name Eve, and
            // then with the right name but nothing stored.
            Connect(port, out unknown).SendVerification(779, "Bob");
            Connect(port, out other).SendVerification(778, "Eve");
            Connect(port, out unstored).SendVerification(778, "Bob");

            Assert.True(ServerDLLTests.WaitUntil(() => unknown.Contains("dropped") && other.Contains("dropped") && unstored.Contains("dropped")));
            // Three parts means the message appears exactly twice across the three drops.
            Assert.Equal(3, this.Output().Split("Invalid world session ID").Length);
        }

        [Fact]
        public void ExitZone_DropsTheClient()
        {
            ConcurrentQueue<string> seen;
            var client = this.LogIn(10, 7702, "Carol", out seen);
            this.WaitFor("Account 7702 came into zone 10");
            // With no equipment row, all 20 slots read 255.
            Assert.True(ServerDLLTests.WaitUntil(() => seen.Any(line => line.Contains("equipment " + string.Join(" ", Enumerable.Repeat(255, 20)) + ","))));

            // An empty ExitZone body. Send still adds the opcode and encrypts with the handshake
            // key.
            client.Send(COPCode.ExitZone, new Packet());
            // The zone names the disconnected client by its username, user7702.
            this.WaitFor("user7702 has disconnected");
            Assert.True(ServerDLLTests.WaitUntil(() => seen.Contains("dropped")));
        }

        [Fact]
        public void UnhandledPacket_IsLoggedAsInvalid()
        {
            var port = this.StartZone(11, 10);
            ConcurrentQueue<string> seen;
            var client = Connect(port, out seen);
            // Twenty opcodes, 0x2020 to 0x2033, that the zone's handler does not know.
            for (int i = 0; i < 20; i++)
                client.Send((COPCode)(0x2020 + i), new Packet());

            // Packets sent in quick succession, often in one read, are each decrypted in turn.
            this.WaitFor("Invalid packet 0x2033 received from 127.0.0.1:");
            // Each "Invalid packet" line starts with a 6-character hex opcode. All twenty must
            // appear, in the order sent.
            Assert.Equal(Enumerable.Range(0x2020, 20).Select(Tool.ToHexString), this.Output().Split("Invalid packet ").Skip(1).Select(line => line.Substring(0, 6)));
        }

        [Fact]
        public void ClientsPastCapacity_AreRefused_UntilOneLeaves()
        {
            var port = this.StartZone(13, 1);
            var quick = new GameClient();
            Assert.True(quick.Connect("127.0.0.1", port));
            quick.Disconnect();
            // Capacity is 1. A client that connects and leaves must free its place before the next
            // ones arrive.
            this.WaitFor("has disconnected");

            ConcurrentQueue<string> first, second, third;
            var client = Connect(port, out first);
            Connect(port, out second);
            // The client admitted gets only the 0x0807 frame. The second is refused, and its queue
            // holds only "dropped".
            Assert.Equal(new[] { "0x0807" }, first);
            Assert.Equal(new[] { "dropped" }, second);

            // Counts the disconnect messages so far, so the wait below sees a new one.
            var left = this.Output().Split("has disconnected").Length;
            client.Disconnect();
            Assert.True(ServerDLLTests.WaitUntil(() => this.Output().Split("has disconnected").Length > left));
            // After the first client leaves, a new client gets the handshake again.
            Assert.NotNull(Connect(port, out third).Encryptor);
        }
    }
}
