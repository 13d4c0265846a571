using System;

namespace Syncfusion.Server.Base.DataClasses
{
    /// <summary>
    /// A user of the server, as read from the user table (the password decrypted).
    /// </summary>
    public class User
    {
        public int UserId { get; set; }

        public string UserName { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string DisplayName { get; set; }

        public string Email { get; set; }

        public string Password { get; set; }

        public UserStatus Status { get; set; }

        public bool IsDeleted { get; set; }

        public DateTime ActivationExpirationDate { get; set; }

        public string ResetPasswordCode { get; set; }
    }

    public enum UserStatus
    {
        Active = 1,
        UserPendingActivation = 2
    }

    public class UserPreference
    {
        public LanguageSettings LanguageSettings { get; set; }

        public string TimeZone { get; set; }
    }

    /// <summary>
    /// A language choice and when it was made; kept as XML in the user preference and system settings.
    /// </summary>
    public class LanguageSettings
    {
        public string Language { get; set; }

        public DateTime ModifiedDate { get; set; }
    }
}
