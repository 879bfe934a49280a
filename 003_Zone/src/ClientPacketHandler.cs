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
            AddMethod(COPCode.ConfirmVerificationInfo, ClientHandlerMethods.ConfirmVerificationInfo);
            AddMethod(COPCode.Disconnect, ClientHandlerMethods.Disconnect);
        }
    }
}
