/*
 * Code-and-name entry of the companies list; the code scopes catalogue paths.
 */
namespace Midavo.ArtigosFact.Models.RalreNo;

public class Company
{
    public string Code { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
}
