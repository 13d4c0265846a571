using System;
using System.IO;

namespace Syncfusion.Server.Base
{
    /// <summary>
    /// Where the images pasted into comments are kept.
    /// </summary>
    public partial class GlobalAppSettings
    {
        /// <summary>
        /// The folder of the comments' images, ending in a separator: Content/Images/CommentImages in
        /// the app data folder, holding one folder per item type and item.
        /// </summary>
        public string GetCommentsImagePath()
        {
            return GetAppDataFolderPath() + Path.Combine("Content", "Images", "CommentImages") + Path.DirectorySeparatorChar;
        }

        /// <summary>The folder of the Azure Blob container the files are kept in. That storage mode is not served yet.</summary>
        public static string GetStorageMode()
        {
            throw new NotSupportedException("Azure Blob storage is not served yet.");
        }
    }
}
