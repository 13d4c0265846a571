namespace Syncfusion.Server.Base.Data
{
    /// <summary>
    /// Where the users of an external database are: the table and the columns of their fields.
    /// </summary>
    public class ImportUserQuerySchema
    {
        public string TableName { get; set; }

        public string UserNameColumn { get; set; }

        public string EmailColumn { get; set; }

        public string FirstNameColumn { get; set; }

        public string LastNameColumn { get; set; }
    }
}
