using System;

namespace Syncfusion.Server.Base.DataClasses
{
    /// <summary>
    /// The access modes a permission grants, as flags; the value is the permission row's
    /// PermissionAccess (and the AccessId of the named modes).
    /// </summary>
    [Flags]
    public enum PermissionAccess
    {
        /// <summary>See and open the item.</summary>
        ReadOnly = 1,

        /// <summary>Change the item's name, category and description and upload new versions.</summary>
        WriteOnly = 2,

        Edit = WriteOnly,

        DeleteOnly = 4,

        Delete = DeleteOnly,

        Download = 8,

        /// <summary>Publish items: into the category the permission is on, or (no item) of the entity's type.</summary>
        Add = 16,

        AllAccess = ReadOnly | WriteOnly | DeleteOnly | Download | Add,

        Manage = AllAccess
    }
}
