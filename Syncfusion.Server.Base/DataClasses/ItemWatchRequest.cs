using System;

namespace Syncfusion.Server.Base.DataClasses
{
    /// <summary>
    /// The request to watch or stop watching an item (API /api/items/watch and /api/items/un-watch),
    /// made with the user's credentials and the web app's machine key (encrypted).
    /// </summary>
    public class ItemWatchRequest
    {
        public Guid ItemId { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public bool IsWatch { get; set; }

        public DateTime CurrentDate { get; set; }

        public string EncryptedString { get; set; }
    }
}
