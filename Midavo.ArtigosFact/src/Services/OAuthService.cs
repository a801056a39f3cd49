/*
 * Obtains and checks catalogue access tokens. Sign-in hashes the password with SHA-256 into
 * lower-case hex and posts it with the user id. Renewal reposts the hash kept in the session, so
 * the password is not needed again. RequestToken turns the answer into a UserSession.
 */
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using Midavo.ArtigosFact.Models;
using Midavo.ArtigosFact.Models.RalreNo;
using Midavo.WebApps.Extensions;

namespace Midavo.ArtigosFact.Services;

/// <summary>
/// Token calls to the catalogue service; a refused token request throws.
/// </summary>
public class OAuthService
{
    private readonly HttpClient _client;

    public OAuthService(HttpClient client)
    {
        _client = client;
    }

    public Task<UserSession> GetUserSession(string userId, string password) {
        // The hash is always 64 lower-case hex characters, the form the token endpoint compares
        // against.
        return RequestToken(userId, Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes(password))));
    }

    public Task<UserSession> RenewUserSession(UserSession session) {
        return RequestToken(session.Name, session.SecretHash);
    }

    /// <summary>
    /// True while the service still accepts the session's token.
    /// </summary>
    public async Task<bool> ValidateSession(UserSession session) {
        var request = new HttpRequestMessage(HttpMethod.Get, "token");
        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", session.AccessToken);
        // Any non-success status, not only 401, counts as a token the service no longer accepts.
        return (await _client.SendAsync(request)).IsSuccessStatusCode;
    }

    private async Task<UserSession> RequestToken(string clientId, string secretHash) {
        var response = await _client.PostAsJsonAsync("token", new TokenRequest { client_id = clientId, client_secret_hash = secretHash });
        response.EnsureSuccessStatusCode();
        var token = (await response.Content.ReadFromJsonAsync<TokenResponse>())!;
        // TokenExp uses this server's clock when the answer arrives; for example, expires_in 3600
        // at Unix time 1000 gives 4600.
        return new UserSession {
            Name        = clientId,
            TokenExp    = StringExtensions.UnixTime(DateTime.UtcNow) + token.expires_in,
            AccessToken = token.access_token,
            SecretHash  = secretHash
        };
    }
}
