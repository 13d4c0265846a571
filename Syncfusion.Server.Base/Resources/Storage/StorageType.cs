namespace Syncfusion.Server.Base.Resources.Storage
{
    /// <summary>
    /// Where the items' files are kept: the value of SystemSettings.StorageType.
    /// </summary>
    public enum StorageType
    {
        /// <summary>In the app data folder's items path.</summary>
        FileSystem = 0,

        /// <summary>In the Azure Blob container of GlobalAppSettings.AzureBlob.</summary>
        AzureBlob = 1
    }
}
