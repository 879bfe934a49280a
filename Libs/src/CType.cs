namespace Libs {
    public enum CType {
        /// <summary>
        /// None is -1, so it falls outside the 0 to 4 range of the other message types.
        /// </summary>
        None = -1,
        Info = 0,
        Warning = 1,
        Error = 2,
        System = 3,
        Debug = 4,
    }
}
