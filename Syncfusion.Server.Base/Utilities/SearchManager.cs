using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace Syncfusion.Server.Base.Utilities
{
    public class SearchObject
    {
        public string Key { get; set; }

        public string Value { get; set; }
    }

    /// <summary>
    /// The active users and groups, for the pickers: a user by user name (the key) and display
    /// name, a group by id (the key) and name.
    /// </summary>
    public class SearchManager
    {
        public List<SearchObject> GetAllActiveUsers()
        {
            return Query("SELECT \"UserName\" AS \"Id\", COALESCE(\"DisplayName\", \"UserName\") AS \"Name\" FROM \"SyncDS_User\" WHERE \"Status\" = 1 AND NOT \"IsDeleted\" ORDER BY \"UserName\"");
        }

        public List<SearchObject> GetAllActiveGroups()
        {
            return Query("SELECT \"Id\", \"Name\" FROM \"SyncDS_Group\" WHERE \"IsActive\" ORDER BY \"Name\"");
        }

        /// <summary>The active users and groups: "Users" and "Groups", each key with its name.</summary>
        public Dictionary<string, List<SearchObject>> GetAllActiveGroupsAndUsers()
        {
            return new Dictionary<string, List<SearchObject>> { { "Users", GetAllActiveUsers() }, { "Groups", GetAllActiveGroups() } };
        }

        private static List<SearchObject> Query(string query)
        {
            return GlobalAppSettings.DataProvider.ExecuteReaderQuery(query, null).DataTable.AsEnumerable()
                .Select(r => new SearchObject { Key = r["Id"].ToString(), Value = r.Field<string>("Name") }).ToList();
        }
    }
}
