/*
 * Client and Listener throw the CLT_ and LSR_ texts as plain Exception messages when a receive or
 * listen call comes in the wrong state, and log others such as CLT_DISC.
 */
using System;

namespace ServerDLL
{
    /// <summary>
    /// Fixed texts used for exceptions and log entries.
    /// </summary>
    public static class MSG
    {
        public const string SYS_HEARTBEAT = "<SYS_HEART_BEAT>";

        /// <summary>
        /// Client throws CLT_IS_RECEIVE from both Connect and BeginReceive, so one message covers
        /// two different calls.
        /// </summary>
        public const string CLT_IS_RECEIVE      = "Is receiving";
        public const string CLT_DISC            = "Client disconnected";
        public const string CLT_SCK_DISPOSE     = "Socket disposed";
        public const string CLT_NOT_RECEIVE     = "Is not receiving";

        public const string LSR_NOT_LISTEN      = "Is not listening";
        public const string LSR_IS_LISTEN       = "Is already listening";
        public const string LSR_INVLD_ASYNC     = "IAsyncResult is invalid";
        public const string LSR_SCK_FLAG        = "** This is probably the Socket.Close() flag";

        public const string SETT_IN_NULL = "No instance of Settings found";
    }
}
