using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace Syncfusion.Server.Base.Utilities
{
    /// <summary>
    /// The options of a picker's drop-down list.
    /// </summary>
    public static class SearchDropDown
    {
        /// <summary>An HTML option for each entry: the key as its value, the name as its text (both encoded).</summary>
        public static string GetDropDownOptions(List<SearchObject> options)
        {
            return string.Concat(options.Select(o => "<option value=\"" + HttpUtility.HtmlAttributeEncode(o.Key) + "\">" + HttpUtility.HtmlEncode(o.Value) + "</option>"));
        }
    }
}
