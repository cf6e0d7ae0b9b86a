/*
 * Describes a named material by density, yield strength and modulus of elasticity. Each value is
 * rejected if negative and stored in one fixed unit. Setters are private: the With methods change
 * this instance through them, and every setter clears the cached Description text and raises
 * change notification. Equality covers all four values.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Security;
using FenneMex.Extensions;
using UnitsNet;
using UnitsNet.Units;

namespace FenneMex.Models
{
	public sealed class Material : YMBase, IEquatable<Material>
	{
		/// <summary>
		/// A shared static instance with an empty name and zero values. Because the With methods
		/// mutate in place, a change to it is seen by every holder.
		/// </summary>
		public static readonly Material Empty = new(string.Empty, UnitsNet.Density.FromPoundsPerCubicInch(0), UnitsNet.Pressure.FromPoundsForcePerSquareInch(0), UnitsNet.Pressure.FromPoundsForcePerSquareInch(0));

		private UnitsNet.Density density;
		private UnitsNet.Pressure yieldStrength;
		private string name;
		private UnitsNet.Pressure modulusOfElasticity;
		/// <summary>
		/// Holds the Description text; null means it is rebuilt on the next call.
		/// </summary>
		private string cachedDescription;

		public Material()
		{
			Name = string.Empty;
			Density = UnitsNet.Density.FromPoundsPerCubicInch(0);
			YieldStrength = UnitsNet.Pressure.FromPoundsForcePerSquareInch(0);
			ModulusOfElasticity = UnitsNet.Pressure.FromPoundsForcePerSquareInch(0);
		}

		public Material(string name, UnitsNet.Density density, UnitsNet.Pressure yieldStrength, UnitsNet.Pressure modulusOfElasticity)
		{
			Name = name;
			Density = density;
			YieldStrength = yieldStrength;
			ModulusOfElasticity = modulusOfElasticity;
		}

		public string Name
		{
			get => name;
			private set
			{
				// Null becomes an empty string and surrounding spaces are trimmed, so "  Steel "
				// is stored as "Steel".
				if (value is null)
				{
					value = string.Empty;
				}

				name = value.Trim();
				cachedDescription = null;
				NotifyPropertyChanged();
			}
		}

		public UnitsNet.Density Density
		{
			get => density;
			private set
			{
				// The comparison works across units, so any negative value throws whatever its
				// unit. Non-negative values are stored in pounds per cubic inch.
				if (value < UnitsNet.Density.FromPoundsPerCubicInch(0))
				{
					throw new ArgumentOutOfRangeException("Density", "Material Density cannot be less than 0.0");
				}

				density = value.Unit.Equals(UnitsNet.Units.DensityUnit.PoundPerCubicInch) ? value : value.ToUnit(UnitsNet.Units.DensityUnit.PoundPerCubicInch);
				cachedDescription = null;
				NotifyPropertyChanged();
			}
		}

		public UnitsNet.Pressure YieldStrength
		{
			get => yieldStrength;
			private set
			{
				if (value < UnitsNet.Pressure.FromPoundsForcePerSquareInch(0))
				{
					throw new ArgumentOutOfRangeException("YieldStrength", "Material YieldStrength cannot be less than 0.0");
				}

				yieldStrength = value.Unit.Equals(UnitsNet.Units.PressureUnit.PoundForcePerSquareInch) ? value : value.ToUnit(UnitsNet.Units.PressureUnit.PoundForcePerSquareInch);
				cachedDescription = null;
				NotifyPropertyChanged();
			}
		}

		public UnitsNet.Pressure ModulusOfElasticity
		{
			get => modulusOfElasticity;
			private set
			{
				if (value < UnitsNet.Pressure.FromPoundsForcePerSquareInch(0))
				{
					throw new ArgumentOutOfRangeException("ModulusOfElasticity", "Material ModulusOfElasticity cannot be less than 0.0");
				}

				// Unlike yield strength, which is kept in pounds-force per square inch, this value
				// is stored in kilopounds-force per square inch, so 29,000,000 psi becomes 29,000
				// ksi.
				modulusOfElasticity = value.Unit.Equals(UnitsNet.Units.PressureUnit.KilopoundForcePerSquareInch) ? value : value.ToUnit(UnitsNet.Units.PressureUnit.KilopoundForcePerSquareInch);
				cachedDescription = null;
				NotifyPropertyChanged();
			}
		}

		public static bool operator ==(Material left, Material right)
		{
			return (left is null && right is null) || (left is not null && left.Equals(right));
		}

		public static bool operator !=(Material left, Material right)
		{
			return !(left == right);
		}

		public string Description()
		{
			// Built once, then reused until a setter clears the cache.
			if (cachedDescription != null)
			{
				return cachedDescription;
			}

			cachedDescription = $"{Name} D={Density.ToOutputString(3)}, YS={YieldStrength.ToOutputString(2)}, MOE={ModulusOfElasticity.ToOutputString(2)}";
			return cachedDescription;
		}

		public override string ToString()
		{
			return Name ?? "";
		}

		public Material WithName(string newValue)
		{
			Name = newValue;
			return this;
		}

		public Material WithDensity(UnitsNet.Density newValue)
		{
			Density = newValue;
			return this;
		}

		public Material WithYieldStrength(UnitsNet.Pressure newValue)
		{
			YieldStrength = newValue;
			return this;
		}

		public Material WithModulusOfElasticity(UnitsNet.Pressure newValue)
		{
			ModulusOfElasticity = newValue;
			return this;
		}

		public bool IsValid()
		{
			// The setters already throw on negative values, so for an instance built through them
			// the name check is the part that can fail; a name that trims to empty fails it.
			return (
				Name.Length > 0 &&
				YieldStrength >= UnitsNet.Pressure.FromPoundsForcePerSquareInch(0.0) &&
				Density >= UnitsNet.Density.FromPoundsPerCubicInch(0.0) &&
				ModulusOfElasticity >= UnitsNet.Pressure.FromPoundsForcePerSquareInch(0.0));
		}

		public override bool Equals(object other)
		{
			var item = other as Material;
			return (item is not null) && Equals(item);
		}

		public bool Equals(Material other)
		{
			if (other is Material)
			{
				// Name compares under the current culture and the quantities by value through
				// CompareTo, so their units do not matter.
				return Name.Equals(other.Name, StringComparison.CurrentCulture) &&
									   Density.CompareTo(other.Density) == 0 &&
									   ModulusOfElasticity.CompareTo(other.ModulusOfElasticity) == 0 &&
									   YieldStrength.CompareTo(other.YieldStrength) == 0;
			}

			return false;
		}

		public override int GetHashCode()
		{
			unchecked
			{
				int hashCode = Name.GetHashCode() * 421;

				hashCode ^= Density.GetHashCode() * 421;
				hashCode ^= ModulusOfElasticity.GetHashCode() * 421;
				hashCode ^= YieldStrength.GetHashCode() * 421;

				return hashCode;
			}
		}
	}
}
