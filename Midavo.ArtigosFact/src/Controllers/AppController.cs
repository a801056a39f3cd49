/*
 * Serves the company and product endpoints under the api route for the signed-in user. Each action
 * reads the UserSession from the request features. It then hands ApiResponse a delegate that
 * checks the company argument, logs the request and awaits the matching AppService call with that
 * session. The validation exceptions are thrown inside the delegate, not in the action body, so
 * they travel through ApiResponse along with the service's own errors.
 */
using Midavo.ArtigosFact.Models;
using Midavo.ArtigosFact.Models.RalreNo;
using Midavo.ArtigosFact.Services;
using Midavo.WebApps.ApiResponse;
using Midavo.WebApps.Extensions;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;

namespace Midavo.ArtigosFact.Controllers;

[ApiController]
[Route("api")]
public class AppController : ControllerBase
{
    private readonly ILogger<AppController> _logger;
    private readonly AppService _app;

    public AppController(ILogger<AppController> logger, AppService app)
    {
        _logger = logger;
        _app    = app;
    }

    [HttpGet("company")]
    public ApiResponse GetCompanies() {
        // Expects a UserSession to be in the request features before this action runs; the ! only
        // silences the nullable warning.
        var session = HttpContext.Features.Get<UserSession>()!;
        return new ApiResponse<IEnumerable<Company>>(async () => {
            _logger.LogDebug($"[GET] /company: list companies for user: {session.Name}");
            return await _app.GetCompanyList(session);
        }, session, _logger);
    }

    [HttpGet("company/class")]
    public ApiResponse GetCompanyClasses(string? company) {
        var session = HttpContext.Features.Get<UserSession>()!;
        return new ApiResponse<IEnumerable<Class>>(async () => {
            if (company.isEmpty()) throw new AllFieldsRequiredException();
            _logger.LogDebug($"[GET] /company/class: list company ({company})'s classes for user: {session.Name}");
            // The ?? "" only turns the nullable query value into the non-null string AppService
            // takes, after the isEmpty check above.
            return await _app.GetCompanyClasses(company ?? "", session);
        }, session, _logger);
    }

    [HttpGet("company/sclass")]
    public ApiResponse GetCompanySClasses(string? company) {
        var session = HttpContext.Features.Get<UserSession>()!;
        return new ApiResponse<IEnumerable<SClass>>(async () => {
            if (company.isEmpty()) throw new AllFieldsRequiredException();
            _logger.LogDebug($"[GET] /company/sclass: list company ({company})'s super-classes for user: {session.Name}");
            return await _app.GetCompanySClasses(company ?? "", session);
        }, session, _logger);
    }

    [HttpGet("company/nodes")]
    public ApiResponse GetCompanyNodes(string? company) {
        var session = HttpContext.Features.Get<UserSession>()!;
        return new ApiResponse<IEnumerable<Node>>(async () => {
            if (company.isEmpty()) throw new AllFieldsRequiredException();
            _logger.LogDebug($"[GET] /company/nodes: list company ({company})'s nodes for user: {session.Name}");
            return await _app.GetCompanyNodes(company ?? "", session);
        }, session, _logger);
    }

    /// <summary>
    /// A POST on the product route searches, while the PUT below upserts; here the body carries the
    /// search parameters.
    /// </summary>
    [HttpPost("product")]
    public ApiResponse PostProduct(string? company, [FromBody] FindDTO payload) {
        var session = HttpContext.Features.Get<UserSession>()!;
        return new ApiResponse<IEnumerable<Product>>(async () => {
            if (company.isEmpty()) throw new AllFieldsRequiredException();
            // A missing body falls back to a default FindDTO, so the search runs with its default
            // parameters instead of failing.
            if (payload == null) payload = new FindDTO();
            // The payload is serialized into the message when the interpolated string is built,
            // before LogDebug decides whether debug output is enabled.
            _logger.LogDebug($"[POST] /product: search for company ({company})'s products for {session.Name} using params: {Environment.NewLine}{JsonConvert.SerializeObject(payload, Formatting.Indented)}");
            return await _app.GetProducts(company ?? "", payload, session);
        }, session, _logger);
    }


    [HttpPut("product")]
    public ApiResponse PutProduct(string? company, [FromBody] CreateDTO payload) {
        var session = HttpContext.Features.Get<UserSession>()!;
        return new ApiResponse<bool>(async () => { 
            if (company.isEmpty()) throw new AllFieldsRequiredException();
            // An absent body becomes an empty CreateDTO, which is logged and passed to
            // UpsertProduct as is.
            if (payload == null) payload = new();
            _logger.LogDebug($"[PUT] /product: {session.Name} requested to upsert company ({company})'s product: {Environment.NewLine}" + JsonConvert.SerializeObject(payload, Formatting.Indented));
            return await _app.UpsertProduct(company ?? "", payload, session); 
        }, session, _logger);
    }

    
}
