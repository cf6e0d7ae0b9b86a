/*
 * A price for a length of material, used as a part's unit cost. The unit length is always held in
 * feet, and neither value may be negative. The With methods change the instance in place and
 * return it. Two costs are equal when their amounts match and their lengths compare equal by
 * value.
 */
using FenneMex.Extensions;

using System;
using System.Globalization;

using UnitsNet;
using UnitsNet.Units;

namespace FenneMex.Models {
    public sealed class UnitCost : IEquatable<UnitCost> {

        /// <summary>
        /// Zero cost over zero length. Tube.Cost returns 0 for a part with zero unit length. A new
        /// instance each time, as the With methods change the instance in place.
        /// </summary>
        public static UnitCost Empty => new(0.0M, Length.FromInches(0.0));

        public UnitCost(decimal cost, Length unitLength) {
            Cost = cost;
            UnitLength = unitLength;
        }

        private UnitCost() : this(0.0M, Length.FromInches(0.0)) { }

        public decimal Cost {
            get => cost;
            private set {
                // A negative cost throws, so 0.00 is the lowest allowed.
                if (value < 0.0M) {
                    throw new ArgumentOutOfRangeException(nameof(Cost), "UnitCost Cost cannot be less than $0.00");
                }
                cost = value;
            }
        }

        public Length UnitLength {
            get => unitLength;
            private set {
                if (value < Length.Zero) {
                    throw new ArgumentOutOfRangeException(nameof(UnitLength), "UnitCost UnitLength cannot be less than 0.0");
                }
                // Converted to feet, so 24 in is stored as 2 ft.
                unitLength = value.Unit.Equals(LengthUnit.Foot) ? value : Length.FromFeet(value.Feet);
            }
        }

        public static bool operator ==(UnitCost left, UnitCost right) => left is null && right is null || (left is not null && left.Equals(right));
        public static bool operator !=(UnitCost left, UnitCost right) => !(left == right);

        /// <summary>
        /// Prints the cost with two decimals in the current culture, followed by the length as
        /// formatted by the extension method.
        /// </summary>
        public override string ToString() => Cost.ToString("f2", CultureInfo.CurrentCulture) + " / " + UnitLength.ToOutputStringLargeLength(2);

        public UnitCost WithCost(decimal newValue) {
            Cost = newValue;
            return this;
        }

        public UnitCost WithUnitLength(Length newValue) {
            UnitLength = newValue;
            return this;
        }

        public override bool Equals(object? other) => other is UnitCost x ? Equals(x) : false;

        /// <summary>
        /// Decimal Equals ignores trailing zeros, so 12.0 and 12.00 are equal.
        /// </summary>
        public bool Equals(UnitCost? other) => other is not null ? 
            Cost.Equals(other.Cost) && 
                UnitLength.CompareTo(other.UnitLength) == 0 : false;

        public override int GetHashCode() => Cost.GetHashCode() * 421 ^ UnitLength.GetHashCode() * 421;

        /// <summary>
        /// The setters already reject negative values, so this checks the same limits again.
        /// </summary>
        public bool IsValid() => Cost >= 0.0M && UnitLength >= Length.Zero;

        private decimal cost;
        private Length unitLength;
    }
}
