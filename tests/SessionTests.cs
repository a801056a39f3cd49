/*
 * Covers the session lifecycle through the application's routes: sign-in, refusal, reading back,
 * renewal and sign-out. Each test uses a fresh App, so the catalogue program's in-memory token
 * store starts empty. Session data is read from the answer envelope, and cookies are carried by
 * the client.
 */
using System.Net;
using System.Net.Http.Json;
using Midavo.WebApps.Extensions;

namespace Midavo.ArtigosFact.Tests;

public class SessionTests
{
    [Fact]
    public async Task SignInAnswersTheSessionAndSetsTheCookie() {
        using var app = new App();
        var response = await app.CreateClient().PostAsJsonAsync("/api/signIn", new { userId = "demo", password = "demo-password" });
        var session = (await App.Read(response))["data"]!;
        Assert.Equal("demo", (string)session["name"]!);
        // TokenExp is in Unix seconds, so it is compared with UnixTime of now; with the default
        // 3600-second lifetime it lies about an hour ahead.
        Assert.True((long)session["tokenExp"]! > StringExtensions.UnixTime(DateTime.UtcNow));
        Assert.True(response.Headers.Contains("Set-Cookie"));
    }

    [Fact]
    public async Task SignInRefusesAWrongPasswordAndAMissingBody() {
        using var app = new App();
        var client = app.CreateClient();
        foreach (var response in new[] {
            await client.PostAsJsonAsync("/api/signIn", new { userId = "demo", password = "wrong" }),
            await client.PostAsync("/api/signIn", null) }) {
            Assert.False((bool)(await App.Read(response))["success"]!);
            Assert.False(response.Headers.Contains("Set-Cookie"));
        }
    }

    [Fact]
    public async Task SessionAnswersTheSignedInSession() {
        using var app = new App();
        var client = await app.SignIn();
        var session = (await App.Read(await client.GetAsync("/api/session")))["data"]!;
        Assert.Equal("demo", (string)session["name"]!);
    }

    /// <summary>
    /// GET session renews a token whose TokenExp has passed; GET renew always renews.
    /// </summary>
    [Theory]
    [InlineData(-60, "/api/session")]
    [InlineData(3600, "/api/renew")]
    public async Task RenewalAnswersANewTokenAndSavesIt(int tokenLifetime, string path) {
        // With -60 the token's TokenExp is already past, so GET session must renew it. With 3600
        // the token is still valid, so only /api/renew forces a renewal.
        using var app = new App(tokenLifetime);
        var client = await app.SignIn();
        var first = await App.Read(await client.GetAsync("/api/session"));
        var response = await client.GetAsync(path);
        Assert.True(response.Headers.Contains("Set-Cookie"));
        // The renewed session must come with a new Set-Cookie and a different access token from
        // the one first read.
        Assert.NotEqual((string)first["data"]!["accessToken"]!, (string)(await App.Read(response))["data"]!["accessToken"]!);
    }

    /// <summary>
    /// GET session renews a token that the service refuses before its TokenExp, here one issued by
    /// another run of the service.
    /// </summary>
    [Fact]
    public async Task SessionRenewsATokenTheServiceRefuses() {
        using var first = new App();
        // Both Apps read the same configuration, so the second can read the first's cookie, but
        // its own catalogue program never issued that token and refuses it.
        using var second = new App();
        var signIn = await first.CreateClient().PostAsJsonAsync("/api/signIn", new { userId = "demo", password = "demo-password" });
        var client = second.CreateClient();
        // Only the name=value part of the first Set-Cookie header is replayed.
        client.DefaultRequestHeaders.Add("Cookie", signIn.Headers.GetValues("Set-Cookie").First().Split(';')[0]);
        var response = await client.GetAsync("/api/session");
        Assert.True(response.Headers.Contains("Set-Cookie"));
        Assert.NotEqual((string)(await App.Read(signIn))["data"]!["accessToken"]!, (string)(await App.Read(response))["data"]!["accessToken"]!);
    }

    [Fact]
    public async Task SignOutDeletesTheCookie() {
        using var app = new App();
        var client = await app.SignIn();
        Assert.True((bool)(await App.Read(await client.GetAsync("/api/signOut")))["data"]!);
        // After sign-out the same client gets 401 from GET session, so the cookie no longer
        // carries a session.
        Assert.Equal(HttpStatusCode.Unauthorized, (await client.GetAsync("/api/session")).StatusCode);
    }
}
