using System.IO;
using System.Text.RegularExpressions;
using System.Web;

namespace Syncfusion.Server.Base.Utilities
{
    /// <summary>
    /// The values an e-mail template shows.
    /// </summary>
    public class EmailTemplateModel
    {
        public string BaseUrl { get; set; }

        public string OrganizationName { get; set; }

        public string Language { get; set; }

        public string DisplayName { get; set; }

        public int UserId { get; set; }

        public string ResetPasswordCode { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        /// <summary>Gets or sets the name of the item (or saved view) the mail is about.</summary>
        public string ItemName { get; set; }

        /// <summary>Gets or sets the address of the item's page.</summary>
        public string ItemUrl { get; set; }

        public string Subject { get; set; }

        /// <summary>Gets or sets the template file the mail is built from.</summary>
        public string TemplatePath { get; set; }
    }

    /// <summary>
    /// Fills an HTML template: each {{Name}} becomes the model's property of that name, HTML-encoded.
    /// </summary>
    public class TemplateEngine<T>
    {
        public string BuildHtmlUsingTemplate(string templatePath, T model)
        {
            return Regex.Replace(File.ReadAllText(templatePath), @"\{\{(\w+)\}\}", match =>
            {
                var property = typeof(T).GetProperty(match.Groups[1].Value);
                return property == null ? match.Value : HttpUtility.HtmlEncode(property.GetValue(model));
            });
        }
    }
}
