/*
 * Adds the session middleware to the pipeline, using the given options when present and otherwise
 * those the service container supplies.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.Options;

namespace Midavo.WebApps.StatelessSession
{
    public static class MiddlewareExtension
    {
        /// <summary>
        /// Register a session middleware
        /// </summary>
        /// <param name="builder">Application builder</param>
        /// <param name="config">Optional session options</param>
        /// <returns></returns>
        public static IApplicationBuilder UseStatelessSession<T>(this IApplicationBuilder builder, IOptions<SessionOptions>? config = null)
        {
            if (config != null)
            {
                // The passed options become an extra constructor argument, taking the place of the
                // container's IOptions<SessionOptions>.
                return builder.UseMiddleware<Middleware<T>>(config);
            }
            else
            {
                return builder.UseMiddleware<Middleware<T>>();
            }
        }
    }
}
