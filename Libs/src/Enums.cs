/*
 * Two enums of wire codes: InterHeader gives every byte value from 0x00 to 0x0C exactly once,
 * listed out of numeric order, and LoginError holds short error codes.
 */
namespace Libs {
    public enum InterHeader : byte {
        None = 0x00,
            AuthSuccess = 0x02,
            AssignFail = 0x04,
            AssignSuccess = 0x05,
            WorldStatus = 0x07,
            LoginTransfer = 0x08,
        Auth = 0x01,
            Assign = 0x03,
            ServerInfo = 0x06,
        ClientDisconnected = 0x09,
        WorldTransfer = 0x0A,
            CharacterTransfer = 0x0B,
            CharTransferSuccess = 0x0C
    }

    /// <summary>
    /// Codes run one after another from 0x42 to 0x4B, then jump to 0x51.
    /// </summary>
    public enum LoginError : short {
        Error = 0x42,
        ErrorDB = 0x43,
        AuthFail = 0x44,
        BadInfo = 0x45,
        ErrorDB2 = 0x46,
        Banned = 0x47,
        Maintenance = 0x48,
        Timeout = 0x49,
        Failed = 0x4A,
        Agreement = 0x4B,
        ErrorArea = 0x51
    }
}
