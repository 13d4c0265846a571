using System;
using System.ComponentModel;

namespace Syncfusion.Server.Base
{
    /// <summary>
    /// The display names of enum values.
    /// </summary>
    public partial class GlobalAppSettings
    {
        /// <summary>The value's Description attribute, else its name.</summary>
        public string GetDescription(Enum value)
        {
            var field = value.GetType().GetField(value.ToString());
            var description = field == null ? null : (DescriptionAttribute)Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute));
            return description == null ? value.ToString() : description.Description;
        }
    }
}
