/*
 * Ushort zone error codes, with Manipulated as the only member.
 */
namespace Libs {
    public enum ZoneError : ushort {
        Manipulated = 0x147
    }
}
