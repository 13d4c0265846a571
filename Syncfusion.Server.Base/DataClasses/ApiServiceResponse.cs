namespace Syncfusion.Server.Base.DataClasses
{
    /// <summary>
    /// The API service's answer to /api/get-user-key.
    /// </summary>
    public class ApiServiceResponse
    {
        /// <summary>Gets or sets the token, as a JSON object whose "access_token" is the user's access token.</summary>
        public string Token { get; set; }
    }
}
