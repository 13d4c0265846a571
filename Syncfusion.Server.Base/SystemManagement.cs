using System;
using System.Collections.Generic;
using Syncfusion.Server.Base.Data;
using Syncfusion.Server.Base.DataClasses;

namespace Syncfusion.Server.Base
{
    /// <summary>
    /// Reads and writes the rows (key, value, modified date) of the system settings table.
    /// </summary>
    public class SystemManagement
    {
        private const string SystemSettingsTable = "SyncDS_SystemSettings";

        private readonly IQueryBuilder _queryBuilder;
        private readonly IDataProvider _dataProvider;

        public SystemManagement()
        {
            _queryBuilder = GlobalAppSettings.QueryBuilder;
            _dataProvider = GlobalAppSettings.DataProvider;
        }

        /// <summary>Whether the table has a row of the key.</summary>
        public bool IsSystemSettingsExists(string key)
        {
            var result = _dataProvider.ExecuteReaderQuery(_queryBuilder.SelectAllRecordsFromTable(SystemSettingsTable, new[] { "Key" }), new Dictionary<string, object> { { "Key", key } });
            return result.DataTable.Rows.Count > 0;
        }

        /// <summary>Same as <see cref="IsSystemSettingsExists" />.</summary>
        public bool IsPropertyExist(string key)
        {
            return IsSystemSettingsExists(key);
        }

        /// <summary>Adds a row of the key.</summary>
        public bool AddSystemSetting(string key, string value)
        {
            var values = new Dictionary<string, object> { { "Key", key }, { "Value", value }, { "ModifiedDate", DateTime.UtcNow } };
            return Convert.ToInt32(_dataProvider.ExecuteNonQuery(_queryBuilder.AddToTable(SystemSettingsTable, values.Keys), values).ReturnValue) > 0;
        }

        /// <summary>Same as <see cref="AddSystemSetting" />, with the value first.</summary>
        public bool InsertSystemSetting(string value, string key)
        {
            return AddSystemSetting(key, value);
        }

        /// <summary>Sets the value of the key's row; false when there is none.</summary>
        public bool UpdateSystemSetting(string value, string key)
        {
            var values = new Dictionary<string, object> { { "Value", value }, { "Key", key } };
            return Convert.ToInt32(_dataProvider.ExecuteNonQuery(_queryBuilder.UpdateRowInTable(SystemSettingsTable, new[] { "Value" }, new[] { "Key" }), values).ReturnValue) > 0;
        }

        /// <summary>
        /// Stamps the system language's modified date: the newer of the system's and a user's
        /// language choice is the user's language.
        /// </summary>
        public void UpdateModifiedDate()
        {
            var values = new Dictionary<string, object> { { "ModifiedDate", DateTime.UtcNow }, { "Key", SystemSettingKey.Language.ToString() } };
            _dataProvider.ExecuteNonQuery(_queryBuilder.UpdateRowInTable(SystemSettingsTable, new[] { "ModifiedDate" }, new[] { "Key" }), values);
        }

        /// <summary>The saved SAML settings, or null when none are saved.</summary>
        public SAMLSettings GetSAMLSettings()
        {
            var result = _dataProvider.ExecuteReaderQuery(_queryBuilder.SelectAllRecordsFromTable(SystemSettingsTable, new[] { "Key" }), new Dictionary<string, object> { { "Key", SystemSettingKey.SAMLSettings.ToString() } });
            var xml = result.DataTable.Rows.Count == 0 ? null : result.DataTable.Rows[0]["Value"] as string;
            return string.IsNullOrEmpty(xml) ? null : (SAMLSettings)SettingXml.Deserialize(typeof(SAMLSettings), xml);
        }

        /// <summary>Saves the SAML settings.</summary>
        public bool UpdateSAMLSettings(SAMLSettings settings)
        {
            var xml = SettingXml.Serialize(settings);
            var key = SystemSettingKey.SAMLSettings.ToString();
            return IsSystemSettingsExists(key) ? UpdateSystemSetting(xml, key) : AddSystemSetting(key, xml);
        }
    }
}
