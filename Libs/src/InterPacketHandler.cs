/*
 * Dispatches inter-server packets to the handler registered for their header.
 */
using System;
using System.Collections.Generic;

namespace Libs
{
    public class InterPacketHandler
    {
        private Dictionary<InterHeader, Action<InterClient, InterPacket>> methods;

        public InterPacketHandler()
        {
            methods = new Dictionary<InterHeader, Action<InterClient, InterPacket>>();
        }

        public void AddMethod(InterHeader header, Action<InterClient, InterPacket> method)
        {
            // Dictionary.Add throws if the header is already registered.
            methods.Add(header, method);
        }

        /// <summary>
        /// Returns false only when no handler is registered. A KeyNotFoundException thrown inside a
        /// handler, like any other exception, still reaches the caller.
        /// </summary>
        public bool Handle(InterClient conn, InterPacket pkt)
        {
            try
            {
                var method = methods[pkt.Header];
                method(conn, pkt);

                return true;
            }
            catch (KeyNotFoundException) when (!methods.ContainsKey(pkt.Header))
            {
                return false;
            }
        }
    }
}
