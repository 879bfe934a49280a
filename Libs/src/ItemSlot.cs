/*
 * Byte codes for equipment slots, with gaps between assigned values.
 */
namespace Libs {
    public enum ItemSlot : byte {
        Normal = 0x00,
        Helm = 0x01,
        CostumeHelm = 0x02,
        Necklace = 0x06,
        Armor = 0x07,
        CostumeArmor = 0x08,
        Wing = 0x09,
        Weapon2 = 0x0A,
        CostumeShield = 0x0B,
        Weapon = 0x0C,
        CostumeWeapon = 0x0D,
        Ring = 0x0F,
        Ring2 = 0x10,
        Tail = 0x12,
        Pants = 0x13,
        CostumePants = 0x14,
        Boots = 0x15,
        CostumeBoots = 0x16,
        Earings = 0x17,
        Glasses = 0x1A,
        Pet = 0x1C,
        /// <summary>
        /// None is 99 (0x63), far above the 0x00 to 0x1C range of the real slots, so it cannot
        /// clash with them.
        /// </summary>
        None = 99
    }
}
