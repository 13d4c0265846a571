/*
 * Sends info and error messages to log4net, prefixed with the calling method's name and followed
 * by any details. Before each message, GetLogger makes sure, under a lock, that log4net writes to
 * a file in the app data path's Logs folder. It then picks the logger of the caller's declaring
 * type.
 */
using System;
using System.IO;
using System.Reflection;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;

namespace Syncfusion.Server.Base.Logger
{
    /// <summary>
    /// Writes the log through log4net to Logs/&lt;program&gt;.log in the app data folder.
    /// </summary>
    public static class LogExtension
    {
        private static readonly object Sync = new object();

        private static string logFolder;

        public static void LogInfo(string message, MethodBase methodBase, string details = null)
        {
            GetLogger(methodBase).Info(Format(message, methodBase, details));
        }

        public static void LogError(string message, Exception exception, MethodBase methodBase, string details = null)
        {
            GetLogger(methodBase).Error(Format(message, methodBase, details), exception);
        }

        private static string Format(string message, MethodBase methodBase, string details)
        {
            return (methodBase == null ? string.Empty : methodBase.Name + ": ") + message +
                   (string.IsNullOrEmpty(details) ? string.Empty : " - " + details);
        }

        private static ILog GetLogger(MethodBase methodBase)
        {
            lock (Sync)
            {
                string folder = new GlobalAppSettings().GetAppDataFolderPath() + "Logs";
                // logFolder starts null, so the first call sets up the appender. After that, the
                // appender is rebuilt only when the app data path yields a different folder;
                // otherwise the current one is reused.
                if (folder != logFolder)
                {
                    var layout = new PatternLayout("%date %-5level %logger - %message%newline%exception");
                    layout.ActivateOptions();
                    Assembly entry = Assembly.GetEntryAssembly();
                    var appender = new FileAppender
                    {
                        File = Path.Combine(folder, (entry == null ? "Dashboards" : entry.GetName().Name) + ".log"),
                        AppendToFile = true,
                        LockingModel = new FileAppender.MinimalLock(),
                        Layout = layout
                    };
                    appender.ActivateOptions();
                    // Resetting first drops the previous appender, so entries stop going to the
                    // old file as well.
                    LogManager.ResetConfiguration();
                    BasicConfigurator.Configure(appender);
                    logFolder = folder;
                }
            }

            // Falls back to LogExtension's own logger when no method or declaring type is given.
            return LogManager.GetLogger(methodBase == null || methodBase.DeclaringType == null ? typeof(LogExtension) : methodBase.DeclaringType);
        }
    }
}
