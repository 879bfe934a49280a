/*
 * Maps world-server headers to their handlers: authentication success, assignment success,
 * assignment failure, and character transfer notices.
 */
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
            AddMethod(InterHeader.AuthSuccess, WorldHandlerMethods.RequestZoneAssign);
            AddMethod(InterHeader.AssignSuccess, WorldHandlerMethods.SendZoneInfo);
            AddMethod(InterHeader.AssignFail, WorldHandlerMethods.Disconnect);
            AddMethod(InterHeader.CharacterTransfer, WorldHandlerMethods.StoreCharacterTransfer);
        }
    }
}
