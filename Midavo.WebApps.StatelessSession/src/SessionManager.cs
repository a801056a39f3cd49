/*
 * Writes and clears the session cookie, storing T as JSON encrypted with the configured secret so
 * Middleware<T> can read it back.
 */
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json;

using Midavo.WebApps.Extensions;

namespace Midavo.WebApps.StatelessSession
{
    public class SessionManager<T>
    {
        private readonly HttpResponse _response;
        private readonly SessionOptions _config;

        public SessionManager(HttpResponse response, SessionOptions config)
        {
            _response = response;
            _config = config;
        }

        public void Save(T session)
        {
            // Path "/" sends the cookie site-wide, though it is read only under the configured
            // Path; each save renews expiry to 15 days from server local time.
            var options = new CookieOptions
            {
                Path = "/",
                HttpOnly = true,
                Secure = _config.SecureCookie,
                SameSite = SameSiteMode.Strict,
                Expires = System.DateTime.Now.AddDays(15)
            };

            _response.Cookies.Append(_config.CookieName, JsonConvert.SerializeObject(session).Encrypt(_config.CookieSecret), options);
        }

        public void Destroy()
        {
            _response.Cookies.Delete(_config.CookieName);
        }
    }
}
