/*
 * Upsert body wrapping one Product; only that Product is sent onward.
 */
using Midavo.ArtigosFact.Models.RalreNo;

namespace Midavo.ArtigosFact.Models;

public class CreateDTO
{
    public Product Product { get; set; } = new Product();
}
