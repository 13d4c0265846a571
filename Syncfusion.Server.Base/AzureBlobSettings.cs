namespace Syncfusion.Server.Base
{
    /// <summary>
    /// The Azure blob storage that holds the items when the storage type is Azure.
    /// </summary>
    public class AzureBlobSettings
    {
        public string ConnectionString { get; set; }

        public string ConnectionType { get; set; }

        public string AzureBlobStorageUri { get; set; }

        public string AzureBlobStorageContainerName { get; set; }
    }
}
