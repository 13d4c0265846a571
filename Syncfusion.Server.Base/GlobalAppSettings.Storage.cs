using Syncfusion.Server.Base.Resources.Storage;

namespace Syncfusion.Server.Base
{
    /// <summary>
    /// Where the stored files (items, comment images) are kept: SystemSettings.StorageType.
    /// </summary>
    public partial class GlobalAppSettings
    {
        /// <summary>
        /// The root of the stored files' paths in the storage of the settings: the app data folder
        /// on the file system, the container's root (empty) in Azure Blob storage.
        /// </summary>
        public static string GetStorageMode()
        {
            return SystemSettings.StorageType == (int)StorageType.AzureBlob ? string.Empty : new GlobalAppSettings().GetAppDataFolderPath();
        }
    }
}
