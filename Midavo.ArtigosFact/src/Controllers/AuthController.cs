/*
 * Handles the session lifecycle: sign-in, validation, renewal and sign-out. Sign-in builds a
 * UserSession from OAuthService credentials, while the other actions read the existing session
 * from the request features. Each new or renewed session is written through the SessionManager
 * feature, and sign-out destroys it. That feature must be present, or getManager raises
 * BadRequestException.
 */
using Midavo.ArtigosFact.Models;
using Midavo.ArtigosFact.Services;
using Midavo.WebApps.ApiResponse;
using Midavo.WebApps.Extensions;
using Midavo.WebApps.StatelessSession;
using Microsoft.AspNetCore.Mvc;

namespace Midavo.ArtigosFact.Controllers;

[ApiController]
[Route("api")]
public class AuthController : ControllerBase
{
    private readonly ILogger<AuthController> _logger;
    private readonly OAuthService _oauth;
    public AuthController(ILogger<AuthController> logger, OAuthService oauth)
    {
        _logger = logger;
        _oauth  = oauth;
    }

    [HttpGet("session")]
    public ApiResponse GetSession() {
        var session = HttpContext.Features.Get<UserSession>()!;
        return new ApiResponse<UserSession>(async () => {
            _logger.LogDebug($"[GET] /session: validating session for user {session.Name}");
            // The expiry check runs first and short-circuits. With TokenExp 1000 and a current
            // Unix time of 1200, the session is renewed without calling ValidateSession. Only an
            // unexpired token is checked with OAuthService.
            if (session.TokenExp < StringExtensions.UnixTime(DateTime.UtcNow) || !await _oauth.ValidateSession(session)) {
                _logger.LogDebug($"[GET] /session: session not valid for user {session.Name}, trying to renew it instead");
                var newSession = await _oauth.RenewUserSession(session);
                var manager = getManager();
                // The renewed session is saved through the session manager before it is returned,
                // as in GetRenew and PostSignIn.
                manager.Save(newSession);
                return newSession;
            }
            return session;
        }, session, _logger);
    }

    [HttpGet("renew")]
    public ApiResponse GetRenew() {
        var session = HttpContext.Features.Get<UserSession>()!;
        return new ApiResponse<UserSession>(async () => {
            _logger.LogDebug($"[GET] /renew: user {session.Name} asked to renew their session");
            var newSession = await _oauth.RenewUserSession(session);
            var manager = getManager();
            manager.Save(newSession);
            return newSession;
        }, session, _logger);
    }

    
    [HttpPost("signIn")]
    public ApiResponse PostSignIn([FromBody] SignInDTO? payload) {
        // No session is read from the features here, and this ApiResponse overload takes none.
        return new ApiResponse<UserSession>(async () => {
            if (payload == null) throw new AllFieldsRequiredException();
            // The ! assumes GetUserSession returned a session for these credentials.
            var session = (await _oauth.GetUserSession(payload.UserId, payload.Password))!;
           _logger.LogDebug($"[POST] /signIn: user {session.Name} has successfully signed ing");
            var manager = getManager();
            manager.Save(session);
            return session;
        }, _logger, true);
    }

    [HttpGet("signOut")]
    public ApiResponse GetSignOut() {
        var session = HttpContext.Features.Get<UserSession>()!;
        // A synchronous delegate is used because destroying the session involves no awaited call.
        return new ApiResponse<bool>(() => {
            _logger.LogDebug($"[GET] /signOut: user {session.Name} is signing out");
            var manager = getManager();
            manager.Destroy();
            return true;
        }, session, _logger);
    }
    private SessionManager<UserSession> getManager() {
        return HttpContext.Features.Get<SessionManager<UserSession>>() ?? throw new BadRequestException();
    }
}
