/*
 * Answers liveness checks, returns the configured feature and barcode names, and writes
 * client-sent error reports to the log.
 */
using System.Dynamic;
using Midavo.WebApps.ApiResponse;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Midavo.ArtigosFact.Controllers;

[ApiController]
[Route("api")]
public class RootController : ControllerBase
{
    private readonly ILogger<RootController> _logger;
    private readonly IEnumerable<string> _features;
    private readonly IEnumerable<string> _barcodes;
    public RootController(ILogger<RootController> logger, IConfiguration config)
    {
        _logger   = logger;
        // Both lists are read once, at construction. A missing config section yields an empty list
        // rather than null.
        _features = config.GetSection("AppConfig:Features").Get<IEnumerable<string>>() ?? new List<string>();
        _barcodes = config.GetSection("AppConfig:Barcodes").Get<IEnumerable<string>>() ?? new List<string>();
    }

    [HttpGet("isAlive")]
    public ApiResponse Get() {
        return new ApiResponse(_logger, true);
    }

    [HttpGet("features")]
    public ApiResponse GetFeatures() {
        // Names are lowercased lazily, each time the result is enumerated, and the stored
        // configuration values are left unchanged.
        return new ApiResponse<IEnumerable<string>>(() => 
            _features.Select(f => f.ToLower()), 
        _logger, true);
    }

    [HttpGet("barcodes")]
    public ApiResponse GetBarcodes() {
        return new ApiResponse<IEnumerable<string>>(() => _barcodes.Select(b => b.ToLower()), _logger, true);
    }

    [HttpPost("error")]
    public ApiResponse PostError([FromBody] dynamic payload) {
        return new ApiResponse<bool>(() => {
            // The dynamic body is reparsed into an ExpandoObject and re-serialized with
            // indentation. Any JSON object the client sends is therefore logged as readable text
            // at error level.
            _logger.LogError(JsonConvert.SerializeObject(JsonConvert.DeserializeObject<ExpandoObject>(payload.ToString(), new ExpandoObjectConverter()), Formatting.Indented) as string);
            return true;
        }, _logger, true);
    }
}
