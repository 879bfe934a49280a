/*
 * Holds the zone's settings, with built-in defaults that Load, called by ZoneServer, may replace
 * from a file. One instance is kept in the static In and read across the server.
 */
#region Using Directives

using Libs;

#endregion

namespace Zone
{
    internal class Info : Settings
    {
        #region Fields

        public string SqlHost;
        public int SqlPort;
        public string SqlDB;
        public string SqlUser;
        public string SqlPass;

        public int BufferSize;
        public string ZoneIP;
        public ushort ZonePort;
        public int ZoneQueueCapacity;
        public int ZoneClientCapacity;
        public string WorldIP;
        public ushort WorldPort;
        /// <summary>
        /// ID is sent to the world server in the assign reply and shown in the console title once
        /// assignment succeeds.
        /// </summary>
        public byte ID;
        public string Token;

        public static Info In;

        #endregion

        public Info()
        {
            this.SqlHost = "127.0.0.1";
            this.SqlPort = 3306;
            this.SqlDB = "Characters";
            this.SqlUser = "root";
            this.SqlPass = "<sql-password>";
            // 0x8000 is 32768 bytes, used for both the client listener and the world connection.
            this.BufferSize = 0x8000;
            this.ZoneIP = "127.0.0.1";
            this.ZonePort = 9210;
            this.ZoneQueueCapacity = 10;
            this.ZoneClientCapacity = 50;
            this.WorldIP = "127.0.0.1";
            this.WorldPort = 9001;
            this.ID = 0;
            this.Token = "<world-token>";
        }
    }
}
