/*
 * Exercises the StatelessSession library as the application configures it. Three cookies are
 * tried: one saved by SessionManager with the registered SessionOptions, one that cannot be
 * decrypted, and one under an empty or short cookie secret. GET /api/signOut is the probe,
 * answering 200 with a session and 401 without one.
 */
using System.Net;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Midavo.ArtigosFact.Models;
using Midavo.WebApps.StatelessSession;

namespace Midavo.ArtigosFact.Tests;

public class SessionLibraryTests
{
    private static Task<HttpResponseMessage> SignOut(WebApplicationFactory<Program> app, string cookie) {
        var client = app.CreateClient();
        client.DefaultRequestHeaders.Add("Cookie", cookie);
        return client.GetAsync("/api/signOut");
    }

    [Fact]
    public async Task SavedSessionIsRestoredUnderBasePathOnly() {
        using var app = new App();
        var context = new DefaultHttpContext();
        new SessionManager<UserSession>(context.Response, app.Services.GetRequiredService<IOptions<SessionOptions>>().Value).Save(new UserSession { Name = "demo" });
        // The cookie is written on a standalone DefaultHttpContext, and only its name=value part,
        // before the first ';', is replayed to the host.
        var cookie = context.Response.Headers.SetCookie.ToString().Split(';')[0];

        Assert.Equal(HttpStatusCode.OK, (await SignOut(app, cookie)).StatusCode);
        // The same cookie under a base path of /other no longer yields a session for /api routes,
        // so the probe answers 401.
        using var outside = app.WithWebHostBuilder(builder => builder.UseSetting("StatelessSession:BasePath", "/other"));
        Assert.Equal(HttpStatusCode.Unauthorized, (await SignOut(outside, cookie)).StatusCode);
    }

    [Fact]
    public async Task UndecryptableCookieIsLoggedAndTheRequestGoesOnWithoutSession() {
        using var app = new App();
        // A value that is not Encrypt output must fail to decrypt, be logged as an error and leave
        // the request without a session or a new cookie.
        var response = await SignOut(app, "session=not-a-session");
        Assert.Equal(HttpStatusCode.Unauthorized, response.StatusCode);
        Assert.False(response.Headers.Contains("Set-Cookie"));
        Assert.NotEmpty(app.Log.Errors);
    }

    [Theory]
    [InlineData("")]
    [InlineData("too-short")]
    public async Task MissingOrShortCookieSecretFailsTheRequest(string secret) {
        // An empty or short CookieSecret makes even /api/isAlive, which needs no session, answer
        // 500.
        using var app = new App().WithWebHostBuilder(builder => builder.UseSetting("StatelessSession:CookieSecret", secret));
        var response = await app.CreateClient().GetAsync("/api/isAlive");
        Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
    }
}
