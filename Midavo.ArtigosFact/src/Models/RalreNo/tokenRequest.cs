/*
 * Body of an OAuth client-credentials token request, where grant_type is fixed and read-only.
 */
namespace Midavo.ArtigosFact.Models.RalreNo;

public class TokenRequest
{
    public string grant_type { get; } = "client_credentials";
    public string client_id { get; set; } = string.Empty;
    public string client_secret_hash { get; set; } = string.Empty;
}
