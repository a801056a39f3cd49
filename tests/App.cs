using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Logging;

namespace Midavo.ArtigosFact.Tests;

/// <summary>
/// The program as Program.cs joins it, with the error messages it logs kept in Log.
/// </summary>
public class App : WebApplicationFactory<Program>
{
    public readonly LogSink Log = new();

    protected override void ConfigureWebHost(IWebHostBuilder builder) {
        builder.ConfigureLogging(logging => logging.AddProvider(Log));
    }

    public static async Task<JsonNode> Read(HttpResponseMessage response) {
        return JsonNode.Parse(await response.Content.ReadAsStringAsync())!;
    }
}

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
