/*
 * Wraps the catalogue REST calls. Each public method builds a company-scoped relative path and
 * hands it to Send, which attaches the session's access token as a Bearer header and any body as
 * JSON. Read then throws on a non-success status and deserialises the answer. UpsertProduct skips
 * Read and reports only whether the status was a success.
 */
using System.Net.Http.Headers;
using Midavo.ArtigosFact.Models;
using Midavo.ArtigosFact.Models.RalreNo;

namespace Midavo.ArtigosFact.Services;

/// <summary>
/// Catalogue calls to the service, each with the session's token; failures throw, except a refused
/// upsert, which answers false.
/// </summary>
public class AppService
{
    private readonly HttpClient _client;

    public AppService(HttpClient client)
    {
        _client = client;
    }

    public Task<IEnumerable<Company>> GetCompanyList(UserSession session) {
        return Read<IEnumerable<Company>>(HttpMethod.Get, "companies", null, session);
    }

    public Task<IEnumerable<Class>> GetCompanyClasses(string company, UserSession session) {
        // EscapeDataString keeps a code in one path segment, so "A/B" is sent as "A%2FB".
        return Read<IEnumerable<Class>>(HttpMethod.Get, $"companies/{Uri.EscapeDataString(company)}/classes", null, session);
    }

    public Task<IEnumerable<SClass>> GetCompanySClasses(string company, UserSession session) {
        return Read<IEnumerable<SClass>>(HttpMethod.Get, $"companies/{Uri.EscapeDataString(company)}/sclasses", null, session);
    }

    public Task<IEnumerable<Node>> GetCompanyNodes(string company, UserSession session) {
        return Read<IEnumerable<Node>>(HttpMethod.Get, $"companies/{Uri.EscapeDataString(company)}/nodes", null, session);
    }

    public Task<IEnumerable<Product>> GetProducts(string company, FindDTO filter, UserSession session) {
        // The filter goes as a JSON POST body, not as query parameters, and JsonContent's web
        // defaults send Search and Class as "search" and "class".
        return Read<IEnumerable<Product>>(HttpMethod.Post, $"companies/{Uri.EscapeDataString(company)}/products/search", filter, session);
    }

    public async Task<bool> UpsertProduct(string company, CreateDTO payload, UserSession session) {
        // Only the Product inside the payload is sent. A non-success status becomes false instead
        // of an exception, but a transport failure from SendAsync still throws.
        return (await Send(HttpMethod.Put, $"companies/{Uri.EscapeDataString(company)}/products", payload.Product, session)).IsSuccessStatusCode;
    }

    private async Task<T> Read<T>(HttpMethod method, string path, object? body, UserSession session) {
        var response = await Send(method, path, body, session);
        response.EnsureSuccessStatusCode();
        // The null-forgiving operator only silences the compiler, so a JSON null body reaches the
        // caller as null despite the non-nullable type.
        return (await response.Content.ReadFromJsonAsync<T>())!;
    }

    private Task<HttpResponseMessage> Send(HttpMethod method, string path, object? body, UserSession session) {
        // A relative path is resolved against the typed client's BaseAddress, and a fresh request
        // per call keeps the Authorization header from leaking between sessions.
        var request = new HttpRequestMessage(method, path);
        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", session.AccessToken);
        if (body != null) request.Content = JsonContent.Create(body);
        return _client.SendAsync(request);
    }
}
