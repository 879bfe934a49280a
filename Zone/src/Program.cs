/*
 * Console entry point: creates the ZoneServer, runs the start command once on its own, then reads
 * commands in a loop until close.
 */
#region Using Directives

using System;

using Libs;

#endregion

namespace Zone
{
    internal class Program
    {
        private static ZoneServer ZoneServer;

        private static void Main()
        {
            Console.Title = "Zone";
            CIO.Write(CType.Info, "Welcome to the server CP");

            Initialize();

            // Seeding args with start makes the first pass of the loop launch the server without
            // anything being typed.
            var args = new[] {"start"};
            while (Handle(args))
                args = CIO.ReadLine().ToLower().Split(' ');
            // Waits for one more input after close before the program exits.
            CIO.Read();
        }

        private static void Initialize()
        {
            ZoneServer = new ZoneServer();
        }

        private static bool Handle(params string[] args)
        {
            // Input is lowercased before it gets here: an empty line is ignored, close stops the
            // server and ends the loop, and unknown text only logs an error.
            switch (args[0])
            {
                case "":
                    return true;
                case "close":
                    ZoneServer.Stop();
                    return false;
                case "start":
                    ZoneServer.Start();
                    return true;
                case "stop":
                    ZoneServer.Stop();
                    return true;
            }
            CIO.Write(CType.Error, "Unknown command");
            return true;
        }
    }
}
