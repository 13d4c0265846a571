using Syncfusion.Server.Base.DataClasses;

namespace Syncfusion.Server.Base
{
    public partial interface IUserManagement
    {
        User GetUserByUserId(int userId);

        string GetUserName(int userId);
    }

    /// <summary>
    /// The users as the item pages name them.
    /// </summary>
    public partial class UserManagement
    {
        /// <summary>The user of the id, or null.</summary>
        public User GetUserByUserId(int userId)
        {
            return FindUserByUserId(userId);
        }

        /// <summary>The user name of the id, or null for no user.</summary>
        public string GetUserName(int userId)
        {
            var user = FindUserByUserId(userId);
            return user == null ? null : user.UserName;
        }
    }
}
