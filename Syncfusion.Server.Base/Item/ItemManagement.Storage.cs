using System.IO;
using Syncfusion.Server.Base.Resources.Storage;

namespace Syncfusion.Server.Base.Item
{
    /// <summary>
    /// The items' files in Azure Blob storage (StorageType.AzureBlob): each version's folder is also
    /// put in the container of the settings, its blobs named by their paths under the app data
    /// folder (Items/&lt;id&gt;/&lt;version&gt;/...); the items path keeps the working copy that the
    /// operations on files (tabs, data sources, copies) read.
    /// </summary>
    public partial class ItemManagement
    {
        private static bool IsAzureBlobStorage
        {
            get { return GlobalAppSettings.SystemSettings.StorageType == (int)StorageType.AzureBlob; }
        }

        /// <summary>The path under the app data folder as the storage names it: itself on the file system, its blob name in Azure Blob storage.</summary>
        private static string StoredPath(string path)
        {
            return IsAzureBlobStorage
                ? GlobalAppSettings.GetStorageMode() + path.Substring(new GlobalAppSettings().GetAppDataFolderPath().Length).Replace(Path.DirectorySeparatorChar, '/')
                : path;
        }

        /// <summary>In Azure Blob storage, puts the files of the version's folder in the container.</summary>
        private static void PutInContainer(string folder)
        {
            if (!IsAzureBlobStorage)
            {
                return;
            }

            var storage = new AzureBlobStorage(GlobalAppSettings.AzureBlob.ConnectionString, GlobalAppSettings.AzureBlob.AzureBlobStorageContainerName);
            foreach (var file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
            {
                storage.UploadFromFile(file, StoredPath(file));
            }
        }
    }
}
