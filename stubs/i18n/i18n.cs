// Stand-in for the i18n localisation library (not served by the package registry). Only what the
// web app calls: language tags, the language prefix in URLs, the principal's language for the
// request (cookie "i18n.langtag") and the removal of the [[[nugget]]] markers from pages. It has
// no translations: a nugget shows its own text.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;

namespace i18n
{
    /// <summary>A language tag such as "en-US" or "fr".</summary>
    public class LanguageTag
    {
        private static readonly System.Collections.Concurrent.ConcurrentDictionary<string, LanguageTag> Cache =
            new System.Collections.Concurrent.ConcurrentDictionary<string, LanguageTag>(StringComparer.OrdinalIgnoreCase);

        private readonly string _tag;
        private readonly CultureInfo _culture;

        private LanguageTag(string tag)
        {
            _tag = tag ?? string.Empty;
            if (Regex.IsMatch(_tag, @"^[a-zA-Z]{2,3}(-[a-zA-Z0-9]{2,8})*$"))
            {
                try
                {
                    _culture = CultureInfo.GetCultureInfo(_tag);
                    _tag = _culture.Name;
                }
                catch (CultureNotFoundException)
                {
                }
            }
        }

        public static LanguageTag GetCachedInstance(string langtag)
        {
            return Cache.GetOrAdd(langtag ?? string.Empty, t => new LanguageTag(t));
        }

        public bool IsValid()
        {
            return _culture != null && _tag.Length > 0;
        }

        /// <summary>The language's own name, each word capitalised ("Français (France)").</summary>
        public string NativeNameTitleCase
        {
            get { return _culture == null ? _tag : _culture.TextInfo.ToTitleCase(_culture.NativeName); }
        }

        public CultureInfo GetCultureInfo()
        {
            return _culture;
        }

        public override string ToString()
        {
            return _tag;
        }
    }

    public static class HttpContextExtensions
    {
        public const string CookieName = "i18n.langtag";

        /// <summary>Makes the language the one of this request; optionally remembers it in the cookie.</summary>
        public static void SetPrincipalAppLanguageForRequest(this HttpContextBase context, LanguageTag langtag, bool saveInCookie = true)
        {
            context.Items[CookieName] = langtag;
            if (langtag != null && langtag.IsValid())
            {
                Thread.CurrentThread.CurrentCulture = langtag.GetCultureInfo();
                Thread.CurrentThread.CurrentUICulture = langtag.GetCultureInfo();
                if (saveInCookie)
                {
                    context.Response.Cookies.Set(new HttpCookie(CookieName, langtag.ToString()) { HttpOnly = true, Expires = DateTime.UtcNow.AddYears(1) });
                }
            }
        }

        public static LanguageTag GetPrincipalAppLanguageForRequest(this HttpContextBase context)
        {
            return context.Items[CookieName] as LanguageTag;
        }
    }

    public interface IUrlLocalizer
    {
        string SetLangTagInUrlPath(HttpContextBase context, string url, UriKind uriKind, string langtag);
    }

    /// <summary>Puts the language tag as the first segment of a URL's path (or removes it).</summary>
    public class UrlLocalizer : IUrlLocalizer
    {
        public string SetLangTagInUrlPath(HttpContextBase context, string url, UriKind uriKind, string langtag)
        {
            var match = Regex.Match(url ?? string.Empty, @"^(?<root>[a-zA-Z][a-zA-Z0-9+.-]*://[^/]+)?(?<path>[^?#]*)(?<rest>.*)$");
            var segments = match.Groups["path"].Value.TrimStart('/').Split(new[] { '/' }, 2);
            var path = LanguageTag.GetCachedInstance(segments[0]).IsValid() ? (segments.Length > 1 ? segments[1] : string.Empty) : match.Groups["path"].Value.TrimStart('/');
            var prefix = string.IsNullOrEmpty(langtag) ? string.Empty : "/" + langtag;
            return match.Groups["root"].Value + prefix + "/" + path + match.Groups["rest"].Value;
        }

        /// <summary>The language tag leading a path such as "/fr-FR/login", or null.</summary>
        public static LanguageTag GetLangTagFromPath(string path, out string pathWithoutTag)
        {
            var segments = (path ?? string.Empty).TrimStart('/').Split(new[] { '/' }, 2);
            var tag = LanguageTag.GetCachedInstance(segments[0]);
            pathWithoutTag = tag.IsValid() ? "/" + (segments.Length > 1 ? segments[1] : string.Empty) : path;
            return tag.IsValid() ? tag : null;
        }
    }

    public class LocalizedApplication
    {
        public static LocalizedApplication Current { get; } = new LocalizedApplication();

        public IUrlLocalizer UrlLocalizerForApp { get; } = new UrlLocalizer();
    }

    /// <summary>
    /// Registered in Web.config: takes the language from the URL prefix (the request then goes on
    /// without it), and removes the nugget markers from HTML pages and JSON answers.
    /// </summary>
    public class LocalizingModule : IHttpModule
    {
        public void Init(HttpApplication application)
        {
            application.BeginRequest += (sender, e) =>
            {
                var context = new HttpContextWrapper(((HttpApplication)sender).Context);
                string path;
                var lang = UrlLocalizer.GetLangTagFromPath(context.Request.Path, out path);
                if (lang != null)
                {
                    context.RewritePath(path, string.Empty, context.Request.QueryString.ToString());
                    context.SetPrincipalAppLanguageForRequest(lang, false);
                }
            };
            application.PostRequestHandlerExecute += (sender, e) =>
            {
                var response = ((HttpApplication)sender).Response;
                if (response.ContentType == "text/html" || response.ContentType == "application/json")
                {
                    response.Filter = new Domain.NuggetFilter(response.Filter, response.ContentEncoding);
                }
            };
        }

        public void Dispose()
        {
        }
    }
}

namespace i18n.Domain
{
    /// <summary>Response filter that replaces each [[[text]]] nugget by its text.</summary>
    public class NuggetFilter : MemoryStream
    {
        private readonly Stream _output;
        private readonly Encoding _encoding;

        public NuggetFilter(Stream output, Encoding encoding)
        {
            _output = output;
            _encoding = encoding;
        }

        public static string RemoveNuggets(string text)
        {
            return Regex.Replace(text, @"\[\[\[(.*?)\]\]\]", "$1", RegexOptions.Singleline);
        }

        public override void Close()
        {
            var bytes = _encoding.GetBytes(RemoveNuggets(_encoding.GetString(ToArray())));
            // Mono's response stream refuses to write an empty buffer (an action's empty answer).
            if (bytes.Length > 0)
            {
                _output.Write(bytes, 0, bytes.Length);
            }

            _output.Close();
            base.Close();
        }
    }
}

namespace i18n.Helpers
{
    public static class LanguageHelpers
    {
        /// <summary>
        /// The languages the app has, by tag: with no translations, only its own language (en-US).
        /// </summary>
        public static System.Collections.Concurrent.ConcurrentDictionary<string, LanguageTag> GetAppLanguages()
        {
            var languages = new System.Collections.Concurrent.ConcurrentDictionary<string, LanguageTag>();
            languages["en-US"] = LanguageTag.GetCachedInstance("en-US");
            return languages;
        }
    }

    public static class Extensions
    {
        public static bool IsSet(this string value)
        {
            return !string.IsNullOrEmpty(value);
        }
    }
}
