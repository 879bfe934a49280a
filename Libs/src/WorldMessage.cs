/*
 * Byte codes for world-wide message kinds, from 0x04 to 0x0D with gaps.
 */
namespace Libs {
    public enum WorldMessage : byte {
        LevelTwenty = 0x04,
        JobChange = 0x05,
        Title = 0x06,
        WorldPlayerMessage = 0x0B,
        ProposalAccepted = 0x0C,
        WeddingWishes = 0x0D
    }
}
