/*
 * Sign-in credentials; an omitted JSON field leaves an empty string.
 */
namespace Midavo.ArtigosFact.Models;

public class SignInDTO
{
    public string UserId   { get; set; } = string.Empty;
    public string Password { get; set; } = string.Empty;
}
