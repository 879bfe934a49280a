/*
 * Ushort result codes for character creation, where NameTakenShort is the only value above one
 * byte.
 */
namespace Libs {
    public enum CharacterCreateError : ushort {
        Failed = 0x82,
        InvalidClass = 0x83,
        NameTakenLong = 0x84,
        SlotError = 0x85,
        NameTakenShort = 0x181
    }
}
