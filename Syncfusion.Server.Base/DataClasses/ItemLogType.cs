namespace Syncfusion.Server.Base.DataClasses
{
    /// <summary>
    /// What an item log entry tells of; the value is the item log table's ItemLogTypeId.
    /// </summary>
    public enum ItemLogType
    {
        Added = 1,

        NewVersion = 2,

        /// <summary>The item was made as a copy of another (the detail names it).</summary>
        Copied = 3,

        /// <summary>The item was made as a clone of another (the detail names it).</summary>
        Cloned = 4,

        Moved = 5,

        Deleted = 6,

        MadePublic = 7,

        MadePrivate = 8,

        RolledBack = 9
    }
}
