/*
 * Tests for ServerDLL over loopback TCP. They cover accepting, echoing, losing and refusing
 * clients, stopping and restarting, concurrent use of Clients, and where Log writes. FreePort and
 * WaitUntil are shared with ZoneTests.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

using ServerDLL;
using ServerDLL.Utilities;
using Xunit;

namespace Tests
{
    public class ServerDLLTests
    {
        /// <summary>
        /// Binding port 0 lets the system pick a free port. It is read and released for the test to
        /// bind again.
        /// </summary>
        internal static ushort FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return (ushort)port;
        }

        /// <summary>
        /// Polls every 100 ms, at most 100 times (about 10 s). It returns the final check so the
        /// caller can assert on it.
        /// </summary>
        internal static bool WaitUntil(Func<bool> done)
        {
            for (int i = 0; i < 100 && !done(); i++)
                Thread.Sleep(100);
            return done();
        }

        /// <summary>
        /// The handler is attached before BeginReceive so no early packet is missed.
        /// </summary>
        private static Client Connect(Listener listener, Action<Packet> received)
        {
            var cln = new Client(1024);
            cln.PacketReceived += (c, pkt) => received(pkt);
            Assert.True(cln.Connect("127.0.0.1", listener.Port));
            cln.BeginReceive();
            return cln;
        }

        [Fact]
        public void Listener_AcceptsReceivesSendsAndLosesClients()
        {
            var listener = new Listener("127.0.0.1", FreePort(), 1024, 10, 5);
            string atServer = null, atClient = null;
            Client accepted = null;
            // The accept handler starts receiving on the server-side client, as ZoneListener does
            // for its ZoneClient.
            listener.ClientAccepted += cln => { accepted = cln; cln.BeginReceive(); };
            // The reply is sent from inside the receive handler. The client's "pong" proves the
            // full round trip.
            listener.ClientPacketReceived += (cln, pkt) => { atServer = Converter.GetString(pkt.ToArray(), pkt.Length); cln.Send("pong"); };
            var disconnected = 0;
            listener.ClientDisconnected += cln => disconnected++;
            listener.Listen();

            var client = Connect(listener, pkt => atClient = Converter.GetString(pkt.ToArray(), pkt.Length));
            // Waits until the server has the client in ClientList before sending.
            Assert.True(WaitUntil(() => listener.ClientList.Count == 1));
            client.Send("ping");
            Assert.True(WaitUntil(() => atClient == "pong"));
            Assert.Equal("ping", atServer);

            client.Disconnect();
            // Both the event and the removal from ClientList must be seen.
            Assert.True(WaitUntil(() => disconnected == 1 && listener.ClientList.Count == 0));

            // A peer that resets the connection still has its socket closed at the listener.
            var reset = Connect(listener, pkt => { });
            Assert.True(WaitUntil(() => listener.ClientList.Count == 1));
            // With a zero linger timeout, Close resets the connection instead of shutting it down
            // normally.
            reset.SocketC.LingerState = new LingerOption(true, 0);
            reset.SocketC.Close();
            Assert.True(WaitUntil(() => disconnected == 2));
            // accepted now holds the server side of the reset client, because every accept
            // overwrites it.
            Assert.True(accepted.SocketC.SafeHandle.IsClosed);
            listener.Stop();
        }

        [Fact]
        public void Listener_RefusesClientsPastCapacity_DropsThemOnStop_AndRestarts()
        {
            // The last argument allows a single client. SetBufferSize before Listen gives accepted
            // clients 2048 bytes instead of 1024.
            var listener = new Listener("127.0.0.1", FreePort(), 1024, 10, 1);
            listener.SetBufferSize(2048);
            listener.Listen();
            var first = Connect(listener, pkt => { });
            var second = Connect(listener, pkt => { });

            // A dropped client closes its socket, even when it is dropped before anything listens.
            Assert.True(WaitUntil(() => second.SocketC.SafeHandle.IsClosed));
            Assert.False(first.SocketC.SafeHandle.IsClosed);
            Assert.Equal(1, listener.ClientList.Count);
            Assert.Equal(2048, listener.ClientList.ToList()[0].BufferSize);

            listener.Stop();
            Assert.True(WaitUntil(() => first.SocketC.SafeHandle.IsClosed));
            // After Stop the port refuses connections.
            Assert.False(new Client(1024).Connect("127.0.0.1", listener.Port));

            listener.Listen();
            // Restart on a running listener leaves it accepting again.
            listener.Restart();
            Assert.True(new Client(1024).Connect("127.0.0.1", listener.Port));
            listener.Stop();
        }

        [Fact]
        public void Clients_StayWhole_WhenClientsComeAndGoOnSeveralThreads()
        {
            var list = new Clients();
            System.Threading.Tasks.Parallel.For(0, 8, t =>
            {
                var cln = new Client(1024);
                for (int i = 0; i < 20000; i++)
                {
                    // Eight threads each add and remove their own client 20000 times. A final
                    // count of 0 shows no add or remove was lost between threads.
                    list.Add(cln);
                    list.Remove(cln);
                }
            });
            Assert.Equal(0, list.Count);
        }

        [Fact]
        public void Log_AppendsToTheDailyFileInTheLogFolder_AndPathsGivesTheAssemblyFolder()
        {
            // The log folder is found from the current directory, so the test moves into an empty
            // temporary one.
            var dir = Directory.CreateTempSubdirectory().FullName;
            Directory.SetCurrentDirectory(dir);
            new Listener("127.0.0.1", FreePort(), 1024, 10, 1);

            Log.WriteLine("first");
            Log.WriteLine("second");

            // The daily file is Log_ plus the short date with slashes made underscores, plus .txt,
            // inside Log.
            var file = Path.Combine(dir, "Log", "Log_" + DateTime.Now.ToShortDateString().Replace("/", "_") + ".txt");
            var lines = File.ReadAllLines(file);
            // Each line has a bracketed prefix and then the message, appended in call order.
            Assert.EndsWith("] first", lines[0]);
            Assert.EndsWith("] second", lines[1]);
            Assert.Equal(AppContext.BaseDirectory, Paths.GetCurrent());
        }
    }
}
