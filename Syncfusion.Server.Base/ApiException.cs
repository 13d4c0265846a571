using System;

namespace Syncfusion.Server.Base
{
    /// <summary>
    /// An error that an API call reports.
    /// </summary>
    public class ApiException : Exception
    {
        public ServerErrorCodes ErrorCode { get; set; }

        public string ErrorMessage { get; set; }

        /// <summary>Gets or sets where the error was returned from.</summary>
        public string ReturnedFrom { get; set; }
    }

    public enum ServerErrorCodes
    {
        Cannot_complete_this_action = 1,

        /// <summary>An item of that name is in the category already.</summary>
        DuplicateItemName = 2
    }
}
