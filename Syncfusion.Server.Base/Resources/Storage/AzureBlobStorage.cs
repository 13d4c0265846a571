using System;
using Syncfusion.Server.Base.DataClasses;

namespace Syncfusion.Server.Base.Resources.Storage
{
    /// <summary>
    /// The items' files in an Azure Blob container (StorageType.AzureBlob). That storage mode is not
    /// served yet: the issue that brings it fills these members.
    /// </summary>
    public class AzureBlobStorage
    {
        public AzureBlobStorage(string connectionString, string containerName)
        {
        }

        /// <summary>The blob's bytes, as the value of the response.</summary>
        public DataResponse DownloadToByteArray(string blobPath)
        {
            throw new NotSupportedException("Azure Blob storage is not served yet.");
        }

        /// <summary>Uploads the file to the blob of the path.</summary>
        public void UploadFromFile(string filePath, string blobPath)
        {
            throw new NotSupportedException("Azure Blob storage is not served yet.");
        }
    }
}
