namespace Syncfusion.Server.Base.DataClasses
{
    /// <summary>
    /// The request for a user's access token to the API service (/api/get-user-key), made with the
    /// web app's machine key.
    /// </summary>
    public class UserToken
    {
        public string UserId { get; set; }

        public string ValidationKey { get; set; }

        public string DecryptionKey { get; set; }
    }
}
