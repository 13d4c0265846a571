namespace Syncfusion.Server.Base
{
    /// <summary>
    /// Column names of the user preference table.
    /// </summary>
    public class DB_UserPreference
    {
        public string Language { get; set; }

        public string ModifiedDate { get; set; }
    }
}
