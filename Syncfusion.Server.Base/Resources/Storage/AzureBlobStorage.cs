using System.IO;
using System.IO.Compression;
using System.Linq;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Syncfusion.Server.Base.DataClasses;

namespace Syncfusion.Server.Base.Resources.Storage
{
    /// <summary>
    /// The files kept in an Azure Blob container (StorageType.AzureBlob), named by their paths under
    /// the app data folder with "/" between the folders (e.g. Items/&lt;id&gt;/&lt;version&gt;/layout.xml).
    /// </summary>
    public class AzureBlobStorage
    {
        private readonly CloudBlobContainer _container;

        public AzureBlobStorage(string connectionString, string containerName)
        {
            _container = CloudStorageAccount.Parse(connectionString).CreateCloudBlobClient().GetContainerReference(containerName);
        }

        /// <summary>
        /// The blob's bytes, as the value of the response; for a folder (a path ending in a
        /// separator), the blobs under it zipped, named by their paths in that folder.
        /// </summary>
        public DataResponse DownloadToByteArray(string blobPath)
        {
            var name = BlobName(blobPath);
            var bytes = new MemoryStream();
            if (!name.EndsWith("/"))
            {
                _container.GetBlockBlobReference(name).DownloadToStream(bytes);
                return new DataResponse { Success = true, Value = bytes.ToArray() };
            }

            using (var archive = new ZipArchive(bytes, ZipArchiveMode.Create))
            {
                foreach (var blob in _container.ListBlobs(name, true).OfType<CloudBlockBlob>())
                {
                    using (var entry = archive.CreateEntry(blob.Name.Substring(name.Length)).Open())
                    {
                        blob.DownloadToStream(entry);
                    }
                }
            }

            return new DataResponse { Success = true, Value = bytes.ToArray() };
        }

        /// <summary>Puts the file in the blob of the path, making the container when it is missing.</summary>
        public void UploadFromFile(string filePath, string blobPath)
        {
            _container.CreateIfNotExists();
            _container.GetBlockBlobReference(BlobName(blobPath)).UploadFromFile(filePath);
        }

        private static string BlobName(string path)
        {
            return path.Replace('\\', '/').TrimStart('/');
        }
    }
}
