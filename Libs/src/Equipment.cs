/*
 * Holds the item number for each equipment slot and serializes the slots for the character-list
 * entry. The constructor sets every slot to 0xFF. ToArray writes all twenty values in declaration
 * order, the same order in which CharacterDB maps them from columns.
 */
using ServerDLL;
using System.Linq;

namespace Libs
{
    public class Equipment
    {
        public ushort FaceItem,
            PantItem,
            WeaponEquip,
            ShirtItem,
            unk00,
            ShoeItem,
            BackItem,
            MiniPet,
            unk01,
            unk02,
            unk03,
            unk04,
            unk05,
            unk06,
            unk07,
            unk08,
            unk09,
            FullBodyItem,
            HeadItem,
            unk10;
        public Equipment()
        {
            FaceItem = PantItem = WeaponEquip = ShirtItem = unk00 = ShoeItem = BackItem =
            MiniPet = unk01 = unk02 = unk03 = unk04 = unk05 = unk06 = unk07 = unk08 =
            unk09 = FullBodyItem = HeadItem = unk10 = 0xFF;
        }
        /// <summary>
        /// Character.ToArray embeds this output, so the write order is part of that layout, and
        /// reordering shifts every slot that follows.
        /// </summary>
        public byte[] ToArray()
        {
            var pkt = new Packet();
            pkt.Write(FaceItem);
            pkt.Write(PantItem);
            pkt.Write(WeaponEquip);
            pkt.Write(ShirtItem);
            pkt.Write(unk00);
            pkt.Write(ShoeItem);
            pkt.Write(BackItem);
            pkt.Write(MiniPet);
            pkt.Write(unk01);
            pkt.Write(unk02);
            pkt.Write(unk03);
            pkt.Write(unk04);
            pkt.Write(unk05);
            pkt.Write(unk06);
            pkt.Write(unk07);
            pkt.Write(unk08);
            pkt.Write(unk09);
            pkt.Write(FullBodyItem);
            pkt.Write(HeadItem);
            pkt.Write(unk10);
            return pkt.ToArray();
        }
    }
}
