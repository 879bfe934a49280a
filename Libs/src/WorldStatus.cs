/*
 * Byte codes for world status, with no member for 0x07 or 0x08.
 */
namespace Libs {
    public enum WorldStatus : byte {
        Offline = 0x00,
        Maintenance = 0x01,
        Empty = 0x02,
        Reserved = 0x03,
        Error = 0x04,
        Full = 0x05,
        Low = 0x06,
        Medium = 0x09,
        High = 0x0A
    }
}
