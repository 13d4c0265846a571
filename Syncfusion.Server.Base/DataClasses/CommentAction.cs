namespace Syncfusion.Server.Base.DataClasses
{
    /// <summary>
    /// What a comment request to the API service does.
    /// </summary>
    public enum CommentAction
    {
        Add,
        Edit,
        Delete,
        Fetch
    }
}
