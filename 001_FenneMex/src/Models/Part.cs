/*
 * Holds a SKU, a detail URL, a UnitCost and free-text notes, with value equality over all four.
 * The With methods change this instance through private setters that raise change notification,
 * and return it for chaining. WithPrice and WithUnitLength instead call into the current UnitCost.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Markup;
using FenneMex.Extensions;
using UnitsNet;

namespace FenneMex.Models
{
	/// <summary>
	/// The constructor sets the fields directly, so no trimming or change notification happens
	/// there. A null Notes or PartDetailURL is kept as an empty string, as Equals and GetHashCode
	/// read both.
	/// </summary>
	public sealed class Part : YMBase, IEquatable<Part>
	{
		/// <summary>
		/// A shared static instance with zero cost and empty strings. Because the With methods
		/// mutate in place, a change to it is seen by every holder.
		/// </summary>
		public static readonly Part Empty = new(string.Empty, string.Empty, new UnitCost(0.0M, Length.FromInches(0.0)), string.Empty);

		private UnitCost costPerUnit;
		private string notes;
		private string sku;
		private string partDetailURL;

		public Part() : this(string.Empty, string.Empty, new UnitCost(0.0M, UnitsNet.Length.FromInches(0.0)), string.Empty)
		{
		}

		public Part(UnitCost unitCost, string notes) : this(string.Empty, string.Empty, unitCost, notes)
		{
		}

		public Part(string sku, string viewUri, UnitCost unitCost, string notes)
		{
			// Sku is assigned through its setter, so it alone is trimmed, null-guarded and
			// notified during construction.
			Sku = sku;
			partDetailURL = viewUri ?? string.Empty;
			costPerUnit = unitCost;
			this.notes = notes ?? string.Empty;
		}

		public UnitCost CostPerUnit
		{
			get => costPerUnit;
			private set
			{
				costPerUnit = value;
				NotifyPropertyChanged();
			}
		}

		public string Notes
		{
			get => notes;
			private set
			{
				notes = (value is null) ? string.Empty : value.Trim();
				NotifyPropertyChanged();
			}
		}

		public string Sku
		{
			get => sku;
			private set
			{
				sku = (value is null) ? string.Empty : value.Trim();
				NotifyPropertyChanged();
			}
		}

		public string PartDetailURL
		{
			get => partDetailURL;
			private set
			{
				// Only null is replaced here; unlike Sku and Notes, the value is not trimmed.
				partDetailURL = value ?? string.Empty;
				NotifyPropertyChanged();
			}
		}

		public static bool operator ==(Part left, Part right)
		{
			return (left is null && right is null) || (left is not null && left.Equals(right));
		}

		public static bool operator !=(Part left, Part right)
		{
			return !(left == right);
		}

		public override string ToString()
		{
			return $"{Sku} {PartDetailURL} {CostPerUnit}";
		}

		public Part WithCostPerUnit(UnitCost newValue)
		{
			CostPerUnit = newValue;
			return this;
		}

		public Part WithNotes(string newValue)
		{
			Notes = newValue;

			return this;
		}

		public Part WithPrice(decimal newValue)
		{
			// Works on the UnitCost returned by CostPerUnit, not through the CostPerUnit setter,
			// so this Part raises no change notification here.
			CostPerUnit.WithCost(newValue);
			return this;
		}

		public Part WithUnitLength(UnitsNet.Length newValue)
		{
			CostPerUnit.WithUnitLength(newValue);
			return this;
		}

		public Part WithSku(string newValue)
		{
			Sku = newValue;
			return this;
		}

		public Part WithPartURL(string newValue)
		{
			PartDetailURL = newValue;
			return this;
		}

		public override bool Equals(object other)
		{
			var item = other as Part;
			return (item is not null) && Equals(item);
		}

		public bool Equals(Part other)
		{
			// Sku and PartDetailURL compare ordinally and Notes under the current culture;
			// GetHashCode uses the matching comparers for each.
			return other is not null && Sku.Equals(other.Sku) && PartDetailURL.Equals(other.PartDetailURL) && CostPerUnit.Equals(other.CostPerUnit) && Notes.Equals(other.Notes, StringComparison.CurrentCulture);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				int hash_code = Sku.GetHashCode() * 421;

				hash_code ^= PartDetailURL.GetHashCode() * 421;
				hash_code ^= CostPerUnit.GetHashCode() * 421;
				hash_code ^= StringComparer.CurrentCulture.GetHashCode(Notes) * 421;

				return hash_code;
			}
		}
	}
}
