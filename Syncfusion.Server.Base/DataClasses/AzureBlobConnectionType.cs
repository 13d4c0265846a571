namespace Syncfusion.Server.Base.DataClasses
{
    /// <summary>
    /// The protocol of the Azure blob storage connection (AzureBlobSettings.ConnectionType, in lower case).
    /// </summary>
    public enum AzureBlobConnectionType
    {
        Http,

        Https
    }
}
