/*
 * Settings for the session middleware and its cookie; Path is derived from BasePath on each read.
 */
using System.Text.RegularExpressions;

namespace Midavo.WebApps.StatelessSession
{
    public class SessionOptions
    {
        public const string Key = "StatelessSession";
        public string BasePath { get; set; } = string.Empty;
        public string Path
        {
            get
            {
                // Removes just one trailing slash: "/app//" becomes "/app/".
                return Regex.Replace(BasePath, "/$", string.Empty);
            }
        }
        public string CookieName { get; set; } = string.Empty;
        public string CookieSecret { get; set; } = string.Empty;
        public bool SecureCookie { get; set; } = false;
    }
}
