namespace Libs {
    using System;

    /// <summary>
    /// The high byte is the packet header and the low byte is the type, as in the bracketed pairs.
    /// </summary>
    public enum COPCode : ushort {
        Pong = 0x0805,                  // [08] [05] - Ping Response
        UnkRequest2 = 0x080D,           // [08] 0D
        UnkRequest1 = 0x0C01,           // 0C 01
        FileHash = 0x0C04,              // [0C] [04] - sends an MD5 hash of file or somethin
        WorldPick = 0x0C0B,             // [0C] [0B] - [PACKET] world selection response
        /// <summary>
        /// The hex casing of values varies, but the numbers are what matter.
        /// </summary>
        LoginSessionInfo = 0x0C0f,      // [0C] [0f] - version ccrc loginsessioninfo
        ExitLogin = 0x0C18,             // [0C] [18]
        WorldListRequest = 0x0c1b,      // [0C] [1B]
        ExitCharacterScreen = 0x0C33,      // [0C] [33]
        LoginInfoHash = 0x0C37,         // [0C] [37] - hashed user/pass...old method no longer used?
        LoginInfo = 0x0C38,             // [0C] [38] - ver login MD5 ids
        VersionInfo = 0x0C65,           // [0C] [65] - Client Version Info
        CharSelected = 0x1001,          // [10] [01] - Character selected
        CreateChar = 0x1401,            // [14] [01] - Create Character Request
        DeleteChar = 0x1407,
        VerificationInfo = 0x1801,      // [18] [01] - [QUEST] - client asking for web quest info, sent when talking to quest npcs
        ExitZone = 0x180C,              // [18] [0C]
        /// <summary>
        /// The CUnk values are codes whose meaning is not named here.
        /// </summary>
        CUnk01 = 0x7004, 
        CUnk02 = 0x700C, 
        CUnk03 = 0x7c06
    }
}
