namespace Syncfusion.Server.Base
{
    /// <summary>
    /// The user's credentials as the requests to the API service carry them.
    /// </summary>
    public partial class UserManagement
    {
        /// <summary>The user's password as stored, or null for no such user.</summary>
        public string GetPassword(string userName)
        {
            var user = FindUserByUserName(userName);
            return user == null ? null : user.Password;
        }
    }
}
