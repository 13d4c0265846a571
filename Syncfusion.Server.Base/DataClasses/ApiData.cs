/*
 * Plain property bags that carry requests and answers between the web app and the API service,
 * plus the outcomes a sign-in check can report. None of them holds logic.
 */
namespace Syncfusion.Server.Base.DataClasses
{
    public class ApiResponse
    {
        public bool ApiStatus { get; set; }

        public ApiData Data { get; set; }
    }

    public class ApiData
    {
        public bool Success { get; set; }

        public string Message { get; set; }

        public string StatusText { get; set; }
    }

    /// <summary>
    /// The request of an embedding application to sign in with a token (API /api/validate-token).
    /// </summary>
    public class TokenRequest
    {
        public string Token { get; set; }

        public string ItemPath { get; set; }

        public string MachineKey { get; set; }
    }

    public class ApiTokenResponse
    {
        public bool Status { get; set; }

        public string UserId { get; set; }
    }

    /// <summary>
    /// Valid is the first member, so its value is 0 and a default LogOnResponse reads as Valid.
    /// </summary>
    public enum LogOnResponse
    {
        Valid,
        InvalidPassword,
        Lock,
        InvalidUserName,
        InvalidUserEmailAddress,
        InvalidUser,
        DeletedUser
    }
}
