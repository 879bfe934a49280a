/*
 * Holds one character's stored state and builds the character-list entry sent to a client.
 * CharacterDB fills the fields from database rows and may replace Equipments. ToArray then writes
 * a fixed field layout, taking class and gender from the packed ClassGender byte.
 */
using ServerDLL;
using System.Linq;

namespace Libs
{
    public class Character
    {
        public uint ID;
        public string Name;
        public uint AccountID;
        public bool IsDeleted;
        public byte Slot,
            AdminLevel,
            Level;
        public ulong EXP;
        public ushort Fame;
        
        public string Map;
        public uint MapX,
            MapY;
        public byte MapD;
        public uint HP,
            SP;
        public ushort SPStones,
            HPStones;
        public ulong Money;
        public byte STR,
            END,
            DEX,
            INT,
            SPR;
        public ushort StatPoints;
        public byte Class, Race, Gender, Hair, HairColor, Face;
        public Equipment Equipments;

        /// <summary>
        /// Packs class into bits 2 to 6 and gender into bit 7, with bit 0 set. For example, Class 3
        /// and Gender 1 give 1+12+128=141, and setting 141 gives back Gender 1 and Class 3. The
        /// setter ignores bits 0 and 1.
        /// </summary>
        public byte ClassGender
        {
            get { return (byte)(1 + (Class << 2) + (Gender << 7)); }
            set
            {
                Gender = (byte)((value >> 7) & 1);
                Class = (byte)((value >> 2) & 0x1F);
            }
        }

        public Character(string charName)
            : this()
        {
            Name = charName;
        }

        /// <summary>
        /// A new character starts at level 1, on a start map and position, with every equipment
        /// slot at 0xFF.
        /// </summary>
        public Character()
        {
            Equipments = new Equipment();
            Map = "RouN";
            MapX = 6441;
            MapY = 6926;
            Level = 1;
        }

        /// <summary>
        /// The write order and the fixed string widths form the wire layout, so adding or moving a
        /// write shifts every later field. The map name is written twice, at widths 13 and 12.
        /// </summary>
        public byte[] ToArray()
        {
            Packet pkt = new Packet();
            pkt.Write(ID);
            pkt.WriteString(Name, 20);
            pkt.Write((ushort)Level); //lvl
            pkt.WriteByte(Slot);//slot
            pkt.WriteString(Map, 13);
            pkt.Write(500);
            pkt.WriteByte(ClassGender);//ClassGender
            pkt.WriteByte(Hair);
            pkt.WriteByte(HairColor);
            pkt.WriteByte(Face);
            pkt.Write(Equipments.ToArray());
            pkt.WriteByte(1);
            pkt.WriteByte(0);
            pkt.WriteByte(0xF0);
            pkt.Write((uint)255);
            pkt.WriteString(Map, 12);
            pkt.Write(MapX);
            pkt.Write(MapY);
            pkt.WriteByte(MapD);
            pkt.Write((uint)4527752);
            pkt.Write((uint)100);
            pkt.WriteByte(0);
            
            pkt.WriteByte(0x02);
            pkt.Write((uint)0);
            return pkt.ToArray();
        }
    }
}
