// Stand-in for the remote catalogue service: serves its contract from catalogue.json; tokens and
// upserted products are kept in memory while it runs.
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

var builder = WebApplication.CreateBuilder(args);
var app = builder.Build();
var data = JsonNode.Parse(File.ReadAllText(Path.Combine(app.Environment.ContentRootPath, "catalogue.json")))!;
var lifetime = app.Configuration.GetValue("TokenLifetime", 3600);
var tokens = new ConcurrentDictionary<string, DateTime>();

JsonObject? Company(string code) => data["companies"]!.AsArray().FirstOrDefault(c => (string?)c!["code"] == code)?.AsObject();

// Every call but POST token needs a live Bearer token.
app.Use(async (context, next) => {
    var token = context.Request.Headers.Authorization.ToString().Replace("Bearer ", "");
    if ((context.Request.Path == "/token" && HttpMethods.IsPost(context.Request.Method))
        || (tokens.TryGetValue(token, out var expiry) && expiry > DateTime.UtcNow)) await next();
    else context.Response.StatusCode = StatusCodes.Status401Unauthorized;
});

app.MapPost("/token", (JsonObject request) => {
    var user = data["users"]!.AsArray().FirstOrDefault(u => (string?)u!["id"] == (string?)request["client_id"]);
    var hash = user == null ? null : Convert.ToHexStringLower(SHA256.HashData(Encoding.UTF8.GetBytes((string)user["password"]!)));
    if (hash == null || hash != (string?)request["client_secret_hash"]) return Results.Unauthorized();
    var token = Convert.ToHexStringLower(RandomNumberGenerator.GetBytes(32));
    tokens[token] = DateTime.UtcNow.AddSeconds(lifetime);
    return Results.Ok(new { access_token = token, expires_in = lifetime, token_type = "Bearer" });
});

app.MapGet("/token", () => Results.Ok());

app.MapGet("/companies", () => data["companies"]!.AsArray().Select(c => new { code = (string?)c!["code"], name = (string?)c["name"] }));

app.MapGet("/companies/{company}/{list:regex(^(classes|sclasses|nodes)$)}", (string company, string list) =>
    Company(company) is { } found ? Results.Ok(found[list]) : Results.NotFound());

app.MapPost("/companies/{company}/products/search", (string company, JsonObject filter) => {
    if (Company(company) is not { } found) return Results.NotFound();
    var search = (string?)filter["search"] ?? "";
    var classCode = (string?)filter["class"] ?? "";
    return Results.Ok(found["products"]!.AsArray().Where(p =>
        (search == "" || new[] { "code", "name", "barCode" }.Any(f => ((string?)p![f] ?? "").Contains(search, StringComparison.OrdinalIgnoreCase)))
        && (classCode == "" || (string?)p!["class"]?["code"] == classCode)));
});

app.MapPut("/companies/{company}/products", (string company, JsonObject product) => {
    if (Company(company) is not { } found) return Results.NotFound();
    if (string.IsNullOrEmpty((string?)product["code"])) return Results.BadRequest();
    var products = found["products"]!.AsArray();
    products.Remove(products.FirstOrDefault(p => (string?)p!["code"] == (string?)product["code"]));
    products.Add(product);
    return Results.Ok();
});

app.Run();
