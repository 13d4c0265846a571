namespace Syncfusion.Server.Base.DataClasses
{
    /// <summary>
    /// A group of users.
    /// </summary>
    public class Group
    {
        public int GroupId { get; set; }

        public string GroupName { get; set; }
    }
}
