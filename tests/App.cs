/*
 * Test host for the application. Each App starts its own in-process Catalogue::Program, reached
 * through the extern alias, with a chosen token lifetime. Every HttpClient the application builds
 * is routed to that program's test server. A LogSink registered as a logging provider keeps error
 * messages for tests to inspect.
 */
extern alias Catalogue;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Midavo.ArtigosFact.Tests;

/// <summary>
/// The program as Program.cs joins it, calling the catalogue stand-in in-process, with the error
/// messages it logs kept in Log.
/// </summary>
public class App : WebApplicationFactory<Program>
{
    public readonly LogSink Log = new();
    /// <summary>
    /// Built in the constructor but started only when its Server is first read, which happens when
    /// the application's first HttpClient handler is created.
    /// </summary>
    private readonly WebApplicationFactory<Catalogue::Program> _catalogue;

    public App(int tokenLifetime = 3600)
    {
        // The catalogue program adds TokenLifetime seconds to now, so a negative value issues
        // tokens already past their expiry.
        _catalogue = new WebApplicationFactory<Catalogue::Program>()
            .WithWebHostBuilder(builder => builder.UseSetting("TokenLifetime", tokenLifetime.ToString()));
    }

    protected override void ConfigureWebHost(IWebHostBuilder builder) {
        builder.ConfigureLogging(logging => logging.AddProvider(Log));
        // ConfigureHttpClientDefaults covers both typed clients from Program.cs: their BaseAddress
        // stays, but requests go to the in-memory server instead of the network.
        builder.ConfigureServices(services => services.ConfigureHttpClientDefaults(client =>
            client.ConfigurePrimaryHttpMessageHandler(() => _catalogue.Server.CreateHandler())));
    }

    public override async ValueTask DisposeAsync() {
        // Disposes the catalogue factory first, then the application's own.
        await _catalogue.DisposeAsync();
        await base.DisposeAsync();
    }

    /// <summary>
    /// A client holding the session cookie of the stand-in's user.
    /// </summary>
    public async Task<HttpClient> SignIn() {
        // Clients from CreateClient keep cookies by default, so the cookie set by sign-in is sent
        // on later calls.
        var client = CreateClient();
        (await client.PostAsJsonAsync("/api/signIn", new { userId = "demo", password = "demo-password" })).EnsureSuccessStatusCode();
        return client;
    }

    public static async Task<JsonNode> Read(HttpResponseMessage response) {
        return JsonNode.Parse(await response.Content.ReadAsStringAsync())!;
    }
}

/// <summary>
/// Acts as its own ILogger for every category and keeps only Error-level messages, formatted. The
/// list is locked because concurrent requests may log at the same time.
/// </summary>
public class LogSink : ILoggerProvider, ILogger
{
    public readonly List<string> Errors = new();

    public ILogger CreateLogger(string categoryName) => this;
    public IDisposable? BeginScope<TState>(TState state) where TState : notnull => null;
    public bool IsEnabled(LogLevel logLevel) => true;
    public void Dispose() { }

    public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception, Func<TState, Exception?, string> formatter) {
        if (logLevel == LogLevel.Error) lock (Errors) Errors.Add(formatter(state, exception));
    }
}
