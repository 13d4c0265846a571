/*
 * Authenticates dashboard users and records their logins. LogOn decodes a base64 header holding an
 * encrypted user name and an encrypted password-and-IP segment, and decrypts them with
 * TokenCryptography and Cryptography. It passes the plain name and password to IsValidCredentials,
 * which finds the user by email or user name and then checks either an Active Directory bind or
 * the stored password, status and deletion flag. A Valid result adds a user token only when the IP
 * in the header matches the caller's IP, and each result becomes an ApiData message. UpdateSession
 * copies profile fields into the ASP.NET session, and UpdateUserLogin adds a token without
 * checking credentials.
 */
#region

using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web;
using Syncfusion.Server.Base;
using Syncfusion.Server.Base.ActiveDirectory;
using Syncfusion.Server.Base.DataClasses;
using Syncfusion.Server.Base.Encryption;
using Syncfusion.Server.Base.Logger;
using Syncfusion.Server.Dashboards.Managers;
using IUserManagement = Syncfusion.Server.Base.IUserManagement;
using MsAuthenticationResult = Microsoft.IdentityModel.Clients.ActiveDirectory.AuthenticationResult;

#endregion

namespace Syncfusion.Server.Dashboards.Models
{
    public sealed class AccountModel
    {
        /// <summary>
        /// Decrypts the user name segment, the password-and-IP segment and the optional requestMode
        /// value in LogOn.
        /// </summary>
        private readonly TokenCryptography _tokenCrypto = new TokenCryptography();

        /// <summary>
        /// One instance built from the global query builder and data provider serves every user
        /// lookup and token write in this model.
        /// </summary>
        private readonly UserManagement _userManagement = new UserManagement(GlobalAppSettings.QueryBuilder,
            GlobalAppSettings.DataProvider);

        /// <summary>
        /// Both dependencies are public settable properties, so callers can swap them after
        /// construction.
        /// </summary>
        public AccountModel()
        {
            SecurityFunctions = new SecurityFunctions();
            Cryptography = new Cryptography();
        }

        #region -Default interface implementation

        public GlobalAppSettings GlobalSettings { get; set; }
        public ISecurityFunctions SecurityFunctions { get; set; }
        public Cryptography Cryptography { get; set; }

        /// <summary>
        /// With a null userInfo the user is reloaded by the UserId of the current ServerPrincipal.
        /// This needs a live HttpContext with a session and a principal of that type, or the cast
        /// or lookup yields null and a property read throws.
        /// </summary>
        public static void UpdateSession(User userInfo)
        {
            var user = userInfo ??
                       new UserManagement().FindUserByUserId((HttpContext.Current.User as ServerPrincipal).UserId);
            HttpContext.Current.Session["displayname"] = user.DisplayName;
            HttpContext.Current.Session["firstname"] = user.FirstName;
            HttpContext.Current.Session["lastname"] = user.LastName;
            // Admin rights are worked out again on each call instead of being read from the user
            // object.
            HttpContext.Current.Session["IsAdmin"] = new GlobalAppSettings().IsAdmin(user.UserId);
            HttpContext.Current.Session["emailaddress"] = user.Email;
        }

        /// <summary>
        /// Returns Valid, InvalidPassword, InvalidUser, DeletedUser, InvalidUserName or
        /// InvalidUserEmailAddress, depending on whether the user was found, how it authenticates
        /// and its flags.
        /// </summary>
        public LogOnResponse IsValidCredentials(string userName, string password)
        {
            Syncfusion.Server.Base.Logger.LogExtension.LogInfo("Checking the credentials are valid", MethodBase.GetCurrentMethod(), "");
            // The format of the input picks the lookup, so a value that IsEmail accepts is never
            // tried as a user name.
            User user = new GlobalAppSettings().IsEmail(userName) ? _userManagement.FindUserByEmail(userName) : _userManagement.FindUserByUserName(userName);
            if (user != null)
            {
                Syncfusion.Server.Base.Logger.LogExtension.LogInfo("Data returned from database", MethodBase.GetCurrentMethod(), "");
                // For directory users only the LDAP bind decides the result; the stored password,
                // status and deletion flag are not consulted.
                var isADUser = _userManagement.IsADUser(user.UserId);
                if (isADUser)
                {
                    var activeDirectoryDetail = _userManagement.GetActiveDirectoryDetails();
                    var isValidAdUser = false;
                    // With no directory details configured, isValidAdUser stays false and the
                    // result is InvalidPassword.
                    if (activeDirectoryDetail != null)
                    {
                        isValidAdUser = SecurityFunctions.UserLogOn(activeDirectoryDetail.LdapUrl, user.UserName,
                            password, activeDirectoryDetail.PortNo);
                    }

                    if (!isValidAdUser)
                    {
                        return LogOnResponse.InvalidPassword;
                    }

                    return LogOnResponse.Valid;
                }

                // Each property read has its own try, so a failure keeps the default value. If
                // reading Status throws, status stays false and the method returns InvalidUser.
                var pwd = string.Empty;
                try
                {
                    pwd = user.Password;
                }
                catch (Exception e)
                {
                    Syncfusion.Server.Base.Logger.LogExtension.LogError("Exception while getting password from user Object.", e, MethodBase.GetCurrentMethod(), "");
                }
                bool status = false;
                bool isDeleted = false;
                try
                {
                    status = user.Status == UserStatus.Active;
                }
                catch (Exception e)
                {
                    Syncfusion.Server.Base.Logger.LogExtension.LogError("Exception while getting status from user Object.", e, MethodBase.GetCurrentMethod(), "");
                }
                try
                {
                    isDeleted = user.IsDeleted;
                }
                catch (Exception e)
                {
                    Syncfusion.Server.Base.Logger.LogExtension.LogError("Exception while getting isDeleted from user Object.", e, MethodBase.GetCurrentMethod(), "");
                }
                // Inactive users get InvalidUser before the deletion flag is looked at. An active
                // but deleted user gets DeletedUser, and the password is compared only for users
                // who are active and not deleted.
                if (status && !isDeleted)
                {
                    // Plain ordinal string equality, so case and surrounding spaces count.
                    if (password == pwd)
                    {
                        return LogOnResponse.Valid;
                    }

                    return LogOnResponse.InvalidPassword;
                }
                else
                {
                    if (!status)
                    {
                        return LogOnResponse.InvalidUser;
                    }

                    return LogOnResponse.DeletedUser;
                }
            }
            else
            {
                // A missing user is logged as an error and then falls through to the name-or-email
                // response below.
                Syncfusion.Server.Base.Logger.LogExtension.LogError("Exception on ExecuteNonQuery - Error in getting user options", new Exception("Internal server error"), MethodBase.GetCurrentMethod(), "Login error due to database connectivity");
            }

            Syncfusion.Server.Base.Logger.LogExtension.LogInfo("Data returned from database as null", MethodBase.GetCurrentMethod(), "");
            // The same IsEmail test as the lookup chooses which "not found" value the caller sees.
            if (!new GlobalAppSettings().IsEmail(userName))
            {
                return LogOnResponse.InvalidUserName;
            }

            return LogOnResponse.InvalidUserEmailAddress;
        }

        /// <summary>
        /// An empty or whitespace authHeader skips all checks and returns Success true with an
        /// empty message and StatusText InvalidUser, the initial values.
        /// </summary>
        public ApiResponse LogOn(string authHeader, string ipAddress, string requestMode = null)
        {
            var logOnStatus = true;
            var status = LogOnResponse.InvalidUser;
            var message = string.Empty;
            var userName = string.Empty;
            try
            {
                if (!string.IsNullOrWhiteSpace(authHeader))
                {
                    // When requestMode is given, it is base64-decoded and decrypted, and its
                    // second semicolon-separated field replaces the ipAddress argument.
                    if (!string.IsNullOrWhiteSpace(requestMode))
                    {
                        string ipAddressAndStatusCode = Encoding.UTF8.GetString(Convert.FromBase64String(requestMode));
                        ipAddress = _tokenCrypto.Decrypt(ipAddressAndStatusCode, EncryptionKeyLength.Default).Split(';')[1];
                    }
                    var authInfo = Encoding.UTF8.GetString(Convert.FromBase64String(authHeader));

                    //To handle user names which has ':' from which leads to exception if we use Split method
                    var indexOfFirstColon = authInfo.IndexOf(":");
                    // Given "abc:def:ghi", the name part is "abc" and the password part is
                    // "def:ghi". With no colon, IndexOf returns -1, Substring throws, and the
                    // general catch returns ApiStatus false.
                    var encryptedUserName = authInfo.Substring(0, indexOfFirstColon);
                    // Only the first semicolon-separated field of the decrypted name is used.
                    userName = _tokenCrypto.Decrypt(encryptedUserName, EncryptionKeyLength.Default).Split(';')[0];


                    var encryptedPassword = authInfo.Substring(indexOfFirstColon + 1);
                    //Get ipAddress - encrypted
                    var encryptedInfo = _tokenCrypto.Decrypt(encryptedPassword, EncryptionKeyLength.Default).Split(';');
                    var pwd = Cryptography.Decryption(encryptedInfo[0]);
                    // Drops the first and last characters, so "xsecretx" becomes "secret". A
                    // decrypted value shorter than two characters makes Substring throw.
                    pwd = pwd.Substring(1, pwd.Length - 2);
                    // Credentials are checked before the IP comparison, so the lookup runs even on
                    // a mismatch. The mismatch message then replaces the credential message, but
                    // StatusText still carries this status.
                    status = IsValidCredentials(userName, pwd);
                    // Exact string comparison, so different textual forms of the same address do
                    // not match.
                    if (ipAddress == encryptedInfo[1]) //pass ip address as it's required
                    {
                        switch (status)
                        {
                            case LogOnResponse.Valid:
                                // The user id is resolved again here, in the same way
                                // IsValidCredentials looked the user up, before the token is
                                // stored.
                                if (new GlobalAppSettings().IsEmail(userName))
                                {
                                    _userManagement.AddUserToken(_userManagement.FindUserByEmail(userName).UserId, ipAddress, string.Empty);
                                }
                                else
                                {
                                    _userManagement.AddUserToken(_userManagement.GetUserId(userName), ipAddress, string.Empty);
                                  
                                }
                                message = "[[[Logged in successfully]]]";                              
                                break;
                            case LogOnResponse.InvalidPassword:
                                logOnStatus = false;
                                message = "[[[Invalid password]]]";
                                break;
                            case LogOnResponse.Lock:
                                logOnStatus = false;
                                message = "[[[User has been locked]]]";
                                break;
                            case LogOnResponse.InvalidUserName:
                                logOnStatus = false;
                                message = "[[[Invalid username]]]";
                                break;
                            case LogOnResponse.InvalidUserEmailAddress:
                                logOnStatus = false;
                                message = "[[[Invalid Email Address]]]";
                                break;
                            case LogOnResponse.InvalidUser:
                                logOnStatus = false;
                                message = "[[[Invalid user]]]";
                                break;
                            case LogOnResponse.DeletedUser:
                                logOnStatus = false;
                                message = "[[[Deleted user]]]";
                                break;
                        }
                    }
                    else
                    {
                        logOnStatus = false;
                        message = "[[[You are not an authorized user]]]";
                    }
                }
                Syncfusion.Server.Base.Logger.LogExtension.LogInfo("Result from ApiResponse(Login)" + status + "; ApiResponse.ApiData values: Status=" +
                           logOnStatus + "; message=" + message + ";status text=" + status, MethodBase.GetCurrentMethod(), "");
                // Success mirrors logOnStatus, and StatusText is the enum name of the credential
                // result.
                var apiData = new ApiData
                {
                    Success = logOnStatus,
                    Message = message,
                    StatusText = status.ToString()
                };
                if (apiData != null)
                {
                    Syncfusion.Server.Base.Logger.LogExtension.LogInfo("Api data is not null from api", MethodBase.GetCurrentMethod(), "");
                }
                // ApiStatus stays true for every handled outcome, including failed logins; only
                // unexpected exceptions set it false.
                return new ApiResponse { ApiStatus = true, Data = apiData };
            }
            catch (ApiException ex)
            {
                var apiData = new ApiData();
                // Error code 1002 becomes a not-found message chosen by the user name format. If
                // the exception came before decryption, userName is still empty.
                if ((int)ex.ErrorCode == 1002)
                {
                    if (!new GlobalAppSettings().IsEmail(userName))
                    {
                        apiData = new ApiData()
                        {
                            Message = "[[[Invalid username]]]",
                            StatusText = LogOnResponse.InvalidUserName.ToString(),
                            Success = false
                        };
                    }
                    else
                    {
                        apiData = new ApiData()
                        {
                            Message = "[[[Invalid Email Address]]]",
                            StatusText = LogOnResponse.InvalidUserEmailAddress.ToString(),
                            Success = false
                        };
                    }
                }
                else
                {
                    apiData = new ApiData()
                    {
                        Message = ex.ErrorMessage,
                        StatusText = ex.ErrorMessage,
                        Success = false
                    };
                }

                return new ApiResponse { Data = apiData, ApiStatus = true };
            }
            catch (Exception ex)
            {
                // Any other exception is logged and its message is returned as both Message and
                // StatusText, with ApiStatus false.
                Syncfusion.Server.Base.Logger.LogExtension.LogError("Error in Accounts Login", ex, MethodBase.GetCurrentMethod(), "");
                ApiData apiData = new ApiData()
                {
                    Message = ex.Message,
                    StatusText = ex.Message,
                    Success = false
                };
                return new ApiResponse { Data = apiData, ApiStatus = false };
            }
        }

        /// <summary>
        /// Records a login token for an already authenticated user, resolving the id by email or
        /// user name in the same way as LogOn's Valid branch.
        /// </summary>
        public void UpdateUserLogin(string userName, string ipAddress)
        {
            try
            {
                if (new GlobalAppSettings().IsEmail(userName))
                {
                    _userManagement.AddUserToken(_userManagement.FindUserByEmail(userName).UserId, ipAddress, string.Empty);
                }
                else
                {
                    _userManagement.AddUserToken(_userManagement.GetUserId(userName), ipAddress, string.Empty);
                  
                }
            }
            catch (Exception e)
            {
                // Exceptions, such as from the user lookup, are logged and swallowed, so callers
                // get no sign that the token was not added.
                Syncfusion.Server.Base.Logger.LogExtension.LogError("Error in update user login", e, MethodBase.GetCurrentMethod(), "");
                
            }
        }
        #endregion
    }
}
