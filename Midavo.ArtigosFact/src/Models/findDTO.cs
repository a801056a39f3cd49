namespace Midavo.ArtigosFact.Models;

/// <summary>
/// Product filter: Search is matched in Code, Name or BarCode, Class is a class code; empty means
/// no filter.
/// </summary>
public class FindDTO
{
    public string Search { get; set; } = string.Empty;
    public string Class  { get; set; } = string.Empty;
}
