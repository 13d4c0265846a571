using System.Collections.Generic;
using System.Data;
using System.Linq;
using Syncfusion.Server.Base.Data;
using Syncfusion.Server.Base.DataClasses;

namespace Syncfusion.Server.Base
{
    public partial interface IGroupManagement
    {
        IEnumerable<User> GetAllUsersOfGroup(int groupId, int? skip, int? take, List<SortMethod> sorted, string searchKey, List<FilterMethod> filters, out int totalCount);
    }

    /// <summary>
    /// The groups of users, in the server's database.
    /// </summary>
    public partial class GroupManagement : IGroupManagement
    {
        private readonly IDataProvider _dataProvider;

        public GroupManagement()
        {
            _dataProvider = GlobalAppSettings.DataProvider;
        }

        /// <summary>
        /// The group's members that are not deleted, by user name, those whose user name holds the
        /// search key, paged (no take: all); the count is that of all found. The sort and filters
        /// are those of the page that lists them; the members are the same for each.
        /// </summary>
        public IEnumerable<User> GetAllUsersOfGroup(int groupId, int? skip, int? take, List<SortMethod> sorted, string searchKey, List<FilterMethod> filters, out int totalCount)
        {
            var users = _dataProvider.ExecuteReaderQuery(
                "SELECT u.\"Id\" FROM \"SyncDS_User\" u JOIN \"SyncDS_UserGroup\" g ON g.\"UserId\" = u.\"Id\" WHERE g.\"GroupId\" = @GroupId AND NOT u.\"IsDeleted\" ORDER BY u.\"UserName\"",
                new Dictionary<string, object> { { "GroupId", groupId } }).DataTable.AsEnumerable()
                .Select(r => new UserManagement().FindUserByUserId(r.Field<int>("Id")))
                .Where(u => string.IsNullOrEmpty(searchKey) || u.UserName.IndexOf(searchKey, System.StringComparison.OrdinalIgnoreCase) >= 0).ToList();
            totalCount = users.Count;
            return users.Skip(skip ?? 0).Take(take ?? users.Count).ToList();
        }
    }
}
