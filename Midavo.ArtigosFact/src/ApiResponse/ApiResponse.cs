using Microsoft.AspNetCore.Mvc;

namespace Midavo.WebApps.ApiResponse;

/// <summary>
/// Result returned by the actions: runs the work when it executes and writes one JSON shape for
/// every answer. A request that is not authorised gets 401 and its work does not run.
/// </summary>
public class ApiResponse : IActionResult
{
    private readonly ILogger _logger;
    private readonly bool    _authorised;

    /// <param name="logger">The logger</param>
    /// <param name="authorised">True when the work may run: endpoints that need no session pass true</param>
    public ApiResponse(ILogger logger, bool authorised)
    {
        _logger     = logger;
        _authorised = authorised;
    }

    protected virtual Task<object?> Run() {
        return Task.FromResult<object?>(null);
    }

    public async Task ExecuteResultAsync(ActionContext context) {
        var status = StatusCodes.Status200OK;
        object? data = null;
        string? error = null;
        try {
            if (!_authorised) {
                status = StatusCodes.Status401Unauthorized;
                error  = "Unauthorized";
            } else {
                data = await Run();
            }
        } catch (Exception ex) when (ex is AllFieldsRequiredException || ex is BadRequestException) {
            status = StatusCodes.Status400BadRequest;
            error  = ex.Message;
        } catch (Exception ex) {
            _logger.LogError(ex.ToString());
            status = StatusCodes.Status500InternalServerError;
            error  = ex.Message;
        }
        context.HttpContext.Response.StatusCode = status;
        await context.HttpContext.Response.WriteAsJsonAsync(new { success = error == null, data, error });
    }
}

/// <summary>
/// Result whose work produces the data; with a session argument, a null session means 401.
/// </summary>
public class ApiResponse<T> : ApiResponse
{
    private readonly Func<Task<T>> _work;

    public ApiResponse(Func<Task<T>> work, object? session, ILogger logger) : base(logger, session != null)
    {
        _work = work;
    }

    public ApiResponse(Func<T> work, object? session, ILogger logger) : this(() => Task.FromResult(work()), session, logger)
    {
    }

    public ApiResponse(Func<Task<T>> work, ILogger logger, bool authorised) : base(logger, authorised)
    {
        _work = work;
    }

    public ApiResponse(Func<T> work, ILogger logger, bool authorised) : this(() => Task.FromResult(work()), logger, authorised)
    {
    }

    protected override async Task<object?> Run() {
        return await _work();
    }
}
