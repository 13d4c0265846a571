using System;
using System.Collections.Generic;

namespace Syncfusion.Server.Base
{
    public partial interface IUserManagement
    {
        bool UpdateDefaultHomepage(int userId, Guid? homepageId);
    }

    /// <summary>
    /// The user's default homepage, the one the site's root opens.
    /// </summary>
    public partial class UserManagement
    {
        /// <summary>Makes the user's homepage of the id the default one; no id leaves the user without one.</summary>
        /// <returns>False when an id is given and the user has no homepage of that id.</returns>
        public bool UpdateDefaultHomepage(int userId, Guid? homepageId)
        {
            Update("SyncDS_Homepage", new Dictionary<string, object> { { "IsDefaultHomepage", false } }, "UserId", userId);
            if (!homepageId.HasValue)
            {
                return true;
            }

            var values = new Dictionary<string, object> { { "IsDefaultHomepage", true }, { "UserId", userId }, { "Id", homepageId.Value } };
            var updated = _dataProvider.ExecuteNonQuery(_queryBuilder.UpdateRowInTable("SyncDS_Homepage", new[] { "IsDefaultHomepage" }, new[] { "UserId", "Id" }), values);
            return Convert.ToInt32(updated.ReturnValue) > 0;
        }
    }
}
