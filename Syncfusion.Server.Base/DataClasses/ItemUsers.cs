namespace Syncfusion.Server.Base.DataClasses
{
    /// <summary>
    /// A user (or, with the target group set, a group) who may access an item, with the access modes held.
    /// </summary>
    public class ItemUsers
    {
        public string UserName { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Email { get; set; }

        public int TargetGroupId { get; set; }

        public string TargetGroupName { get; set; }

        public PermissionAccess PermissionAccess { get; set; }
    }
}
