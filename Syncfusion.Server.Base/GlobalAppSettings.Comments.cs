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
    }
}
