/*
 * Routes client packets by opcode: the verification packet goes to ConfirmVerificationInfo and the
 * exit packet to Disconnect, registered once when the handler is built.
 */
#region Using Directives

using Libs;

#endregion

namespace Zone
{
    internal class ClientPacketHandler : PacketHandler
    {
        public ClientPacketHandler()
        {
            LoadMethods();
        }


        private void LoadMethods()
        {
            AddMethod(COPCode.VerificationInfo, ClientHandlerMethods.ConfirmVerificationInfo);
            AddMethod(COPCode.ExitZone, ClientHandlerMethods.Disconnect);
        }
    }
}
