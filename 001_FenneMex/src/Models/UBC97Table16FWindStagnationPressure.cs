/*
 * A row of the wind stagnation pressure table, pairing a speed range with a pressure.
 */
using System;

using UnitsNet;
using UnitsNet.Units;

namespace FenneMex.Models {

    public readonly struct UBC97Table16FWindStagnationPressure : IEquatable<UBC97Table16FWindStagnationPressure> {

        public UBC97Table16FWindStagnationPressure(Speed from, Speed to, Pressure qs) {
            From = from;
            To = to;
            Qs = qs;
        }

        public Speed From { get; }
        public Speed To { get; }
        public Pressure Qs { get; }

        /// <summary>
        /// Equality compares each quantity by value through CompareTo, so a bound given in km/h
        /// equals the same speed given in mph.
        /// </summary>
        public static bool operator ==(UBC97Table16FWindStagnationPressure left, UBC97Table16FWindStagnationPressure right) => left.Equals(right);
        public static bool operator !=(UBC97Table16FWindStagnationPressure left, UBC97Table16FWindStagnationPressure right) => !(left == right);

        public override bool Equals(object? other) => other is UBC97Table16FWindStagnationPressure item ? Equals(item) : false;

        public bool Equals(UBC97Table16FWindStagnationPressure other) {
            return
                From.CompareTo(other.From) == 0 &&
                To.CompareTo(other.To) == 0 &&
                Qs.CompareTo(other.Qs) == 0;
        }

        /// <summary>
        /// Each quantity's hash is multiplied by 421 and then XORed.
        /// </summary>
        public override int GetHashCode() =>
            From.GetHashCode() * 421 ^
                To.GetHashCode() * 421 ^
                Qs.GetHashCode() * 421;
    }
}
