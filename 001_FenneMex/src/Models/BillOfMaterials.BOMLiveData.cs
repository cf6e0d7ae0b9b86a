/*
 * Turns an antenna's physical tube sections into BOM line items, one cut per section, and wraps
 * them with the antenna in a BOMModel that does the stock packing and grouping. A vertical BOM
 * lists only element sections, while any other lists boom sections plus element sections taken
 * twice.
 */
using UnitsNet;

namespace FenneMex.Models;

public partial class BillOfMaterials
{
    public partial class BOMLiveData
    {
        #region Methods: Not Shared

        /// <summary>
        /// Creates a BOM from the sections of the antenna's boom and elements.
        /// </summary>
        public BOMModel GetBOMDetails(Antenna antenna)
        {
            IEnumerable<LineItem> lineItems = [];
            // Each Select builds one LineItem per section, carrying the part number of the
            // best-fitting stock part and that part's unit cost for the section's length.
            if (antenna.VerticalBOM)
            {
                // Create line items for the element sections
                lineItems = antenna.Boom.Elements
                    .SelectMany(e => e.PhysicalSections)
                    .Select(s => new LineItem(
                        s.Item.Tube.SelectBestPart(s.Item.Length).Sku,
                        s.Item.Tube.ToString(),
                        s.Item.Tube.ToString(),
                        s.Item.Length,
                        1,
                        s.Item.Tube.BestUnitCost(s.Item.Length)))
                    .OrderBy(li => li.Description)
                    .Where(s => s.RequiredLength.CompareTo(Length.Zero) != 0);
            }
            else
            {
                // Create line items for the boom sections
                var booms = antenna.Boom.PhysicalSections
                    .Select(s => new LineItem(
                        s.Item.Tube.SelectBestPart(s.Item.Length).Sku,
                        s.Item.Tube.ToString(),
                        s.Item.Tube.ToString(),
                        s.Item.Length,
                        1,
                        s.Item.Tube.BestUnitCost(s.Item.Length)));

                // Create line items for the mounting hardware on both sides
                var mounting = antenna.Boom.Elements
                    .SelectMany(e => e.PhysicalSections)
                    .Select(s => new LineItem(
                        s.Item.Tube.SelectBestPart(s.Item.Length).Sku,
                        s.Item.Tube.ToString(),
                        s.Item.Tube.ToString(),
                        s.Item.Length,
                        2,
                        s.Item.Tube.BestUnitCost(s.Item.Length)));

                // LineItem defines no equality of its own here, so Union compares references and
                // keeps every boom and element item. Zero-length sections are dropped after
                // sorting.
                lineItems = booms.Union(mounting)
                    .OrderBy(li => li.Description)
                    .Where(s => s.RequiredLength.CompareTo(Length.Zero) != 0);
            }
            
            // The query is deferred, so each time the model enumerates it the sections are read
            // again and fresh LineItem objects are made.
            return new BOMModel(antenna, lineItems);
        }
        
        #endregion
    }
}
