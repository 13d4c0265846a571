namespace Syncfusion.Server.Base.DataClasses
{
    /// <summary>
    /// A user or group offered to mention in a comment: the name shown, and "User-user name" or "Group-group name".
    /// </summary>
    public class UserMention
    {
        public string Name { get; set; }

        public string Type { get; set; }
    }
}
