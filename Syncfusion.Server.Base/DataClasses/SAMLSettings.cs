namespace Syncfusion.Server.Base.DataClasses
{
    /// <summary>
    /// The SAML single sign-on settings: the identity provider's metadata and this server's
    /// identifier at it; kept as XML in the system settings table.
    /// </summary>
    public class SAMLSettings
    {
        public bool IsEnabled { get; set; }

        public string MetadataUrl { get; set; }

        public string EntityId { get; set; }
    }
}
