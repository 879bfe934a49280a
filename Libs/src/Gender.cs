/*
 * Gender stored as a byte with implicit values, so Female is 0 and Male is 1.
 */
namespace Libs {
    public enum Gender : byte {
        Female, Male
    }
}
