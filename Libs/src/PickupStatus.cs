/*
 * Ushort pickup result codes, all within 0x0341 to 0x0346.
 */
namespace Libs {
    public enum PickupStatus : ushort {
        OBTAINED = 0x0341,
        FAILED = 0x0342,
        INV_FULL = 0x0346
    }
}
