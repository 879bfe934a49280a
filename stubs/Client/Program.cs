// Stand-in for the game client: `Client <zone address> <zone port> <session ID> <character name>`
// logs into the zone, prints what the zone sends back, then leaves the zone.

using System;
using System.Threading;

using Libs;
using ServerDLL;

namespace Stubs
{
    internal class Program
    {
        private static void Main(string[] args)
        {
            var client = new GameClient();
            var dropped = false;
            var lastPacket = DateTime.Now;
            client.Disconnected += cln => dropped = true;
            client.PacketReceived += (cln, pkt) =>
            {
                lastPacket = DateTime.Now;
                Console.WriteLine(GameClient.Describe(pkt));
                if (pkt.OpCode == (ushort)SOPCode.XorPosition)
                    client.SendVerification(ushort.Parse(args[2]), args[3]);
            };

            if (!client.Connect(args[0], ushort.Parse(args[1])))
            {
                Console.WriteLine("Failed to connect to the zone");
                return;
            }
            client.BeginReceive();
            while (!dropped && DateTime.Now - lastPacket < TimeSpan.FromSeconds(2))
                Thread.Sleep(100);

            if (dropped)
            {
                Console.WriteLine("Dropped by the zone");
                return;
            }
            client.Send(COPCode.ExitZone, new Packet());
            Console.WriteLine("Left the zone");
        }
    }
}
