/*
 * Restores a typed session from an encrypted cookie on requests under the configured path. On each
 * request it checks the options, then puts a SessionManager<T> in the request features so later
 * code can save or clear the cookie. It then decrypts the cookie and deserializes it into a T
 * feature. Read failures are logged, and the request is handed on whether or not a session was
 * read.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

using Midavo.WebApps.Extensions;
namespace Midavo.WebApps.StatelessSession
{
    /// <summary>
    /// T is the session shape; it is stored as a request feature keyed by its type, so later code
    /// reads it with context.Features.Get&lt;T&gt;().
    /// </summary>
    public class Middleware<T>
    {
        private readonly ILogger<Middleware<T>> _logger;
        private readonly SessionOptions _config;
        private readonly RequestDelegate _next;

        /// <summary>
        /// The middleware constructor
        /// </summary>
        /// <param name="logger">The logger</param>
        /// <param name="config">Session options</param>
        /// <param name="next">The next request delegate</param>
        public Middleware(ILogger<Middleware<T>> logger, IOptions<SessionOptions> config, RequestDelegate next)
        {
            this._logger = logger;
            // Value is read once here, so the settings captured at construction are used for every
            // request this instance handles.
            this._config = config.Value;
            this._next = next;
        }

        /// <summary>
        /// Invokes the session middleware action
        /// </summary>
        /// <param name="context">The HTTP context instance</param>
        public async Task InvokeAsync(HttpContext context)
        {
            // Runs on every request, including those outside Path. A missing or too-short setting
            // throws here, outside the try, so it escapes the middleware instead of being logged.
            VerifyConfiguration();
            // BasePath "/app/" gives Path "/app", which matches "/app" and "/app/login" but not
            // "/apple".
            if (context.Request.Path.StartsWithSegments(_config.Path))
            {
                try
                {
                    // Set before the cookie is read, so a manager exists even when the cookie is
                    // absent or unreadable.
                    context.Features.Set(new SessionManager<T>(context.Response, _config));

                    var sessionCookie = context.Request.Cookies[_config.CookieName];
                    if (!sessionCookie.isEmpty())
                    {
                        // A cookie holding the JSON literal null deserializes to null, which is
                        // turned into an exception so no null session is stored.
                        var session = JsonConvert.DeserializeObject<T>((sessionCookie ?? "").Decrypt(_config.CookieSecret)) ?? throw new ArgumentNullException();
                        context.Features.Set<T>(session);
                    }
                }
                catch (Exception ex)
                {
                    // The manager stays set, no session feature is added, and the request still
                    // proceeds.
                    _logger.LogError(ex.ToString());
                }
            }
            await _next.Invoke(context);
        }

        /// <summary>
        /// Verify the cofiguration
        /// </summary>
        /// <exception cref="Exception"></exception>
        public void VerifyConfiguration()
        {
            var errorMessage = "StatelessSession middleware not properly configured";
            if (_config.BasePath.isEmpty()) throw new Exception($"{errorMessage}: missing 'BasePath';");
            if (_config.CookieName.isEmpty()) throw new Exception($"{errorMessage}: missing 'CookieName';");
            if (_config.CookieSecret.isEmpty()) throw new Exception($"{errorMessage}: missing 'CookieSecret';");
            if (_config.CookieSecret.Length < 16) throw new Exception($"{errorMessage}: 'CookieSecret' should be at least 16 characters long;");
        }
    }
}
