using System.IO;
using System.IO.Compression;

namespace Syncfusion.Server.Base
{
    /// <summary>
    /// Packs an item's files into a zip archive for download.
    /// </summary>
    public class ZipManager
    {
        /// <summary>Zips the folder's files and folders (not the folder itself) into the archive at the destination.</summary>
        public void CreateZipFromDirectory(string sourcePath, string destinationPath)
        {
            ZipFile.CreateFromDirectory(sourcePath, destinationPath);
        }

        /// <summary>Zips the one file, under its own name, into the archive at the destination.</summary>
        public void CreateZipFromFile(string sourcePath, string destinationPath)
        {
            using (var archive = ZipFile.Open(destinationPath, ZipArchiveMode.Create))
            {
                archive.CreateEntryFromFile(sourcePath, Path.GetFileName(sourcePath));
            }
        }
    }
}
