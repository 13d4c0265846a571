// Stand-in for the dashboard server's API service, a separate program of the product that is not
// in this code base. It serves only the endpoints the web app calls: POST /api/validate-token,
// which does its work on the web app's own database (the token must be one of the user tokens
// kept there, and the request must carry the web app's machine key, encrypted as the web app
// does; it answers with the token's user), and POST /api/refresh-system-settings, which reloads
// its settings from the configuration and the database after the web app saved them; and
// POST /api/items/watch and /api/items/un-watch, which record in the web app's database whether the
// user (by name and password, with the machine key) watches an item.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;
using Syncfusion.Server.Base;
using Syncfusion.Server.Base.DataClasses;
using Syncfusion.Server.Base.Encryption;

namespace Syncfusion.Server.Dashboards.ApiService
{
    public static class Program
    {
        /// <summary>Loads the settings as the web app does, then serves at the given address.</summary>
        public static void Main(string[] args)
        {
            var settings = new GlobalAppSettings();
            settings.InitializeDatabaseColumns(AppDomain.CurrentDomain.BaseDirectory + ConfigurationManager.AppSettings["SystemConfigurationPath"] + ServerSetup.DBSchema);
            settings.InitializeSystemSettings(settings.GetConfigFilePath() + ServerSetup.Configuration);
            var listener = Start(args.Length > 0 ? args[0] : "http://127.0.0.1:9010/");
            Console.WriteLine("API service stand-in listening at " + listener.Prefixes.First());
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        public static HttpListener Start(string prefix)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            listener.BeginGetContext(OnRequest, listener);
            return listener;
        }

        private static void OnRequest(IAsyncResult asyncResult)
        {
            var listener = (HttpListener)asyncResult.AsyncState;
            HttpListenerContext context;
            try
            {
                context = listener.EndGetContext(asyncResult);
            }
            catch (Exception)
            {
                return;
            }
            listener.BeginGetContext(OnRequest, listener);
            var serializer = new JavaScriptSerializer();
            string body;
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            if (context.Request.HttpMethod == "POST" && context.Request.Url.AbsolutePath == "/api/validate-token")
            {
                Reply(context, 200, serializer.Serialize(ValidateToken(serializer.Deserialize<TokenRequest>(body))));
            }
            else if (context.Request.HttpMethod == "POST" && context.Request.Url.AbsolutePath == "/api/refresh-system-settings")
            {
                Reply(context, 200, serializer.Serialize(RefreshSystemSettings()));
            }
            else if (context.Request.HttpMethod == "POST" && (context.Request.Url.AbsolutePath == "/api/items/watch" || context.Request.Url.AbsolutePath == "/api/items/un-watch"))
            {
                Reply(context, 200, serializer.Serialize(WatchItem(serializer.Deserialize<ItemWatchRequest>(body), context.Request.Url.AbsolutePath == "/api/items/watch")));
            }
            else
            {
                Reply(context, 404, "{}");
            }
        }

        /// <summary>The user of a token kept in the user token table, when the machine key is the web app's.</summary>
        public static ApiTokenResponse ValidateToken(TokenRequest request)
        {
            try
            {
                var machineKey = new JavaScriptSerializer().Deserialize<Dictionary<string, string>>(new TokenCryptography().Decrypt(request.MachineKey, EncryptionKeyLength.Bit256));
                if (string.IsNullOrEmpty(request.Token) || !machineKey.ContainsKey("validationKey"))
                {
                    return new ApiTokenResponse();
                }
                var userId = GlobalAppSettings.DataProvider.ExecuteScalarQuery(
                    "SELECT \"UserId\" FROM \"SyncDS_UserToken\" WHERE \"Token\" = @Token LIMIT 1",
                    new Dictionary<string, object> { { "Token", request.Token } }).ReturnValue;
                return userId == null ? new ApiTokenResponse() : new ApiTokenResponse { Status = true, UserId = userId.ToString() };
            }
            catch (Exception exception)
            {
                Syncfusion.Server.Base.Logger.LogExtension.LogError("Token validation failed", exception, System.Reflection.MethodBase.GetCurrentMethod());
                return new ApiTokenResponse();
            }
        }

        /// <summary>
        /// Records in the item watch table that the user (by name and password) watches the item, or
        /// no longer does, when the machine key is the web app's.
        /// </summary>
        public static ItemWatchResponse WatchItem(ItemWatchRequest request, bool isWatch)
        {
            try
            {
                var machineKey = new JavaScriptSerializer().Deserialize<Dictionary<string, string>>(new TokenCryptography().Decrypt(request.EncryptedString, EncryptionKeyLength.Bit256));
                var user = new UserManagement().FindUserByUserName(request.UserName);
                if (!machineKey.ContainsKey("validationKey") || user == null || user.Password != request.Password)
                {
                    return new ItemWatchResponse();
                }
                GlobalAppSettings.DataProvider.ExecuteNonQuery(
                    "INSERT INTO \"SyncDS_ItemWatch\" (\"ItemId\", \"UserId\", \"IsWatched\", \"ModifiedDate\") VALUES (@ItemId, @UserId, @IsWatched, @ModifiedDate) "
                    + "ON CONFLICT (\"ItemId\", \"UserId\") DO UPDATE SET \"IsWatched\" = EXCLUDED.\"IsWatched\", \"ModifiedDate\" = EXCLUDED.\"ModifiedDate\"",
                    new Dictionary<string, object> { { "ItemId", request.ItemId }, { "UserId", user.UserId }, { "IsWatched", isWatch }, { "ModifiedDate", request.CurrentDate } });
                return new ItemWatchResponse { Status = true };
            }
            catch (Exception exception)
            {
                Syncfusion.Server.Base.Logger.LogExtension.LogError("Watch request failed", exception, System.Reflection.MethodBase.GetCurrentMethod());
                return new ItemWatchResponse();
            }
        }

        /// <summary>Reloads the settings from the configuration and the database, as the web app does after saving them.</summary>
        public static bool RefreshSystemSettings()
        {
            var settings = new GlobalAppSettings();
            settings.InitializeSystemSettings(settings.GetConfigFilePath() + ServerSetup.Configuration);
            Console.WriteLine("System settings refreshed");
            return GlobalAppSettings.SystemSettings != null;
        }

        private static void Reply(HttpListenerContext context, int status, string json)
        {
            var bytes = Encoding.UTF8.GetBytes(json);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
