/*
 * An immutable value pairing a location along a length with a force. Two loads are equal when both
 * quantities match by value, whatever units they were given in.
 */
using System;
using UnitsNet;
using FenneMex.Extensions;
using FenneMex.Models;

namespace FenneMex.Models
{
	public readonly struct PointLoad : IEquatable<PointLoad>
	{
		public PointLoad(UnitsNet.Length location, UnitsNet.Force weight)
		{
			Location = location;
			Weight = weight;
		}

		public UnitsNet.Length Location { get; }

		public UnitsNet.Force Weight { get; }

		public static bool operator ==(PointLoad left, PointLoad right)
		{
			// object.Equals boxes both values and dispatches to the Equals(object) override below.
			return object.Equals(left, right);
		}

		public static bool operator !=(PointLoad left, PointLoad right)
		{
			return !object.Equals(left, right);
		}

		public override bool Equals(object other)
		{
			if (other is PointLoad)
			{
				PointLoad item = (PointLoad)other;
				return Equals(item);
			}

			return false;
		}

		public bool Equals(PointLoad other)
		{
			// CompareTo compares by value across units, so a location of 12 in equals one of 1 ft.
			return ((Location.CompareTo(other.Location) == 0) && (Weight.CompareTo(other.Weight) == 0));
		}

		public override int GetHashCode()
		{
			// Hashed in fixed units, as Equals compares across units, so equal loads in
			// different units hash alike.
			return (Location.Inches, Weight.PoundsForce).GetHashCode() * 421;
		}
	}
}
