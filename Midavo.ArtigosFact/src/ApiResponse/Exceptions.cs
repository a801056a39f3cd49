namespace Midavo.WebApps.ApiResponse;

/// <summary>
/// A required field is missing; answered with 400.
/// </summary>
public class AllFieldsRequiredException : Exception
{
    public AllFieldsRequiredException() : base("All fields are required") { }
}

/// <summary>
/// The request cannot be served as sent; answered with 400.
/// </summary>
public class BadRequestException : Exception
{
    public BadRequestException() : base("Bad request") { }
}
