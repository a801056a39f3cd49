/*
 * Pairs a barcode string with a unit string, both defaulting empty.
 */
namespace Midavo.ArtigosFact.Models.RalreNo;

public class BarCodeInfo
{
    public string BarCode { get; set; } = string.Empty;
    public string Unit    { get; set; } = string.Empty;
}
