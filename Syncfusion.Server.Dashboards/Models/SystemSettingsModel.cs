/*
 * Reads and writes the application's key/value system settings: mail, branding, locale and flag
 * values, plus an enabled flag, a recurrence type and serialised recurrence XML for three separate
 * synchronisation schedules. The readers load the whole settings table into a key-to-value
 * dictionary and turn the text back into ints, enums and bools, accepting flags stored either as
 * "True"/"False" or as "1"/"0". The writers turn values into strings and pass each key to
 * SystemManagement to update it, or to add or insert it when it is missing. GetParseSchedule is
 * the only instance method: it turns a submitted schedule form into a ScheduleItem, works out its
 * times in the session's time zone, and gives it a Recurrence object that the Update*Schedule
 * methods later serialise and store. A successful notification-restriction save also updates the
 * in-memory GlobalAppSettings.SystemSettings copy and requests a settings refresh.
 */
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Syncfusion.Server.Base;
using Syncfusion.Server.Base.DataClasses;
using Syncfusion.Server.Base.Dashboards.Scheduler;
using Syncfusion.Server.Base.Encryption;
using Syncfusion.Server.Base.Logger;

namespace Syncfusion.Server.Dashboards.Models
{
    /// <summary>
    /// Each instance holds one GlobalAppSettings and one ScheduleManagement, and only the instance
    /// method GetParseSchedule uses them; every other member is static and creates its own
    /// SystemManagement or GlobalAppSettings on each call, so those members work without creating
    /// the model.
    /// </summary>
    public class SystemSettingsModel
    {
        /// <summary>
        /// This field is built once per model from the static GlobalAppSettings.QueryBuilder and
        /// DataProvider, using whatever values they hold when the model is constructed. In this
        /// class only GetParseSchedule reads it, to map a recurrence name to its stored type id.
        /// </summary>
        private readonly
            ScheduleManagement
            _scheduleManagement =
                new ScheduleManagement
                    (
                    GlobalAppSettings
                        .QueryBuilder,
                    GlobalAppSettings.DataProvider);

        /// <summary>
        /// Each model gets its own GlobalAppSettings, which GetParseSchedule uses to look up the
        /// session time zone and to format date-time display strings.
        /// </summary>
        public SystemSettingsModel()
        {
            GlobalSettings = new GlobalAppSettings();
        }

        /// <summary>
        /// The property is settable from outside; if it is replaced with null, GetParseSchedule
        /// throws a NullReferenceException at its time-zone lookup, and its catch turns that into
        /// an empty ScheduleItem.
        /// </summary>
        public GlobalAppSettings GlobalSettings { get; set; }

        /// <summary>
        ///     Gets the azure active directory synchronization schedule details.
        /// </summary>
        /// <returns></returns>
        public static ScheduleItem GetAzureScheduledItem()
        {
            // The item is declared outside the try so that the single return at the end serves the
            // found, not-configured and failing cases alike. It reads the three keys that
            // UpdateAzureADSchedule writes.
            var scheduleItem = new ScheduleItem();
            var systemManagement = new SystemManagement();
            try
            {
                // All three keys must exist before any is read; if even one is missing, the method
                // returns a disabled schedule with no recurrence data.
                if (systemManagement.IsSystemSettingsExists(SystemSettingKey.AzureSchedulerType.ToString()) &&
                    systemManagement.IsSystemSettingsExists(SystemSettingKey.AzureScheduleXml.ToString()) &&
                    systemManagement.IsSystemSettingsExists(SystemSettingKey.IsSyncAzureWithActiveDirectory.ToString()))
                {
                    // The whole settings table is loaded even though only three keys are read.
                    // Values are kept as stored, null included, and the IsNullOrWhiteSpace checks
                    // below treat null as blank. A repeated key makes ToDictionary throw
                    // ArgumentException, which is caught and logged below.
                    var settings =
                        new GlobalAppSettings().GetSystemSettings()
                            .DataTable.AsEnumerable()
                            .Select(a => new
                            {
                                Key = a.Field<string>(GlobalAppSettings.DBColumns.DB_SystemSettings.Key),
                                Value = a.Field<string>(GlobalAppSettings.DBColumns.DB_SystemSettings.Value)
                            })
                            .ToDictionary(a => a.Key, a => a.Value);
                    // A blank type value becomes 0, and any other value that is not an integer
                    // throws into the catch below.
                    scheduleItem.RecurrenceTypeId = string.IsNullOrWhiteSpace(settings[SystemSettingKey.AzureSchedulerType.ToString()])
                        ? 0
                        : Convert
                            .ToInt32
                            (settings[
                                SystemSettingKey.AzureSchedulerType
                                    .ToString
                                ()]);
                    // Nothing here parses the XML, so malformed recurrence text reaches the caller
                    // without an error.
                    scheduleItem.RecurrenceInfo = settings[SystemSettingKey.AzureScheduleXml.ToString()];
                    // The flag is stored either as "True"/"False" or as "1"/"0"; a value that is
                    // neither throws into the catch, which returns the item with whatever fields
                    // were already set.
                    scheduleItem.IsEnabled = !string.IsNullOrWhiteSpace(settings[SystemSettingKey.IsSyncAzureWithActiveDirectory.ToString()])
                        ?
                        (bool.TryParse(settings[
                            SystemSettingKey
                                .IsSyncAzureWithActiveDirectory
                                .ToString
                            ()],
                            out
                                bool isAzureSyncEnabled)
                            ? isAzureSyncEnabled
                            : int.Parse(settings[
                                SystemSettingKey.IsSyncAzureWithActiveDirectory.ToString()]) == 1)
                        : false;
                }
                else
                {
                    // All three fields are assigned explicitly, so the not-configured result does
                    // not depend on ScheduleItem's own defaults.
                    scheduleItem.RecurrenceTypeId = 0;
                    scheduleItem.RecurrenceInfo = string.Empty;
                    scheduleItem.IsEnabled = false;
                }
            }
            catch (Exception exception)
            {
                // The extra text is " Status - " joined with false, which gives " Status - False";
                // the exception is only logged and is not rethrown.
                LogExtension.LogError(
                    "Error while getting azure active directory synchronization schedule", exception,
                    MethodBase.GetCurrentMethod(),
                    " Status - " + false);
            }
            // Callers get an item in every case, so a failure can be told apart from a schedule
            // that is not configured only through the log.
            return scheduleItem;
        }

        /// <summary>
        ///     Gets the database synchronization schedule details.
        /// </summary>
        /// <returns></returns>
        public static ScheduleItem GetDatabaseScheduledItem()
        {
            // This method mirrors GetAzureScheduledItem, using the keys that
            // UpdateDatabaseSchedule writes. The key name DatabaseScheduleXML ends in upper-case
            // XML, unlike ScheduleXml and AzureScheduleXml, and ToString gives the name exactly as
            // spelled.
            var scheduleItem = new ScheduleItem();
            var systemManagement = new SystemManagement();
            try
            {
                // Same rules as the Azure lookup: all three database keys must exist, or the item
                // stays disabled and empty.
                if (systemManagement.IsSystemSettingsExists(SystemSettingKey.DatabaseSchedulerType.ToString()) &&
                    systemManagement.IsSystemSettingsExists(SystemSettingKey.DatabaseScheduleXML.ToString()) &&
                    systemManagement.IsSystemSettingsExists(SystemSettingKey.IsSyncDb.ToString()))
                {
                    // The indexers below rely on the three existence checks above; a key that is
                    // missing at this point throws KeyNotFoundException into the catch.
                    var settings =
                        new GlobalAppSettings().GetSystemSettings()
                            .DataTable.AsEnumerable()
                            .Select(a => new
                            {
                                Key = a.Field<string>(GlobalAppSettings.DBColumns.DB_SystemSettings.Key),
                                Value = a.Field<string>(GlobalAppSettings.DBColumns.DB_SystemSettings.Value)
                            })
                            .ToDictionary(a => a.Key, a => a.Value);

                    // For example, a stored "2" gives RecurrenceTypeId 2 and a blank or null value
                    // gives 0, the same kind of id that GetParseSchedule obtains from
                    // GetRecurrenceTypeId.
                    scheduleItem.RecurrenceTypeId = string.IsNullOrWhiteSpace(settings[SystemSettingKey.DatabaseSchedulerType.ToString()])
                        ? 0
                        : Convert
                            .ToInt32
                            (settings[
                                SystemSettingKey
                                    .DatabaseSchedulerType
                                    .ToString
                                ()]);
                    scheduleItem.RecurrenceInfo = settings[SystemSettingKey.DatabaseScheduleXML.ToString()];
                    // For example, "True" or "true" gives true through bool.TryParse, "1" gives
                    // true and "0" gives false through int.Parse, and a blank or null value gives
                    // false without any parsing.
                    scheduleItem.IsEnabled = !string.IsNullOrWhiteSpace(settings[SystemSettingKey.IsSyncDb.ToString()])
                        ?
                        (bool.TryParse(settings[
                            SystemSettingKey
                                .IsSyncDb
                                .ToString
                            ()],
                            out
                                bool isDatabaseSyncEnabled)
                            ? isDatabaseSyncEnabled
                            : int.Parse(settings[
                                SystemSettingKey.IsSyncDb.ToString()]) == 1)
                        : false;
                }
                else
                {
                    scheduleItem.RecurrenceTypeId = 0;
                    scheduleItem.RecurrenceInfo = string.Empty;
                    scheduleItem.IsEnabled = false;
                }
            }
            catch (Exception exception)
            {
                LogExtension.LogError(
                    "Error while getting database synchronization schedule", exception,
                    MethodBase.GetCurrentMethod(),
                    " Status - " + false);
            }
            return scheduleItem;
        }

        /// <summary>
        ///     Gets the active directory synchronization schedule details.
        /// </summary>
        /// <returns></returns>
        public static ScheduleItem GetScheduledItem()
        {
            // It reads the SchedulerType, ScheduleXml and IsSyncAce keys, which are the ones
            // UpdateActiveDirectorySchedule writes.
            var scheduleItem = new ScheduleItem();
            var systemManagement = new SystemManagement();
            try
            {
                // Same rules as the Azure lookup, using the active directory keys.
                if (systemManagement.IsSystemSettingsExists(SystemSettingKey.SchedulerType.ToString()) &&
                    systemManagement.IsSystemSettingsExists(SystemSettingKey.ScheduleXml.ToString()) &&
                    systemManagement.IsSystemSettingsExists(SystemSettingKey.IsSyncAce.ToString()))
                {
                    // A row whose Key column is null makes ToDictionary throw
                    // ArgumentNullException, which is caught and logged like any other error.
                    var settings =
                        new GlobalAppSettings().GetSystemSettings()
                            .DataTable.AsEnumerable()
                            .Select(a => new
                            {
                                Key = a.Field<string>(GlobalAppSettings.DBColumns.DB_SystemSettings.Key),
                                Value = a.Field<string>(GlobalAppSettings.DBColumns.DB_SystemSettings.Value)
                            })
                            .ToDictionary(a => a.Key, a => a.Value);

                    // Convert.ToInt32 allows leading and trailing white space, so a stored " 4"
                    // still gives 4, while text such as "4.0" throws FormatException into the
                    // catch.
                    scheduleItem.RecurrenceTypeId = string.IsNullOrWhiteSpace(settings[SystemSettingKey.SchedulerType.ToString()]) ? 0 : Convert.ToInt32(settings[SystemSettingKey.SchedulerType.ToString()]);
                    scheduleItem.RecurrenceInfo = settings[SystemSettingKey.ScheduleXml.ToString()];
                    // The out variable isAceEnabled is used only when TryParse succeeds; otherwise
                    // int.Parse decides, so a value such as "yes" throws FormatException into the
                    // catch.
                    scheduleItem.IsEnabled = !string.IsNullOrWhiteSpace(settings[SystemSettingKey.IsSyncAce.ToString()])
                        ? (bool.TryParse(settings[SystemSettingKey.IsSyncAce.ToString()], out bool isAceEnabled) ? isAceEnabled : int.Parse(settings[SystemSettingKey.IsSyncAce.ToString()]) == 1)
                        : false;
                }
                else
                {
                    scheduleItem.RecurrenceTypeId = 0;
                    scheduleItem.RecurrenceInfo = string.Empty;
                    scheduleItem.IsEnabled = false;
                }
            }
            catch (Exception exception)
            {
                LogExtension.LogError("Error while getting active directory synchronization schedule", exception, MethodBase.GetCurrentMethod(), " Status - " + false);
            }
            return scheduleItem;
        }

        /// <summary>
        ///     Gets the system settings.
        /// </summary>
        /// <returns></returns>
        public static SystemSettings GetSystemSettings()
        {
            // Blank or null values become empty strings, so the plain indexers below never see
            // null, but a key missing from the table throws KeyNotFoundException; only MachineName
            // and HostDomain are read with a presence check.
            var systemSettings =
                new GlobalAppSettings().GetSystemSettings()
                    .DataTable.AsEnumerable()
                    .Select(a => new
                    {
                        Key = a.Field<string>(GlobalAppSettings.DBColumns.DB_SystemSettings.Key),
                        Value = string.IsNullOrWhiteSpace(a.Field<string>(GlobalAppSettings.DBColumns.DB_SystemSettings.Value))
                            ? string.Empty
                            : a.Field<string>(GlobalAppSettings.DBColumns.DB_SystemSettings.Value),
                        ModifiedDate = a.Field<DateTime>(GlobalAppSettings.DBColumns.DB_SystemSettings.ModifiedDate).ToString()
                    })
                    .ToDictionary(a => a.Key, a => a.Value);

            // A single local, parsedFlag, is shared as the out target for every TryParse below;
            // each ternary reads it straight after its own TryParse, so the order within each
            // expression matters.
            bool parsedFlag=false;
            // No try/catch surrounds this initializer, so any lookup or conversion error leaves
            // the method and no partly built SystemSettings is returned. Blank values arrive as
            // empty strings, so ActivationExpirationDays, MailSettingsAuthType and ActivationType
            // throw FormatException when blank. So do the flags, because their int.Parse fallback
            // cannot read an empty string. Only the port is guarded: an empty or "0" value gives
            // 25 and "587" gives 587. Both enums are plain casts of the stored integer, for
            // example "1" becomes (ActivationType)1.
            var setting = new SystemSettings
                          {
                              OrganizationName = systemSettings[SystemSettingKey.OrganizationName.ToString()],
                              LoginLogo = systemSettings[SystemSettingKey.LoginLogo.ToString()],
                              MainScreenLogo = systemSettings[SystemSettingKey.MainScreenLogo.ToString()],
                              FavIcon = systemSettings[SystemSettingKey.FavIcon.ToString()],
                              WelcomeNoteText = systemSettings[SystemSettingKey.WelcomeNoteText.ToString()],
                              Language = systemSettings[SystemSettingKey.Language.ToString()],
                              TimeZone = systemSettings[SystemSettingKey.TimeZone.ToString()],
                              DateFormat = systemSettings[SystemSettingKey.DateFormat.ToString()],
                              BaseUrl = systemSettings[SystemSettingKey.BaseUrl.ToString()],
                              ActivationExpirationDays = Convert.ToInt32(
                                  systemSettings[SystemSettingKey.ActivationExpirationDays.ToString()]),
                              MailSettingsAddress =
                                  systemSettings[SystemSettingKey.MailSettingsAddress.ToString()],
                              MailSettingsUserName =
                                  systemSettings[SystemSettingKey.MailSettingsUserName.ToString()],
                              MailSettingsHost =
                                  systemSettings[SystemSettingKey.MailSettingsHost.ToString()],
                              MailSettingsSenderName =
                                  systemSettings[SystemSettingKey.MailSettingsSenderName.ToString()],
                              MailSettingsPort = string.IsNullOrEmpty(systemSettings[SystemSettingKey.MailSettingsPort.ToString()]) ||
                                                 Convert.ToInt32(
                                  systemSettings[SystemSettingKey.MailSettingsPort.ToString()]) ==
                                                 0
                                                     ? 25
                                                     :
                                                     Convert.ToInt32(
                                                         systemSettings[
                                                             SystemSettingKey.MailSettingsPort.ToString()]),
                              MailSettingsAuthType =
                                  (MailSettingsAuthType)(Convert.ToInt32(
                                      systemSettings[SystemSettingKey.MailSettingsAuthType.ToString()])),
                              MailSettingsIsSecureAuthentication =
                                  bool.TryParse( systemSettings[
                                          SystemSettingKey
                                              .MailSettingsIsSecureAuthentication.ToString()],
                                      out parsedFlag)
                                      ? parsedFlag
                                      : int.Parse( systemSettings[
                                          SystemSettingKey
                                              .MailSettingsIsSecureAuthentication.ToString()]) == 1,
                              MachineName = systemSettings
                                  .ContainsKey
                                  (SystemSettingKey.MachineName
                                      .ToString())
                                  ? systemSettings[SystemSettingKey.MachineName.ToString()]
                                  : string.Empty,
                              HostDomain = systemSettings.ContainsKey
                                  (SystemSettingKey.HostDomain
                                      .ToString())
                                  ? systemSettings[SystemSettingKey.HostDomain.ToString()]
                                  : string.Empty,
                              IsSecureConnection =
                                  bool.TryParse( systemSettings[
                                          SystemSettingKey.IsSecureConnection.ToString()],
                                      out parsedFlag)
                                      ? parsedFlag
                                      : int.Parse( systemSettings[
                                          SystemSettingKey.IsSecureConnection.ToString()]) == 1,
                              IsEnablePoweredBySyncfusion =
                                  bool.TryParse( systemSettings[
                                          SystemSettingKey
                                              .IsEnablePoweredBySyncfusion.ToString()],
                                      out parsedFlag)
                                      ? parsedFlag
                                      : int.Parse( systemSettings[
                                          SystemSettingKey
                                              .IsEnablePoweredBySyncfusion.ToString()]) == 1,
                              IsEnableCopyrightInfo =
                                  bool.TryParse( systemSettings[
                                          SystemSettingKey
                                              .IsEnableCopyrightInfo.ToString()],
                                      out parsedFlag)
                                      ? parsedFlag
                                      : int.Parse( systemSettings[
                                          SystemSettingKey
                                              .IsEnableCopyrightInfo.ToString()]) == 1,
                              ActivationType =
                                  (ActivationType)Convert.ToInt32(systemSettings[SystemSettingKey.ActivationType.ToString()]),
                              InstallationFolder =
                                  systemSettings[SystemSettingKey.InstallationFolder.ToString()],
                              CopyrightInformation =
                                  systemSettings[SystemSettingKey.CopyrightInformation.ToString()],
                              IsMarkItemsPublic = bool.TryParse( systemSettings[
                                      SystemSettingKey
                                          .IsMarkItemsPublic.ToString()],
                                  out parsedFlag)
                                  ? parsedFlag
                                  : int.Parse( systemSettings[
                                      SystemSettingKey.IsMarkItemsPublic.ToString()]) == 1,
                              TimeFormat = bool.TryParse(
                                      systemSettings[
                                          SystemSettingKey
                                              .TimeFormat
                                              .ToString()],
                                      out parsedFlag)
                                  ? parsedFlag
                                  : int.Parse( systemSettings[
                                      SystemSettingKey
                                          .TimeFormat
                                          .ToString()]) == 1
                          };

            // Directory connection details are filled in only when a record exists; otherwise
            // those properties keep their defaults.
            var activedirectoryDetail = new UserManagement().GetActiveDirectoryDetails();
            // GetActiveDirectoryDetails runs on every read, including the read that
            // UpdateSystemSettings makes only to compare Language.
            if (activedirectoryDetail != null)
            {
                // The user name and password are copied exactly as the UserManagement call returns
                // them; this method applies no transformation to them.
                setting.ActiveDirectoryUserName =
                    activedirectoryDetail.UserName;
                setting.ActiveDirectoryPassword =
                    activedirectoryDetail.Password;
                setting.LdapUrl = activedirectoryDetail.LdapUrl;
                setting.DistinguishedName =
                    activedirectoryDetail.DistinguishedName;
                setting.EnableSsl = activedirectoryDetail.EnableSsl;
                setting.PortNo = activedirectoryDetail.PortNo;
            }
            // The returned object is newly built from storage on each call and is separate from
            // GlobalAppSettings.SystemSettings, which this method does not update.
            return setting;
        }

        /// <summary>
        ///     check if mail settings already exist
        /// </summary>
        /// <returns></returns>
        public static string MailSettingsExist()
        {
            // The check reads the cached GlobalAppSettings.SystemSettings rather than storage, so
            // a save made through UpdateSystemSettings shows up here only after that copy has been
            // refreshed.
            try
            {
                // Address, host and sender name must all be non-blank. User name and password are
                // not checked, so settings without credentials still count as configured.
                if (
                    !string.IsNullOrWhiteSpace(GlobalAppSettings.SystemSettings.MailSettingsAddress) &&
                    !string.IsNullOrWhiteSpace(GlobalAppSettings.SystemSettings.MailSettingsHost) &&
                    !string.IsNullOrWhiteSpace(GlobalAppSettings.SystemSettings.MailSettingsSenderName))
                {
                    // A port is an int, so its string form is never blank and this check always
                    // passes once the three text fields are set.
                    if (!string.IsNullOrWhiteSpace(GlobalAppSettings.SystemSettings.MailSettingsPort.ToString()))
                    {
                        // The result is one of two literal strings, "success" or "failure", not a
                        // bool.
                        return "success";
                    }
                }
                return "failure";
            }
            catch (Exception ex)
            {
                LogExtension.LogError("Error while checking mail settings", ex, MethodBase.GetCurrentMethod(),
                    string.Empty);
                // Any exception, for example from a null GlobalAppSettings.SystemSettings, is
                // logged and reported exactly as incomplete settings are.
                return "failure";
            }
        }

        /// <summary>
        ///     Updates the active directory schedule.
        /// </summary>
        /// <param name="scheduleSettings">The schedule settings.</param>
        public static void UpdateActiveDirectorySchedule(ScheduleItem scheduleSettings)
        {
            // Update and add take their arguments in opposite orders: UpdateSystemSetting takes
            // (value, key) but AddSystemSetting takes (key, value). Swapping them in a call would
            // store the key name as the value.
            var systemManagement = new SystemManagement();

            // The enabled flag is always written, even when disabling, so turning sync off needs
            // no recurrence data.
            if (systemManagement.IsSystemSettingsExists(SystemSettingKey.IsSyncAce.ToString()))
            {
                // IsEnabled.ToString() stores "True" or "False", and GetScheduledItem reads that
                // back through bool.TryParse.
                systemManagement.UpdateSystemSetting(scheduleSettings.IsEnabled.ToString(),
                    SystemSettingKey.IsSyncAce.ToString());
            }
            else
            {
                // There is no try/catch here, so if a later write throws, this flag stays saved
                // while the type and XML keep their previous values.
                systemManagement.AddSystemSetting(SystemSettingKey.IsSyncAce.ToString(),
                    scheduleSettings.IsEnabled.ToString());
            }

            // The type and XML are written only when enabled, so disabling keeps the last saved
            // recurrence in place for the next time sync is turned on.
            if (scheduleSettings.IsEnabled)
            {
                // For example, a RecurrenceTypeId of 3 is stored as the text "3", which
                // GetScheduledItem converts back with Convert.ToInt32.
                if (systemManagement.IsSystemSettingsExists(SystemSettingKey.SchedulerType.ToString()))
                {
                    systemManagement.UpdateSystemSetting(scheduleSettings.RecurrenceTypeId.ToString(),
                        SystemSettingKey.SchedulerType.ToString());
                }
                else
                {
                    systemManagement.AddSystemSetting(SystemSettingKey.SchedulerType.ToString(),
                        scheduleSettings.RecurrenceTypeId.ToString());
                }

                if (systemManagement.IsSystemSettingsExists(SystemSettingKey.ScheduleXml.ToString()))
                {
                    // Recurrence is serialised at save time and stored as XML; the
                    // Get*ScheduledItem methods return that string unchanged as RecurrenceInfo.
                    systemManagement.UpdateSystemSetting(
                        ScheduleHelper.XMLSerializer(scheduleSettings.Recurrence),
                        SystemSettingKey.ScheduleXml.ToString());
                }
                else
                {
                    // Only Recurrence is serialised; any RecurrenceInfo text on the incoming item
                    // is ignored when saving.
                    systemManagement.AddSystemSetting(SystemSettingKey.ScheduleXml.ToString(),
                        ScheduleHelper.XMLSerializer(scheduleSettings.Recurrence));
                }
            }
        }

        /// <summary>
        ///     Updates the azure AD schedule.
        /// </summary>
        /// <param name="scheduleSettings">The schedule settings.</param>
        public static void UpdateAzureADSchedule(ScheduleItem scheduleSettings)
        {
            // This method writes the three keys that GetAzureScheduledItem reads back, with the
            // same argument orders for update and add as the active directory method.
            var systemManagement = new SystemManagement();

            // Same write order as the active directory schedule: flag first, then type and XML
            // only when enabled.
            if (systemManagement.IsSystemSettingsExists(SystemSettingKey.IsSyncAzureWithActiveDirectory.ToString()))
            {
                systemManagement.UpdateSystemSetting(scheduleSettings.IsEnabled.ToString(),
                    SystemSettingKey.IsSyncAzureWithActiveDirectory.ToString());
            }
            else
            {
                systemManagement.AddSystemSetting(
                    SystemSettingKey.IsSyncAzureWithActiveDirectory
                        .ToString(),
                    scheduleSettings.IsEnabled.ToString());
            }

            // Disabling writes only "False" to the flag, so GetAzureScheduledItem then reports
            // IsEnabled false but still returns the stored type and XML. If the type or XML key
            // was never written, it returns 0 and an empty string instead.
            if (scheduleSettings.IsEnabled)
            {
                if (systemManagement.IsSystemSettingsExists(SystemSettingKey.AzureSchedulerType.ToString()))
                {
                    systemManagement.UpdateSystemSetting(scheduleSettings.RecurrenceTypeId.ToString(),
                        SystemSettingKey.AzureSchedulerType.ToString());
                }
                else
                {
                    systemManagement.AddSystemSetting(SystemSettingKey.AzureSchedulerType.ToString(),
                        scheduleSettings.RecurrenceTypeId.ToString());
                }

                if (systemManagement.IsSystemSettingsExists(SystemSettingKey.AzureScheduleXml.ToString()))
                {
                    systemManagement.UpdateSystemSetting(
                        ScheduleHelper.XMLSerializer(scheduleSettings.Recurrence),
                        SystemSettingKey.AzureScheduleXml.ToString());
                }
                else
                {
                    systemManagement.AddSystemSetting(SystemSettingKey.AzureScheduleXml.ToString(),
                        ScheduleHelper.XMLSerializer(scheduleSettings.Recurrence));
                }
            }
        }

        /// <summary>
        ///     Updates the database schedule.
        /// </summary>
        /// <param name="scheduleSettings">The schedule settings.</param>
        public static void UpdateDatabaseSchedule(ScheduleItem scheduleSettings)
        {
            // This method writes IsSyncDb, DatabaseSchedulerType and DatabaseScheduleXML, which
            // are the keys GetDatabaseScheduledItem reads back.
            var systemManagement = new SystemManagement();

            // Same write order as the active directory schedule: flag first, then type and XML
            // only when enabled.
            if (systemManagement.IsSystemSettingsExists(SystemSettingKey.IsSyncDb.ToString()))
            {
                systemManagement.UpdateSystemSetting(scheduleSettings.IsEnabled.ToString(),
                    SystemSettingKey.IsSyncDb.ToString());
            }
            else
            {
                systemManagement.AddSystemSetting(SystemSettingKey.IsSyncDb.ToString(),
                    scheduleSettings.IsEnabled.ToString());
            }

            if (scheduleSettings.IsEnabled)
            {
                if (systemManagement.IsSystemSettingsExists(SystemSettingKey.DatabaseSchedulerType.ToString()))
                {
                    systemManagement.UpdateSystemSetting(scheduleSettings.RecurrenceTypeId.ToString(),
                        SystemSettingKey.DatabaseSchedulerType.ToString());
                }
                else
                {
                    systemManagement.AddSystemSetting(SystemSettingKey.DatabaseSchedulerType.ToString(),
                        scheduleSettings.RecurrenceTypeId.ToString());
                }

                if (systemManagement.IsSystemSettingsExists(SystemSettingKey.DatabaseScheduleXML.ToString()))
                {
                    systemManagement.UpdateSystemSetting(
                        ScheduleHelper.XMLSerializer(scheduleSettings.Recurrence),
                        SystemSettingKey.DatabaseScheduleXML.ToString());
                }
                else
                {
                    systemManagement.AddSystemSetting(SystemSettingKey.DatabaseScheduleXML.ToString(),
                        ScheduleHelper.XMLSerializer(scheduleSettings.Recurrence));
                }
            }
        }

        /// <summary>
        ///     Updates the global notification settings.
        /// </summary>
        /// <param name="notificationSettings">The notification settings.</param>
        /// <param name="notificationAdministration">The notification administration.</param>
        /// <returns></returns>
        public static bool UpdateGlobalNotificationSettings(NotificationSettings notificationSettings,
            NotificationAdministration notificationAdministration)
        {
            // The two writes are independent: a failed first write does not stop the second, and
            // nothing is rolled back if the second one fails.
            try
            {
                var systemManagement = new SystemManagement();

                // The settings are serialised to XML text for storage, while the in-memory copy
                // below keeps the object itself.
                var notificationXMLData =
                    NotificationSerializer.NotificationXmlSerializer(notificationSettings);
                // This is an update only, so the DefaultNotificationSettings key is never added
                // here; if the row is absent, the returned status is the only sign that nothing
                // was written.
                var status = systemManagement.UpdateSystemSetting(notificationXMLData,
                    SystemSettingKey.DefaultNotificationSettings.ToString());
                // The in-memory copy is updated only when the stored write succeeds, so memory
                // never runs ahead of storage.
                if (status)
                {
                    GlobalAppSettings.SystemSettings.DefaultNotificationSettings = notificationSettings;
                }

                var restrictionSettingsXMLSerialize =
                    NotificationSerializer.NotificationRestrictionXmlSerializer(
                        notificationAdministration);
                var restrictionSettingsUpdated = systemManagement.UpdateSystemSetting(restrictionSettingsXMLSerialize,
                    SystemSettingKey.NotificationAdministration.ToString());
                // The return value reflects only the restriction write; a failed
                // notification-settings write still returns true when the restriction write
                // succeeds.
                if (restrictionSettingsUpdated)
                {
                    GlobalAppSettings.SystemSettings.NotificationAdministration =
                        notificationAdministration;
                    // Other instances are told to reload settings only after the restriction
                    // settings are saved.
                    ApiHandler.WebClientApiRequest(new object(), "/api/refresh-system-settings");
                }
                return restrictionSettingsUpdated;
            }
            catch (Exception ex)
            {
                // An exception at any point, including after the first write has been saved, is
                // logged and reported as false.
                LogExtension.LogError("Error while updating the global notification settings", ex,
                    MethodBase.GetCurrentMethod(),
                    string.Empty);
                return false;
            }
        }

        /// <summary>
        ///     Updates the kerberos settings.
        /// </summary>
        /// <param name="updatedSystemSettings">The updated system settings.</param>
        public static void UpdateKerberosSettings(SystemSettings updatedSystemSettings)
        {
            // Existence is checked with IsPropertyExist, and missing keys are created with
            // InsertSystemSetting(value, key). Its argument order matches UpdateSystemSetting,
            // unlike the schedule methods, which use IsSystemSettingsExists and
            // AddSystemSetting(key, value).
            SystemManagement systemManagement = new SystemManagement();
            // These two keys may be absent in existing data, so each is inserted on first save
            // rather than updated.
            if (systemManagement.IsPropertyExist(SystemSettingKey.MachineName.ToString()))
            {
                // Null or empty names are passed through as given, and GetSystemSettings later
                // maps a blank stored value to an empty string.
                systemManagement.UpdateSystemSetting(updatedSystemSettings.MachineName, SystemSettingKey.MachineName.ToString());
            }
            else
            {
                systemManagement.InsertSystemSetting(updatedSystemSettings.MachineName, SystemSettingKey.MachineName.ToString());
            }

            // HostDomain is checked separately, so one of the two keys can be updated while the
            // other is inserted.
            if (systemManagement.IsPropertyExist(SystemSettingKey.HostDomain.ToString()))
            {
                systemManagement.UpdateSystemSetting(updatedSystemSettings.HostDomain, SystemSettingKey.HostDomain.ToString());
            }
            else
            {
                systemManagement.InsertSystemSetting(updatedSystemSettings.HostDomain, SystemSettingKey.HostDomain.ToString());
            }
        }

        /// <summary>
        ///     updates the system settings
        /// </summary>
        /// <param name="updatedSystemSettings"></param>
        public static void UpdateSystemSettings(SystemSettings updatedSystemSettings)
        {
            // The update-only calls here assume every key already exists; unlike the Kerberos and
            // schedule keys, none of them is inserted when missing.
            var systemManagement = new SystemManagement();

            // Each call updates one key. There is no try/catch, so an exception stops the
            // sequence, leaving earlier keys saved and later ones unchanged.
            systemManagement.UpdateSystemSetting(updatedSystemSettings.MailSettingsHost,
                SystemSettingKey.MailSettingsHost.ToString());
            // The port is stored as its integer text, for example 587 as "587"; a stored 0 reads
            // back as 25 in GetSystemSettings.
            systemManagement.UpdateSystemSetting(updatedSystemSettings.MailSettingsPort.ToString(),
                SystemSettingKey.MailSettingsPort.ToString());
            systemManagement.UpdateSystemSetting(updatedSystemSettings.MailSettingsSenderName,
                SystemSettingKey.MailSettingsSenderName.ToString());
            // The enum is stored as its numeric value, for example a member with value 2 as "2",
            // which matches the integer cast GetSystemSettings uses when reading it back.
            systemManagement.UpdateSystemSetting(((int)updatedSystemSettings.MailSettingsAuthType).ToString(),
                SystemSettingKey.MailSettingsAuthType.ToString());
            systemManagement.UpdateSystemSetting(updatedSystemSettings.MailSettingsUserName,
                SystemSettingKey.MailSettingsUserName.ToString());

            // A blank password leaves the stored one unchanged, so the form can be submitted
            // without entering the password again.
            if (!string.IsNullOrWhiteSpace(updatedSystemSettings.MailSettingsPassword))
            {
                // The password is encrypted with a 128-bit key before it is stored;
                // GetSystemSettings does not read MailSettingsPassword at all.
                systemManagement.UpdateSystemSetting(
                    TokenCryptography.DoEncryption(updatedSystemSettings.MailSettingsPassword,
                        EncryptionKeyLength.Key128Bits),
                    SystemSettingKey.MailSettingsPassword.ToString());
            }

            // Flags are stored as "True" or "False", and GetSystemSettings reads them back through
            // bool.TryParse.
            systemManagement.UpdateSystemSetting(
                updatedSystemSettings.MailSettingsIsSecureAuthentication.ToString(),
                SystemSettingKey.MailSettingsIsSecureAuthentication.ToString());
            systemManagement.UpdateSystemSetting(updatedSystemSettings.MailSettingsAddress,
                SystemSettingKey.MailSettingsAddress.ToString());
            systemManagement.UpdateSystemSetting(updatedSystemSettings.OrganizationName,
                SystemSettingKey.OrganizationName.ToString());
            systemManagement.UpdateSystemSetting(updatedSystemSettings.LoginLogo,
                SystemSettingKey.LoginLogo.ToString());
            systemManagement.UpdateSystemSetting(updatedSystemSettings.MainScreenLogo,
                SystemSettingKey.MainScreenLogo.ToString());
            systemManagement.UpdateSystemSetting(updatedSystemSettings.FavIcon,
                SystemSettingKey.FavIcon.ToString());
            systemManagement.UpdateSystemSetting(updatedSystemSettings.WelcomeNoteText,
                SystemSettingKey.WelcomeNoteText.ToString());
            systemManagement.UpdateSystemSetting(updatedSystemSettings.DateFormat,
                SystemSettingKey.DateFormat.ToString());
            systemManagement.UpdateSystemSetting(updatedSystemSettings.BaseUrl,
                SystemSettingKey.BaseUrl.ToString());
            systemManagement.UpdateSystemSetting(updatedSystemSettings.TimeZone,
                SystemSettingKey.TimeZone.ToString());
            systemManagement.UpdateSystemSetting(updatedSystemSettings.IsSecureConnection.ToString(),
                SystemSettingKey.IsSecureConnection.ToString());
            systemManagement.UpdateSystemSetting(updatedSystemSettings.IsEnablePoweredBySyncfusion.ToString(),
                SystemSettingKey.IsEnablePoweredBySyncfusion.ToString());
            systemManagement.UpdateSystemSetting(updatedSystemSettings.IsEnableCopyrightInfo.ToString(),
                SystemSettingKey.IsEnableCopyrightInfo.ToString());
            // TimeFormat is a bool in this model and is saved like the other flags. After this
            // write, GetSystemSettings reloads all settings for the language check, so a stored
            // value it cannot convert throws only after every write above has been made.
            systemManagement.UpdateSystemSetting(updatedSystemSettings.TimeFormat.ToString(),
                SystemSettingKey.TimeFormat.ToString());
            // This reads the settings again from storage to compare; the modified date is stamped
            // only when the language really changes.
            if (GetSystemSettings().Language != updatedSystemSettings.Language)
            {
                // GetSystemSettings turns a blank stored language into an empty string, so a null
                // Language on the input counts as a change and is written.
                systemManagement.UpdateSystemSetting(updatedSystemSettings.Language,
                    SystemSettingKey.Language.ToString());

                // The modified date is updated only on a language change, and only after the new
                // language has been written.
                systemManagement.UpdateModifiedDate();
            }
        }

        /// <summary>
        ///     Parses the submitted schedule details into a schedule item.
        /// </summary>
        /// <param name="scheduleItem"></param>
        /// <returns></returns>
        public dynamic GetParseSchedule(dynamic scheduleItem)
        {
            // All parsing sits in one try, so a bad form value, an unknown time zone or a
            // scheduling error returns a new, unfilled ScheduleItem instead of throwing. The form
            // fields are bound at run time through dynamic.
            try
            {
                // The item carries the type id, dates and display strings for the caller, while
                // the Schedule object becomes its Recurrence.
                var item = new ScheduleItem();
                var schedule = new Schedule();

                // An unknown RecurrenceType matches no case, so the schedule keeps its default
                // type and the item keeps its default recurrence type id, and parsing still goes
                // on to the start date.
                switch (scheduleItem["RecurrenceType"].Value.ToString())
                {
                    // String case labels match exactly and are case-sensitive, so a RecurrenceType
                    // of "hourly" matches no case.
                    case "Hourly":
                        // The hourly interval arrives as a time-span string and is turned into
                        // whole minutes; for example "01:30:00" gives 90, and any seconds part is
                        // dropped.
                        schedule.HourlySchedule = new HourlySchedule
                                                  {
                                                      MinutesInterval =
                                                          Convert.ToInt32(
                                                              TimeSpan.Parse(scheduleItem["RecurrenceInterval"].Value)
                                                                  .TotalMinutes)
                                                  };
                        schedule.Type = TaskScheduleType.Hourly;
                        // Each branch passes GetRecurrenceTypeId the same text as its case label,
                        // so the type id follows the submitted recurrence name.
                        item.RecurrenceTypeId = _scheduleManagement.GetRecurrenceTypeId("Hourly");
                        break;
                    case "Daily":
                        // Only this branch converts the indexed value itself rather than its
                        // .Value, unlike the other recurrence types.
                        schedule.DailySchedule = new DailySchedule
                                                 {
                                                     DaysInterval =
                                                         Convert.ToInt32(
                                                             scheduleItem["RecurrenceInterval"])
                                                 };
                        schedule.Type = TaskScheduleType.Daily;
                        item.RecurrenceTypeId = _scheduleManagement.GetRecurrenceTypeId("Daily");
                        break;
                    // A weekdays-only recurrence reads no interval or day fields from the form.
                    case "DailyWeekDay":
                        schedule.DailyWeekdaySchedule = new DailyWeekdaySchedule { WeekDay = true };
                        schedule.Type = TaskScheduleType.DailyWeekday;
                        item.RecurrenceTypeId = _scheduleManagement.GetRecurrenceTypeId("DailyWeekDay");
                        break;
                    case "Weekly":
                        // Each day flag is converted with Convert.ToBoolean. For example, Monday
                        // and Friday "true" with RecurrenceInterval "2" give those two days set
                        // and WeeksInterval 2.
                        schedule.WeeklySchedule = new WeeklySchedule
                                                  {
                                                      DaysOfWeek = new DaysOfWeek
                                                                   {
                                                                       Monday = Convert.ToBoolean(
                                                                           scheduleItem["Monday"].Value),
                                                                       Tuesday = Convert.ToBoolean(
                                                                           scheduleItem["Tuesday"].Value),
                                                                       Wednesday = Convert.ToBoolean(
                                                                           scheduleItem["Wednesday"].Value),
                                                                       Thursday = Convert.ToBoolean(
                                                                           scheduleItem["Thursday"].Value),
                                                                       Friday = Convert.ToBoolean(
                                                                           scheduleItem["Friday"].Value),
                                                                       Saturday = Convert.ToBoolean(
                                                                           scheduleItem["Saturday"].Value),
                                                                       Sunday = Convert.ToBoolean(
                                                                           scheduleItem["Sunday"].Value),
                                                                   },
                                                      WeeksInterval =
                                                          Convert.ToInt32(scheduleItem["RecurrenceInterval"].Value)
                                                  };

                        schedule.Type = TaskScheduleType.Weekly;
                        item.RecurrenceTypeId = _scheduleManagement.GetRecurrenceTypeId("Weekly");
                        break;
                    case "Monthly":
                        // DayOfMonth comes from the DaysOfMonth field and Months from
                        // RecurrenceInterval, so "15" and "3" give DayOfMonth 15 and Months 3;
                        // neither value is range-checked here.
                        schedule.MonthlySchedule = new MonthlySchedule
                                                   {
                                                       DayOfMonth =
                                                           Convert.ToInt32(
                                                               scheduleItem["DaysOfMonth"].Value),
                                                       Months =
                                                           Convert.ToInt32(
                                                               scheduleItem["RecurrenceInterval"].Value)
                                                   };

                        schedule.Type = TaskScheduleType.Monthly;
                        item.RecurrenceTypeId = _scheduleManagement.GetRecurrenceTypeId("Monthly");
                        break;
                    case "MonthlyDOW":
                        // The day and week names come from the DayOfWeek and WeekOfMonth fields
                        // and go through ScheduleManagement.ParseEnum before the cast; any
                        // exception there goes to the catch.
                        var dayOfWeek = (DayOfTheWeek)ScheduleManagement.ParseEnum<DayOfTheWeek>(scheduleItem["DayOfWeek"].Value);
                        var weekOfMonth = (WeekOfMonth)ScheduleManagement.ParseEnum<WeekOfMonth>(scheduleItem["WeekOfMonth"].Value);

                        schedule.MonthlyDowSchedule = new MonthlyDowSchedule
                                                      {
                                                          DayOfWeek = dayOfWeek,
                                                          WeekOfMonth = weekOfMonth,
                                                          Months =
                                                              Convert.ToInt32(
                                                                  scheduleItem["RecurrenceInterval"].Value)
                                                      };

                        schedule.Type = TaskScheduleType.MonthlyDayOfWeek;
                        item.RecurrenceTypeId = _scheduleManagement.GetRecurrenceTypeId("MonthlyDOW");
                        break;
                    case "Yearly":
                        // Yearly reuses the DaysOfMonth and RecurrenceInterval fields of the
                        // monthly form and adds MonthOfYear. The day is not checked against the
                        // length of the month here.
                        var monthOfYear = (MonthOfTheYear)ScheduleManagement.ParseEnum<MonthOfTheYear>
                                              (scheduleItem["MonthOfYear"].Value);
                        schedule.YearlySchedule = new YearlySchedule
                                                  {
                                                      DayOfMonth = Convert.ToInt32(
                                                          scheduleItem["DaysOfMonth"].Value),
                                                      YearsInterval =
                                                          Convert.ToInt32(
                                                              scheduleItem["RecurrenceInterval"].Value),
                                                      Month = monthOfYear
                                                  };

                        schedule.Type = TaskScheduleType.Yearly;
                        item.RecurrenceTypeId = _scheduleManagement.GetRecurrenceTypeId("Yearly");
                        break;
                    case "YearlyDOW":
                        // YearlyDOW needs three enum fields plus the interval. The schedule
                        // property is called MonthOfYear here but Month in the plain Yearly
                        // branch.
                        var yearlyDayOfWeek = (DayOfTheWeek)ScheduleManagement.ParseEnum<DayOfTheWeek>(scheduleItem["DayOfWeek"].Value);
                        var yearlyWeekOfMonth = (WeekOfMonth)ScheduleManagement.ParseEnum<WeekOfMonth>(scheduleItem["WeekOfMonth"].Value);
                        var yearlyMonthOfYear = (MonthOfTheYear)ScheduleManagement.ParseEnum<MonthOfTheYear>
                                              (scheduleItem["MonthOfYear"].Value);

                        schedule.YearlyDowSchedule = new YearlyDowSchedule
                                                     {
                                                         DayOfWeek = yearlyDayOfWeek,
                                                         WeekOfMonth = yearlyWeekOfMonth,
                                                         YearsInterval =
                                                             Convert.ToInt32(
                                                                 scheduleItem["RecurrenceInterval"].Value),
                                                         MonthOfYear = yearlyMonthOfYear
                                                     };

                        schedule.Type = TaskScheduleType.YearlyDayOfWeek;
                        item.RecurrenceTypeId = _scheduleManagement.GetRecurrenceTypeId("YearlyDOW");
                        break;
                }

                // The session time zone is looked up by its system id; an unknown id throws
                // TimeZoneNotFoundException, and the catch turns that into an empty item.
                var timeZone = TimeZoneInfo.FindSystemTimeZoneById(GlobalSettings.GetSessionTimeZone());
                // The date part is always today's date in the session's time zone, in invariant
                // short form (for example "06/15/2024"), so only the time of day is taken from the
                // submitted StartDate; a StartDate that already carries a date gives a string
                // Convert.ToDateTime cannot read, and the catch returns an empty item.
                var startDate = TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, timeZone).ToString("d", CultureInfo.InvariantCulture) + " " + scheduleItem["StartDate"].Value.ToString();

                // The start time is read as wall-clock time in the session's time zone and stored
                // as UTC; both display strings convert it back to that zone, so the stored value
                // and the shown value stay in step only while the session zone is unchanged.
                DateTime dateTime = TimeZoneInfo.ConvertTimeToUtc(Convert.ToDateTime(startDate, CultureInfo.InvariantCulture), timeZone);
                // Both fields receive the UTC instant; for example, 09:00 in a zone at UTC+05:30
                // becomes 03:30 UTC.
                item.StartDate = schedule.StartBoundary = dateTime;
                // The time zone is looked up again by the same id, so this conversion gives back
                // the wall-clock time that was submitted, for example 03:30 UTC back to 09:00.
                item.StartDateString =
                    GlobalSettings.GetDateTimeFormat(TimeZoneInfo.ConvertTimeFromUtc(schedule.StartBoundary,
                        TimeZoneInfo.FindSystemTimeZoneById(GlobalSettings.GetSessionTimeZone())));
                // Schedules built here never end: the end boundary is the largest DateTime and the
                // end type is NoEnd.
                item.EndDate = schedule.EndBoundary = DateTime.MaxValue;
                schedule.EndType = EndType.NoEnd;

                // The form value is assigned as it stands through the dynamic binder and must
                // already convert to bool.
                item.IsEnabled = scheduleItem["IsEnabled"];
                // Recurrence is the only part of the item that the Update*Schedule methods turn
                // into the stored XML.
                item.Recurrence = schedule;

                // The next run is computed from the XML form of the schedule, the same form the
                // Update*Schedule methods store, so the preview matches what is saved.
                var nextScheduleDate = item.NextSchedule =
                    ScheduleRecurrenceManager.GetNextScheduleDate(schedule.StartBoundary,
                        ScheduleHelper.XMLSerializer(schedule));

                // A null result leaves schedule.NextSchedule at its default value, and that
                // default is what the next line formats.
                if (nextScheduleDate != null)
                {
                    // The cast is made only after the null check, while item.NextSchedule keeps
                    // the result as it was assigned above.
                    schedule.NextSchedule = (DateTime)nextScheduleDate;
                }

                // The next run is converted from UTC back to the session zone for display, so a
                // next run at 03:30 UTC shows as 09:00 in a UTC+05:30 session.
                item.NextScheduleString = GlobalSettings.GetDateTimeFormat(TimeZoneInfo.ConvertTimeFromUtc(schedule.NextSchedule,
                    TimeZoneInfo.FindSystemTimeZoneById(GlobalSettings.GetSessionTimeZone())));

                // The return type is dynamic, so callers bind to the ScheduleItem members at run
                // time.
                return item;
            }
            catch (Exception ex)
            {
                LogExtension.LogError("Error in parsing the schedule", ex, MethodBase.GetCurrentMethod(), string.Empty);
                // The fresh ScheduleItem carries none of the parsed values, so the caller cannot
                // tell which field failed except from the log.
                return new ScheduleItem();
            }
        }
    }
}
