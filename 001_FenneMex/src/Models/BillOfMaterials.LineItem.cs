/*
 * Holds one BOM line: a part, the list of cut lengths taken from one stock piece, a count and the
 * stock unit cost. The total length, an over-length flag and a price are derived from these on
 * each read.
 */
using UnitsNet;

namespace FenneMex.Models;

public partial class BillOfMaterials
{
    public sealed class LineItem
    {
        #region Fields

        private List<Length> cuts = new();

        #endregion
        
        #region Constructors

        public LineItem(string partNumber, string partName, string description, Length cut, int quantity, UnitCost unitCost)
        {
            PartNumber = partNumber;
            PartName = partName;
            Description = description;
            Cuts.Add(cut);
            Quantity = quantity;
            UnitCost = unitCost;
        }

        public LineItem(string partNumber, string partName, string description, List<Length> cuts, int quantity,
            UnitCost unitCost)
        {
            PartNumber = partNumber;
            PartName = partName;
            Description = description;
            // The caller's list itself is stored, so items built from the same list share one cut
            // list and see each other's changes to it.
            Cuts = cuts;
            Quantity = quantity;
            UnitCost = unitCost;
        }

        #endregion

        #region Properties

        public string PartNumber { get; set; }
        public string PartName { get; set; }
        public string Description { get; set; }

        /// <summary>
        /// Adds the cuts in inches, whatever unit each cut is stored in.
        /// </summary>
        public Length RequiredLength =>
            Length.FromInches(Cuts.Select(x => x.Inches).Sum());

        public List<Length> Cuts
        {
            get => cuts;
            set => cuts = value;
        }

        public int Quantity { get; set; }

        public UnitCost UnitCost { get; set; }

        /// <summary>
        /// With a unit cost of 12.50 and quantity 3 the amount is 37.50; it is zero whenever the
        /// cuts exceed the stock length.
        /// </summary>
        public decimal Amount => !ExceedsAvailableUnitLength ? UnitCost.Cost * Quantity : 0.0M;

        /// <summary>
        /// The comparison is strictly greater, so cuts summing exactly to the stock length still
        /// fit.
        /// </summary>
        public bool ExceedsAvailableUnitLength => RequiredLength > UnitCost.UnitLength;

        #endregion
    }
}
