namespace Syncfusion.Server.Base
{
    /// <summary>
    /// Column names of the user table.
    /// </summary>
    public class DB_User
    {
        public string UserName { get; set; }

        public string Password { get; set; }

        public string ResetPasswordCode { get; set; }

        public string ModifiedDate { get; set; }
    }
}
