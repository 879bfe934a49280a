/*
 * Byte codes for a character's state, with no member for 0x02.
 */
namespace Libs {
    public enum CharacterState : byte {
        Normal = 0x01,
        Dead = 0x03,
        Rest = 0x04,
        Vendor = 0x05,
        Mount = 0x06
    }
}
