using System;
using System.Data;

namespace Syncfusion.Server.Base.DataClasses
{
    /// <summary>
    /// The outcome of a database query.
    /// </summary>
    public class Result
    {
        public bool Status { get; set; }

        public DataTable DataTable { get; set; }

        public object ReturnValue { get; set; }

        public Exception Exception { get; set; }
    }

    public class DataResponse
    {
        public bool Success { get; set; }

        public object Value { get; set; }

        public string Message { get; set; }

        /// <summary>Gets or sets whether the user may do what was asked.</summary>
        public bool HasPermission { get; set; }
    }

    /// <summary>
    /// A column to set in an update, by its name in the schema.
    /// </summary>
    public class UpdateColumn
    {
        public string ColumnName { get; set; }

        public object Value { get; set; }
    }

    public enum EmailTemplatePath
    {
        ForgotPasswordTemplate,
        ResendForgotPasswordTemplate,
        PermissionAssignedTemplate
    }
}
