using System.IO;

namespace Syncfusion.Server.Base
{
    /// <summary>
    /// Where the uploaded items are kept.
    /// </summary>
    public partial class GlobalAppSettings
    {
        /// <summary>
        /// Gets the folder of the uploaded items, ending in a separator: Items in the app data
        /// folder, holding one folder per item (its id) with one folder per version (its number).
        /// </summary>
        /// <returns>The folder path.</returns>
        public string GetItemsPath()
        {
            return this.GetAppDataFolderPath() + "Items" + Path.DirectorySeparatorChar;
        }
    }
}
