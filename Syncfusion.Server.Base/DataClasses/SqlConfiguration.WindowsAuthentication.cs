namespace Syncfusion.Server.Base.DataClasses
{
    public partial class SqlConfiguration
    {
        /// <summary>
        /// Gets or sets a value indicating whether the product signs in with the Windows identity.
        /// </summary>
        public bool IsWindowsAuthentication { get; set; }
    }
}
