// Stand-in for the dashboard server's API service, a separate program of the product that is not
// in this code base. It serves only the endpoints the web app calls: POST /api/validate-token,
// which does its work on the web app's own database (the token must be one of the user tokens
// kept there, and the request must carry the web app's machine key, encrypted as the web app
// does; it answers with the token's user), and POST /api/refresh-system-settings, which reloads
// its settings from the configuration and the database after the web app saved them; and
// POST /api/items/watch and /api/items/un-watch, which record in the web app's database whether the
// user (by name and password, with the machine key) watches an item; POST /api/items/views/add, edit,
// delete, get-by-id and get-by-item-id, which keep a user's saved views of a dashboard (by name and
// password; an anonymous caller may list and read the public views of a public dashboard); POST
// /api/get-user-key, which gives a user an access token (kept among the user tokens, so that
// /api/validate-token knows it) when the request carries the web app's machine key, which this
// program's configuration holds too; POST /api/comments/get-item-type-by-id, which tells what a
// comment is on; and POST /api/comments/operation (Comments.cs), which keeps the comments and their
// notifications.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Web.Configuration;
using System.Web.Script.Serialization;
using Syncfusion.Server.Base;
using Syncfusion.Server.Base.Collaboration;
using Syncfusion.Server.Base.DataClasses;
using Syncfusion.Server.Base.Encryption;
using Syncfusion.Server.Base.Item;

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
            else if (context.Request.HttpMethod == "POST" && context.Request.Url.AbsolutePath.StartsWith("/api/items/views/"))
            {
                Reply(context, 200, serializer.Serialize(ItemViews(context.Request.Url.AbsolutePath.Substring("/api/items/views/".Length), serializer.Deserialize<ItemRequest>(body))));
            }
            else if (context.Request.HttpMethod == "POST" && context.Request.Url.AbsolutePath == "/api/get-user-key")
            {
                Reply(context, 200, serializer.Serialize(GetUserKey(serializer.Deserialize<UserToken>(body), context.Request.RemoteEndPoint.Address.ToString())));
            }
            else if (context.Request.HttpMethod == "POST" && context.Request.Url.AbsolutePath == "/api/comments/get-item-type-by-id")
            {
                Reply(context, 200, serializer.Serialize(new CommentManagement().GetItemTypeByCommentId(serializer.Deserialize<CommentRequest>(body).CommentId)));
            }
            else if (context.Request.HttpMethod == "POST" && context.Request.Url.AbsolutePath == "/api/comments/operation")
            {
                Reply(context, 200, serializer.Serialize(Comments.Operation(serializer.Deserialize<CommentRequest>(body))));
            }
            else
            {
                Reply(context, 404, "{}");
            }
        }

        /// <summary>Whether the text is the web app's machine key JSON, encrypted as the web app does.</summary>
        internal static bool HasMachineKey(string encrypted)
        {
            return new JavaScriptSerializer().Deserialize<Dictionary<string, string>>(new TokenCryptography().Decrypt(encrypted, EncryptionKeyLength.Bit256)).ContainsKey("validationKey");
        }

        /// <summary>The user of a token kept in the user token table, when the machine key is the web app's.</summary>
        public static ApiTokenResponse ValidateToken(TokenRequest request)
        {
            try
            {
                if (string.IsNullOrEmpty(request.Token) || !HasMachineKey(request.MachineKey))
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
                var user = new UserManagement().FindUserByUserName(request.UserName);
                if (!HasMachineKey(request.EncryptedString) || user == null || user.Password != request.Password)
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

        /// <summary>
        /// A saved view operation (add, edit, delete, get-by-id, get-by-item-id) on the dashboard (or
        /// its tab, ChildItemId) for the user of the name and password, or for an anonymous caller (no
        /// name): the caller must be able to read the dashboard (anyone, when it is public), only a
        /// user may save views, and only the view's creator may change or delete it.
        /// </summary>
        public static ItemResponse ItemViews(string operation, ItemRequest request)
        {
            try
            {
                var user = string.IsNullOrEmpty(request.UserName) ? null : new UserManagement().FindUserByUserName(request.UserName);
                if (!string.IsNullOrEmpty(request.UserName) && (user == null || user.Password != request.Password))
                {
                    return new ItemResponse { StatusMessage = "Invalid user name or password." };
                }
                var userId = user == null ? 0 : user.UserId;
                var items = new ItemManagement();
                var dashboard = items.GetItemDetailsFromItemId(request.ItemId, true);
                if (dashboard == null || (!dashboard.IsPublic && (userId == 0 || !items.GetItemsForPermission(userId, ItemType.Dashboard, request.ItemId).Result.Any(i => i.CanRead))))
                {
                    return new ItemResponse { StatusMessage = "The dashboard can't be read." };
                }
                var viewsOf = request.ChildItemId == Guid.Empty ? request.ItemId : request.ChildItemId;
                var views = items.GetItemViewByItemId(viewsOf, userId);
                var view = views.FirstOrDefault(v => v.ViewId == request.ItemViewId);
                var values = new Dictionary<string, object> { { "Id", request.ItemViewId }, { "UserId", userId }, { "QueryString", request.QueryString }, { "Now", DateTime.UtcNow } };
                switch (operation)
                {
                    case "get-by-item-id":
                        return new ItemResponse { Status = true, ResponseContent = views };
                    case "get-by-id":
                        return view == null ? new ItemResponse { StatusMessage = "No such view." } : new ItemResponse { Status = true, ResponseContent = view };
                    case "add":
                        if (userId == 0)
                        {
                            break;
                        }
                        values["Id"] = Guid.NewGuid();
                        values.Add("ItemId", request.ItemId);
                        values.Add("ChildItemId", request.ChildItemId == Guid.Empty ? (object)null : request.ChildItemId);
                        values.Add("Name", request.ItemViewName);
                        GlobalAppSettings.DataProvider.ExecuteNonQuery(
                            "INSERT INTO \"SyncDS_ItemView\" (\"Id\", \"ItemId\", \"ChildItemId\", \"Name\", \"QueryString\", \"CreatedById\", \"ModifiedById\") "
                            + "VALUES (@Id, @ItemId, @ChildItemId, @Name, @QueryString, @UserId, @UserId)", values);
                        return new ItemResponse { Status = true, ResponseContent = values["Id"].ToString() };
                    case "edit":
                    case "delete":
                        if (view == null || view.CreatedById != userId || userId == 0)
                        {
                            break;
                        }
                        GlobalAppSettings.DataProvider.ExecuteNonQuery(operation == "edit"
                            ? "UPDATE \"SyncDS_ItemView\" SET \"QueryString\" = @QueryString, \"ModifiedById\" = @UserId, \"ModifiedDate\" = @Now WHERE \"Id\" = @Id"
                            : "UPDATE \"SyncDS_ItemView\" SET \"IsActive\" = FALSE, \"ModifiedById\" = @UserId, \"ModifiedDate\" = @Now WHERE \"Id\" = @Id", values);
                        return new ItemResponse { Status = true, ResponseContent = view.ViewId.ToString() };
                }
                return new ItemResponse { StatusMessage = "Not allowed." };
            }
            catch (Exception exception)
            {
                Syncfusion.Server.Base.Logger.LogExtension.LogError("Item view request failed", exception, System.Reflection.MethodBase.GetCurrentMethod());
                return new ItemResponse { StatusMessage = exception.Message };
            }
        }

        /// <summary>
        /// A new access token of the active user, kept among the user tokens, as a JSON object's
        /// access_token; null when the request's machine key is not the web app's (this program's).
        /// </summary>
        public static ApiServiceResponse GetUserKey(UserToken request, string ipAddress)
        {
            var machineKey = (MachineKeySection)ConfigurationManager.GetSection("system.web/machineKey");
            int userId;
            var user = int.TryParse(request.UserId, out userId) ? new UserManagement().FindUserByUserId(userId) : null;
            if (request.ValidationKey != machineKey.ValidationKey || request.DecryptionKey != machineKey.DecryptionKey || user == null || user.Status != UserStatus.Active)
            {
                return null;
            }
            var bytes = new byte[32];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(bytes);
            }
            var token = Convert.ToBase64String(bytes);
            new UserManagement().AddUserToken(userId, ipAddress, token);
            return new ApiServiceResponse { Token = new JavaScriptSerializer().Serialize(new Dictionary<string, string> { { "access_token", token }, { "token_type", "bearer" } }) };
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
