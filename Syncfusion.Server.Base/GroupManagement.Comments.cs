using System.Collections.Generic;
using System.Linq;
using Syncfusion.Server.Base.DataClasses;
using Syncfusion.Server.Base.Utilities;

namespace Syncfusion.Server.Base
{
    /// <summary>
    /// The groups a comment may mention.
    /// </summary>
    public partial class GroupManagement
    {
        /// <summary>The active groups, by name.</summary>
        public List<Group> GetAllActiveGroups()
        {
            return new SearchManager().GetAllActiveGroups().Select(g => new Group { GroupId = int.Parse(g.Key), GroupName = g.Value }).ToList();
        }
    }
}
