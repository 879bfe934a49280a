/*
 * Dispatches game packets to the handler registered for their opcode.
 */
using System;
using System.Collections.Generic;

namespace Libs
{
    public class PacketHandler
    {
        private Dictionary<COPCode, Action<FiestaClient, FiestaPacket>> methods;

        public PacketHandler()
        {
            methods = new Dictionary<COPCode, Action<FiestaClient, FiestaPacket>>();
        }

        public void AddMethod(COPCode opCode, Action<FiestaClient, FiestaPacket> method)
        {
            // Dictionary.Add throws if the opcode is already registered.
            methods.Add(opCode, method);
        }

        /// <summary>
        /// Returns false only when no handler exists for the opcode. Exceptions from inside a
        /// handler, including KeyNotFoundException, still reach the caller.
        /// </summary>
        public bool Handle(FiestaClient cln, FiestaPacket pkt)
        {
            try
            {
                var method = methods[(COPCode)pkt.OpCode];
                method(cln, pkt);

                return true;
            }
            catch (KeyNotFoundException) when (!methods.ContainsKey((COPCode)pkt.OpCode))
            {
                return false;
            }
        }
    }
}
