/*
 * Keeps the characters the world server has announced for transfer to this zone, so that a client
 * arriving later can be matched by session ID.
 */
#region Using Directives

using System.Collections.Generic;

#endregion

namespace Zone
{
    internal class TransferCharacter
    {
        #region Constructors

        public TransferCharacter(uint accID, string username, string charName, ushort sessID)
        {
            SessionID = sessID;
            Username = username;
            AccountID = accID;
            Name = charName;
        }
        #endregion

        public string Name;
        public uint AccountID;
        public string Username;
        public ushort SessionID;
    }

    /// <summary>
    /// Because this is a plain list, duplicate session IDs can be added; the indexer then returns
    /// the one added first.
    /// </summary>
    internal class TransferCharacters : List<TransferCharacter>
    {
        #region Static

        #region Fields

        public static TransferCharacters In;
        #endregion
        #endregion


        #region Methods

        public void Add(uint accID, string userName, string charName, ushort sessID)
        {
            Add(new TransferCharacter(accID, userName, charName, sessID));
        }

        /// <summary>
        /// Returns null when no entry matches, which ConfirmVerificationInfo treats as an invalid
        /// session.
        /// </summary>
        public TransferCharacter this[ushort sessID]
        {
            get { return Find(x => x.SessionID == sessID); }
        }

        #endregion
    }
}
