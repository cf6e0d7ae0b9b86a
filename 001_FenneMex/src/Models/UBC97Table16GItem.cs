/*
 * A row of the height table: an inclusive height range from From to To and one coefficient for
 * each of exposures B, C and D. The helper searches these rows by range.
 */
using System;

using UnitsNet;
using UnitsNet.Units;

namespace FenneMex.Models {

    public readonly struct UBC97Table16GItem : IEquatable<UBC97Table16GItem> {

        public UBC97Table16GItem(Length from, Length to, Double exposureB, Double exposureC, Double exposureD) {
            From = from;
            To = to;
            ExposureB = exposureB;
            ExposureC = exposureC;
            ExposureD = exposureD;
        }

        public Length From { get; }
        public Length To { get; }
        public Double ExposureB { get; }
        public Double ExposureC { get; }
        public Double ExposureD { get; }

        public static bool operator ==(UBC97Table16GItem left, UBC97Table16GItem right) => left.Equals(right);
        public static bool operator !=(UBC97Table16GItem left, UBC97Table16GItem right) => !(left == right);

        public override bool Equals(object? other) => other is UBC97Table16GItem item ? Equals(item) : false;

        /// <summary>
        /// The bounds are compared by value through CompareTo, so the same height in feet or in
        /// inches matches. The coefficients must be exactly equal as doubles, so 0.62 and 0.6200001
        /// differ.
        /// </summary>
        public bool Equals(UBC97Table16GItem other) {
            return
                From.CompareTo(other.From) == 0 &&
                To.CompareTo(other.To) == 0 &&
                ExposureB.Equals(other.ExposureB) &&
                ExposureC.Equals(other.ExposureC) &&
                ExposureD.Equals(other.ExposureD);
        }
        /// <summary>
        /// Each term is multiplied by 421 before the XOR. The bounds are hashed in feet, so equal
        /// heights in feet and inches hash alike.
        /// </summary>
        public override int GetHashCode() =>
            From.Feet.GetHashCode() * 421 ^
                To.Feet.GetHashCode() * 421 ^
                ExposureB.GetHashCode() * 421 ^
                ExposureC.GetHashCode() * 421 ^
                ExposureD.GetHashCode() * 421;
    }
}
