using System;
using System.Collections.Generic;
using System.Linq;
using Syncfusion.Server.Base;
using Syncfusion.Server.Base.Item;

namespace Syncfusion.Server.Dashboards.Models
{
    /// <summary>
    /// The users a comment mentions, for the comment pages.
    /// </summary>
    public class UserManagementModel
    {
        private readonly UserManagement _userManagement = new UserManagement();

        private readonly GroupManagement _groupManagement = new GroupManagement();

        private readonly IItemManagement _itemManagement = new ItemManagement();

        /// <summary>
        /// The ids of the users a comment on the item mentions, each once: the users of the user
        /// names, the members of the active groups of the group names, and, when everyone is
        /// mentioned, every user who may read the item (every active user when it is public).
        /// </summary>
        public List<int> GetUniqueUserIdAndUniqueGroupId(Guid itemId, List<string> users, List<string> groups, bool mentionedAll, int currentUserId)
        {
            var userIds = (users ?? new List<string>()).Select(_userManagement.FindUserByUserName).Where(u => u != null && !u.IsDeleted).Select(u => u.UserId).ToList();
            foreach (var group in _groupManagement.GetAllActiveGroups().Where(g => groups != null && groups.Contains(g.GroupName)))
            {
                int count;
                userIds.AddRange(_groupManagement.GetAllUsersOfGroup(group.GroupId, null, null, null, null, null, out count).Select(u => u.UserId));
            }

            var item = mentionedAll ? _itemManagement.GetItemDetailsFromItemId(itemId, true) : null;
            if (item != null)
            {
                userIds.AddRange(item.IsPublic ? _userManagement.GetAllUsers().Select(u => u.UserId)
                    : _itemManagement.GetAllAccessibleUsersOfItem(item, currentUserId).Select(u => _userManagement.GetUserId(u.UserName)));
            }

            return userIds.Distinct().ToList();
        }
    }
}
