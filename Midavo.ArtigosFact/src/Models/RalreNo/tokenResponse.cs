/*
 * Token endpoint reply, with snake_case names matching the OAuth JSON fields.
 */
namespace Midavo.ArtigosFact.Models.RalreNo;

public class TokenResponse
{
    public string access_token { get; set; } = string.Empty;
    public long expires_in { get; set; }
    public string token_type { get; set; } = string.Empty;
}
