namespace Midavo.ArtigosFact.Models;

/// <summary>
/// The signed-in user kept in the session cookie. Name is the user id, which is also the client
/// id; TokenExp is in Unix seconds. The secret hash lets the token be
/// renewed without the password; it stays in the cookie and out of the answers.
/// </summary>
public class UserSession
{
    public string Name        { get; set; } = string.Empty;
    public long   TokenExp    { get; set; }
    public string AccessToken { get; set; } = string.Empty;
    [System.Text.Json.Serialization.JsonIgnore]
    public string SecretHash  { get; set; } = string.Empty;
}
