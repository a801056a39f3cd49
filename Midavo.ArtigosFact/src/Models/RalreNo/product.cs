/*
 * Describes the product record returned by the product search endpoint: stock levels, three
 * prices, dimensions, tax, units of measure and barcodes. Reference-typed members start as empty
 * strings, empty sequences or new Class and Tax instances. A freshly built Product therefore has
 * no null members until one is assigned.
 */
using System.Collections.Generic;
using System.Linq;

namespace Midavo.ArtigosFact.Models.RalreNo;

public class Product
{
    public Guid      Id              { get; set; }
    public decimal   Stock           { get; set; }
    public decimal   MaxStock        { get; set; }
    public decimal   MinStock        { get; set; }
    public decimal   ToOrderStock    { get; set; }
    public bool      Active          { get; set; }
    public decimal   Price           { get; set; }
    public decimal   Price2          { get; set; }
    public decimal   Price3          { get; set; }
    public int       DecimalsPlaces  { get; set; }
    public decimal   Length          { get; set; }
    public decimal   Width           { get; set; }
    public decimal   Height          { get; set; }
    public decimal   Package         { get; set; }
    public decimal   PriceDecimalsPlaces { get; set; }

    public string Observations { get; set; } = string.Empty;
    public string Location     { get; set; } = string.Empty;
    /// <summary>
    /// Defaults to the local clock at construction time, not UTC.
    /// </summary>
    public DateTime ChangedDate { get; set; } = DateTime.Now;
    public Class Class { get; set; } = new Class();
    
    /// <summary>
    /// Empty by default, so callers can enumerate it without a null check.
    /// </summary>
    public IEnumerable<UnitsMeasure> UnitsMeasure { get; set; } = Enumerable.Empty<UnitsMeasure>();

    public string Code        { get; set; } = string.Empty;
    public string Warehouse   { get; set; } = string.Empty;
    public string Color       { get; set; } = string.Empty;
    public string Size        { get; set; } = string.Empty;
    public string Name        { get; set; } = string.Empty;
    public string BarCode     { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public Tax Tax            { get; set; } = new Tax();
    public string Unit        { get; set; } = string.Empty;
    public string DimensionUnit { get; set; } = string.Empty;
    public string LastSupplierCode { get; set; } = string.Empty;
    public string LastSupplierName { get; set; } = string.Empty;
    public string MaterialRequestProductID { get; set; } = string.Empty;
    /// <summary>
    /// Held as a string, unlike the decimal stock fields.
    /// </summary>
    public string MaterialRequestProductQtd { get; set; } = string.Empty;
    public IEnumerable<BarCodeInfo> BarCodes { get; set; } = Enumerable.Empty<BarCodeInfo>();
}

/// <summary>
/// A unit entry listed in Product.UnitsMeasure. uProduct holds a product Guid, the same type as
/// Product.Id.
/// </summary>
public class UnitsMeasure
{
    public Guid uProduct     { get; set; }
    public decimal Factor    { get; set; }
    public bool Default      { get; set; }
    public int Order         { get; set; } 
    public string Unit        { get; set; } = string.Empty;
}

/// <summary>
/// The tax attached to a product, with TaxValue as a whole number and Code as a string.
/// </summary>
public class Tax
{
    public int     TaxValue { get; set; }
    public string  Code     { get; set; } = string.Empty;
}
