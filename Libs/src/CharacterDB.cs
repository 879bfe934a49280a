/*
 * Loads, creates and deletes characters and their equipment through stored procedures on the
 * inherited SQLReader connection. Each lookup calls TryGetRow or TryGetRows and turns the
 * column-name-to-text dictionaries into Character or Equipment objects by parsing each column. The
 * bool returned is the database call's success, not whether a character was found: a successful
 * call with no matching row yields true and a null character.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Libs
{
    public class CharacterDB : SQLReader
    {
        /// <summary>
        /// Static slot for one shared instance; this class never assigns it.
        /// </summary>
        public static CharacterDB In;

        public CharacterDB(string host, int port, string db, string user, string pass) : base(host, port, db, user, pass) { }

        /// <summary>
        /// Returns null for a missing or empty row. Each listed column must be present and must
        /// parse into its field's type, or KeyNotFoundException, FormatException or
        /// OverflowException reaches the caller. For example, an nLevel of 300 overflows byte. MapD
        /// is not read, and Equipments keeps its default until TryGetEquipment runs.
        /// </summary>
        private Character ReadCharacter(Dictionary<string, string> row)
        {
            if (row == null || row.Count < 1)
                return null;

            return new Character(row["sCharName"])
            {
                ID = uint.Parse(row["nCharID"]),
                AccountID = uint.Parse(row["nUserID"]),
                IsDeleted = Tool.ParseBool(row["bDeleted"]),
                Slot = byte.Parse(row["nSlot"]),
                AdminLevel = byte.Parse(row["nAdminLevel"]),
                Level = byte.Parse(row["nLevel"]),
                EXP = ulong.Parse(row["nEXP"]),
                Fame = ushort.Parse(row["nFame"]),
                Map = row["sMap"],
                MapX = uint.Parse(row["nMapX"]),
                MapY = uint.Parse(row["nMapY"]),
                HP = uint.Parse(row["nHP"]),
                SP = uint.Parse(row["nSP"]),
                HPStones = ushort.Parse(row["nStoneHP"]),
                SPStones = ushort.Parse(row["nStoneSP"]),
                Money = ulong.Parse(row["nMoney"]),
                STR = byte.Parse(row["nStr"]),
                END = byte.Parse(row["nEnd"]),
                DEX = byte.Parse(row["nDex"]),
                INT = byte.Parse(row["nInt"]),
                SPR = byte.Parse(row["nSpr"]),
                StatPoints = ushort.Parse(row["nStatPoints"]),
                Class = byte.Parse(row["nClass"]),
                Race = byte.Parse(row["nRace"]),
                Gender = byte.Parse(row["nGender"]),
                Hair = byte.Parse(row["nHair"]),
                HairColor = byte.Parse(row["nHairColor"]),
                Face = byte.Parse(row["nFace"]),
            };
        }

        public bool TryGetCharacter(out Character character, uint accID, string name)
        {
            Dictionary<string, string> charData;
            var result = TryGetRow(out charData, "pGetChar", "userID", accID, "charName", name);
            // character is null whenever no row came back, so a true result still needs a null
            // check.
            character = ReadCharacter(charData);

            return result;
        }

        public bool TryGetCharacter(out Character character, uint accID, byte slot)
        {
            Dictionary<string, string> charData;
            var result = TryGetRow(out charData, "pGetCharBySlot", "userID", accID, "slot", slot);
            character = ReadCharacter(charData);

            return result;
        }

        public bool TryGetCharacterName(out string characterName, uint accID, byte slot)
        {
            Dictionary<string, string> charData;
            var result = TryGetRow(out charData, "pGetCharName", "userID", accID, "slot", slot);
            // A missing or empty row gives a null name; only the sCharName column is used.
            if (charData == null || charData.Count < 1)
                characterName = null;
            else
                characterName = charData["sCharName"];

            return result;
        }

        public bool TryGetCharacters(out Character[] characters, uint accID)
        {
            Dictionary<string, string>[] charsData;
            var result = TryGetRows(out charsData, "pGetChars", "userID", accID);
            // A failed call leaves charsData null, which becomes an empty array rather than null.
            int count = (charsData != null) ? charsData.Length : 0;
            characters = new Character[count];
            for (int i = 0; i < count; i++)
                characters[i] = ReadCharacter(charsData[i]);

            return result;
        }

        public bool CreateCharacter(uint accID, Character character)
        {
            // Only identity, position and appearance are passed; level, stats, money and equipment
            // are not. IsDeleted is turned into a byte by Tool.ParseByte, and every value reaches
            // MySQL as its ToString text.
            return TryExecuteProcedure("pCreateChar",
                "userID", accID, "slot", character.Slot, "charName", character.Name, "deleted", Tool.ParseByte(character.IsDeleted),
                "map", character.Map, "mapX", character.MapX, "mapY", character.MapY, "class", character.Class, "race", character.Race,
                "gender", character.Gender, "hair", character.Hair, "hairColor", character.HairColor, "face", character.Face);
        }

        public bool DeleteCharacter(uint accID, byte slot)
        {
            // The result reports only whether the procedure ran, not whether the slot held a
            // character.
            return TryExecuteProcedure("pDeleteChar", "userID", accID, "slot", slot);
        }

        public bool TryGetEquipment(Character character)
        {
            Dictionary<string, string> equipData;
            var result = TryGetRow(out equipData, "pGetEquipment", "charID", character.ID);
            // With no row the character keeps the default equipment it was created with.
            if (equipData == null || equipData.Count < 1)
                return result;

            // The whole Equipment object is replaced, so a slot column missing from the row throws
            // instead of keeping its default.
            character.Equipments = new Equipment
            {
                FaceItem = ushort.Parse(equipData["nFaceItem"]),
                PantItem = ushort.Parse(equipData["nPantItem"]),
                WeaponEquip = ushort.Parse(equipData["nWeaponEquip"]),
                ShirtItem = ushort.Parse(equipData["nShirtItem"]),
                unk00 = ushort.Parse(equipData["nUnk00"]),
                ShoeItem = ushort.Parse(equipData["nShoeItem"]),
                BackItem = ushort.Parse(equipData["nBackItem"]),
                MiniPet = ushort.Parse(equipData["nMiniPet"]),
                unk01 = ushort.Parse(equipData["nUnk01"]),
                unk02 = ushort.Parse(equipData["nUnk02"]),
                unk03 = ushort.Parse(equipData["nUnk03"]),
                unk04 = ushort.Parse(equipData["nUnk04"]),
                unk05 = ushort.Parse(equipData["nUnk05"]),
                unk06 = ushort.Parse(equipData["nUnk06"]),
                unk07 = ushort.Parse(equipData["nUnk07"]),
                unk08 = ushort.Parse(equipData["nUnk08"]),
                unk09 = ushort.Parse(equipData["nUnk09"]),
                FullBodyItem = ushort.Parse(equipData["nFullBodyItem"]),
                HeadItem = ushort.Parse(equipData["nHeadItem"]),
                unk10 = ushort.Parse(equipData["nUnk10"]),
            };

            return result;
        }
    }
}
