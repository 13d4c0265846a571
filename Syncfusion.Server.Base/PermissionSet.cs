using System;
using System.Collections.Generic;
using Syncfusion.Server.Base.Data;
using Syncfusion.Server.Base.DataClasses;

namespace Syncfusion.Server.Base
{
    public partial interface IPermissionSet
    {
        bool AddPermissionToUser(Permission permission);
    }

    /// <summary>
    /// The user and group permission rows on items, in the server's database.
    /// </summary>
    public partial class PermissionSet : IPermissionSet
    {
        private const string UserPermissionTable = "SyncDS_UserPermission";

        private readonly IQueryBuilder _queryBuilder;
        private readonly IDataProvider _dataProvider;

        public PermissionSet()
            : this(GlobalAppSettings.QueryBuilder, GlobalAppSettings.DataProvider)
        {
        }

        public PermissionSet(IQueryBuilder queryBuilder, IDataProvider dataProvider)
        {
            _queryBuilder = queryBuilder;
            _dataProvider = dataProvider;
        }

        /// <summary>Grants the user (the permission's target) its access modes; an empty item id grants on every item of the entity's type.</summary>
        public bool AddPermissionToUser(Permission permission)
        {
            var values = new Dictionary<string, object>
            {
                { "UserId", permission.TargetId },
                { "PermissionEntityId", (int)permission.PermissionEntity },
                { "PermissionAccess", (int)permission.PermissionAccess },
                { "ItemId", permission.ItemId == Guid.Empty ? (object)null : permission.ItemId }
            };
            return Convert.ToInt32(_dataProvider.ExecuteNonQuery(_queryBuilder.AddToTable(UserPermissionTable, values.Keys), values).ReturnValue) > 0;
        }
    }
}
