using System.Collections.Generic;
using System.Linq;
using Syncfusion.Server.Base.DataClasses;

namespace Syncfusion.Server.Base
{
    /// <summary>
    /// The users a comment may mention.
    /// </summary>
    public partial class UserManagement
    {
        /// <summary>The active users that are not deleted.</summary>
        public List<User> GetAllUsers()
        {
            return Select(UserTable, new Dictionary<string, object> { { "IsDeleted", false }, { "Status", (int)UserStatus.Active } }).Select(ToUser).ToList();
        }
    }
}
