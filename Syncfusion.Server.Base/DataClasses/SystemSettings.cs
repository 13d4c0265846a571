namespace Syncfusion.Server.Base.DataClasses
{
    /// <summary>
    /// The product's settings; the configuration file is this class serialized as XML.
    /// </summary>
    public partial class SystemSettings
    {
        public SqlConfiguration SqlConfiguration { get; set; }

        public string InstallationFolder { get; set; }

        public string OrganizationName { get; set; }
    }
}
