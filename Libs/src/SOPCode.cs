namespace Libs {
    /// <summary>
    /// Codes pair a header byte and a type byte, the same as COPCode.
    /// </summary>
    public enum SOPCode : ushort {
        Ping = 0x0804,                      // [08] [04] (daily sever time)
        XorPosition = 0x0807,               // [08] [07] - (set xor encrypt/decrypt offsets)
        UnkResponse2 = 0x080e,              // [08] [0E]
        UnkResponse1 = 0x0c03,              // [0C] [03] - no idea
        FileCheckAllow = 0x0C05,            // [0C] [05] - client checks file hashes or something and allows it
        LoginFailed = 0x0C09,               // [0C] [09] - credentials failed packet
        WorldList = 0x0C0A,                 // [0C] [0A] - server sending world list
        WorldServerInfo = 0x0C0C,           // [0C] [0C] - about to be transfered to world server packet
        CharacterList = 0x0C14,             // [0C] [14] - character list packet, sent after world server connection
        MultiLogin = 0x0C17,                // [0C] [17] - attempt to login twice to account
        WorldListResend = 0x0c1c,           // [0C] [1C]
        WorldSessionInfo = 0x0C34,          // [0C] [34] - about to be transfered to world server packet   
        InvalidVersion = 0x0C66,            // [0C] [66] - client version check failed
        ValidVersion = 0x0C67,              // [0C] [67] - client version check passed, sent before verified
        ConnectError = 0x1002,              // [10] [02] - client currently attempting a transfer error
        ZoneServerInfo = 0x1003,            // [10] [03] - about to transfer to zone server
        /// <summary>
        /// QuestList and QuestInProgressList share 0x103A, so converting that value to a name gives
        /// only one of them.
        /// </summary>
        QuestList = 0x103A,                 // [10] [3A]
        CharacterInfo = 0x1038,             // [10] [38]
        CharacterShape = 0x1039,            // [10] [39]
        QuestInProgressList = 0x103A,       // [10] [3A] - [PACKET] - quest in progress list (technically not used)
        /// <summary>
        /// The comment says available list, but the name says finished list.
        /// </summary>
        QuestFinishedList = 0x103B,         // [10] [3B] - [PACKET] - available quest id list
        ActiveSkillList = 0x103D,           // [10] [3D]
        PassiveSkillList = 0x103E,          // [10] [3E]
        QuestAvailableList = 0x10CE,        // [10] [CE] - [PACKET] - available quest id list
        QuestXXXList = 0x10D7,              // [10] [D7]
        CharCreateError = 0x1404,           // [14] [04]
        CharCreated = 0x1406,               // [14] [06]
        CharDeleted = 0x140C,               // [14] [0C]
        /// <summary>
        /// This is also the name of a ZoneError enum, so the qualified name is needed where both
        /// are in scope.
        /// </summary>
        ZoneError = 0x1804,                 // [18] [04] - client zone connection invalid
    }
}
