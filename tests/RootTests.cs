/*
 * Checks routes that need no sign-in: the liveness answer, the configured lists returned in lower
 * case, and the error-logging endpoint.
 */
using System.Net;
using System.Net.Http.Json;

namespace Midavo.ArtigosFact.Tests;

public class RootTests
{
    [Fact]
    public async Task IsAliveAnswersSuccess() {
        using var app = new App();
        var answer = await App.Read(await app.CreateClient().GetAsync("/api/isAlive"));
        Assert.True((bool)answer["success"]!);
    }

    [Theory]
    [InlineData("/api/features", """["search","upsert"]""")]
    [InlineData("/api/barcodes", """["ean13","code128"]""")]
    public async Task ConfiguredListsAreLowerCased(string path, string expected) {
        using var app = new App();
        var answer = await App.Read(await app.CreateClient().GetAsync(path));
        // ToJsonString compares the whole array text, so both the order and the casing of the
        // configured values must match.
        Assert.Equal(expected, answer["data"]!.ToJsonString());
    }

    [Fact]
    public async Task ErrorLogsAnObjectIndentedAndRefusesAnythingElse() {
        using var app = new App();
        var client = app.CreateClient();
        var answer = await App.Read(await client.PostAsJsonAsync("/api/error", new { message = "boom" }));
        Assert.True((bool)answer["data"]!);
        // The logged text must be the posted object re-serialised with two-space indentation and
        // newline breaks.
        Assert.Contains("{\n  \"message\": \"boom\"\n}", app.Log.Errors);
        var refused = await client.PostAsJsonAsync("/api/error", new[] { "boom" });
        // A JSON array instead of an object must end in 500.
        Assert.Equal(HttpStatusCode.InternalServerError, refused.StatusCode);
    }
}
