#region Using Directives

using Libs;

#endregion

namespace Zone
{
    public class WorldPacketHandler : InterPacketHandler
    {
        #region Constructors

        public WorldPacketHandler()
        {
            LoadMethods();
        }
        #endregion

        private void LoadMethods()
        {
            AddMethod(InterHeader.Authenticated, WorldHandlerMethods.RequestZoneAssign);
            AddMethod(InterHeader.ZoneAssigned, WorldHandlerMethods.SendZoneInfo);
            AddMethod(InterHeader.Disconnect, WorldHandlerMethods.Disconnect);
            AddMethod(InterHeader.CharTransfer, WorldHandlerMethods.StoreCharacterTransfer);
        }
    }
}
