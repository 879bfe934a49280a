// Stand-in for the world server: `World <port> <token>`, then type
// `transfer <account ID> <user name> <character name> <session ID>` to hand a character over.

using System;

namespace Stubs
{
    internal class Program
    {
        private static void Main(string[] args)
        {
            var world = new WorldServer(ushort.Parse(args[0]), args[1]);
            world.Listen();
            Console.WriteLine("World listening on {0}", world.Port);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                var words = line.Split(' ');
                if (words[0] == "transfer" && words.Length == 5)
                    world.Transfer(uint.Parse(words[1]), words[2], words[3], ushort.Parse(words[4]));
                else if (words[0] != "")
                    Console.WriteLine("Usage: transfer <account ID> <user name> <character name> <session ID>");
            }
        }
    }
}
