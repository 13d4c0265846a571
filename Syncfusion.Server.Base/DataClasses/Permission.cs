using System;

namespace Syncfusion.Server.Base.DataClasses
{
    /// <summary>
    /// A permission row: access modes of a user or group (the target) on an item, on the items of
    /// a parent item, or (no item) on every item of the entity's type.
    /// </summary>
    public class Permission
    {
        /// <summary>Gets or sets the row's id (to remove it).</summary>
        public int PermissionId { get; set; }

        public bool IsUserPermission { get; set; }

        public int TargetId { get; set; }

        public Guid ItemId { get; set; }

        public PermissionEntity PermissionEntity { get; set; }

        public PermissionAccess PermissionAccess { get; set; }
    }
}
