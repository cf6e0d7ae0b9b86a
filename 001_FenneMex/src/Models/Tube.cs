/*
 * A tube profile made of a shape, a material, outer dimensions, a wall thickness and a list of
 * purchasable parts with unit costs. Every length is stored in inches, and symmetrical shapes keep
 * both dimensions equal. Geometry such as area, section moduli and moments of inertia is worked
 * out by handing this tube to its Shape. Setters are private and reached through the With methods,
 * which change this instance and return it. Each setter clears the cached description and raises a
 * change notification. Cost lookups pick a part through SelectBestPart and prorate that part's
 * unit cost by length.
 */
using FenneMex.Extensions;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using UnitsNet;
using UnitsNet.Units;

namespace FenneMex.Models {

#pragma warning disable CS8618
    public sealed class Tube : YMBase, IEquatable<Tube> {

        /// <summary>
        /// One shared instance: round, empty material, zero dimensions and thickness, and no parts.
        /// </summary>
        public static readonly Tube Empty = new Tube();

        /// <summary>
        /// Shape is set first so the dimension setters know whether the tube is symmetrical.
        /// Thickness is set last because its setter checks it against both dimensions; set earlier,
        /// any positive thickness would be compared with zero and throw. For a symmetrical shape
        /// the DimensionY setter copies its value into dimensionX, so Y wins; TubeFactory passes
        /// dimensionX twice for those shapes.
        /// </summary>
        public Tube(Shape shape, Material material, Length dimensionX, Length dimensionY, Length thickness) {
            Shape = shape;
            Material = material;
            DimensionX = dimensionX;
            DimensionY = dimensionY;
            Thickness = thickness;
            parts = new List<Part>();
        }

        private Tube() {
            Shape = Shape.Round;
            Material = Material.Empty;
            DimensionX = Length.Zero;
            DimensionY = Length.Zero;
            Thickness = Length.Zero;
            parts = new List<Part>();
        }

        public string Name => ToString();

        public Shape Shape {
            get => shape;
            private set {
                shape = value;
                // Switching to a symmetrical shape copies X onto Y so the two agree.
                if (IsSymmetrical && dimensionX.CompareTo(dimensionY) != 0) {
                    DimensionY = DimensionX;
                }
                cachedDescription = null;
                NotifyPropertyChanged(nameof(Shape));
            }
        }

        public Length DimensionX {
            get => dimensionX;
            private set {
                if (value < Length.Zero) {
                    throw new ArgumentOutOfRangeException(nameof(DimensionX), "Tube DimensionX cannot be less than 0.0");
                }
                // Stored in inches so comparisons, hashing and the Shape formulas all see one
                // unit; for example, 0.05 m becomes about 1.9685 in.
                dimensionX = value.Unit.Equals(LengthUnit.Inch) ? value : value.ToUnit(LengthUnit.Inch);
                if (IsSymmetrical) {
                    DimensionY = dimensionX;
                }
                cachedDescription = null;
                NotifyPropertyChanged(nameof(DimensionX));
            }
        }

        public Length DimensionY {
            // For symmetrical shapes Y always reads as X, whatever the field holds.
            get => IsSymmetrical ? DimensionX : dimensionY;
            private set {
                if (value < Length.Zero) {
                    throw new ArgumentOutOfRangeException(nameof(DimensionY), "Tube DimensionY cannot be less than 0.0");
                }
                dimensionY = value.Unit.Equals(LengthUnit.Inch) ? value : value.ToUnit(LengthUnit.Inch);
                // Writes the field directly instead of going through the DimensionX setter, which
                // would call back into this setter.
                if (IsSymmetrical && dimensionX.CompareTo(dimensionY) != 0) {
                    dimensionX = dimensionY;
                    NotifyPropertyChanged(nameof(DimensionX));
                }
                cachedDescription = null;
                NotifyPropertyChanged(nameof(DimensionY));
            }
        }

        public Material Material {
            get => material;
            private set {
                ArgumentNullException.ThrowIfNull(value, "value");
                material = value;
                cachedDescription = null;
                NotifyPropertyChanged(nameof(Material));
            }
        }

        public Length Thickness {
            get => thickness;
            private set {
                if (value < Length.Zero) {
                    throw new ArgumentOutOfRangeException(nameof(Thickness), "Tube Thickness cannot be less than 0.0");
                }
                // Half of each dimension is the limit. With X = 2 in, a thickness of 1 in passes
                // (2 is not greater than 2) and 1.5 in throws (3 > 2). The check runs before the
                // value is converted, since UnitsNet compares across units.
                if (value * 2.0 > dimensionX) {
                    throw new ArgumentOutOfRangeException(nameof(Thickness), "Tube Thickness cannot be greater than half of dimensionX");
                }
                if (value * 2.0 > dimensionY) {
                    throw new ArgumentOutOfRangeException(nameof(Thickness), "Tube Thickness cannot be greater than half of dimensionY");
                }
                thickness = value.Unit.Equals(LengthUnit.Inch) ? value : value.ToUnit(LengthUnit.Inch);
                cachedDescription = null;
                NotifyPropertyChanged(nameof(Thickness));
            }
        }

        /// <summary>
        /// Each geometric value comes from the Shape, which is passed this tube.
        /// </summary>
        public Area CrossSectionalArea => Shape.CrossSectionalArea(this);
        public Volume Zx => Shape.Zx(this);
        public Volume Zy => Shape.Zy(this);
        public Length Cx => Shape.Cx(this);
        public Length Cy => Shape.Cy(this);
        public Length EquivalentRadius => Shape.EquivalentRadius(this);
        public Length NaturalLogOfCx => Shape.NaturalLogOfCx(this);
        public Length NaturalLogOfCy => Shape.NaturalLogOfCy(this);

        public AreaMomentOfInertia Ix => Shape.Ix(this);
        public AreaMomentOfInertia Iy => Shape.Iy(this);
        public AreaMomentOfInertia Jz => Shape.Jz(this);

        public bool IsSymmetrical => Shape.IsSymmetrical();

        /// <summary>
        /// Two nulls are equal; otherwise the result comes from Equals, so a null only on the right
        /// gives false.
        /// </summary>
        public static bool operator ==(Tube left, Tube right) => left is null && right is null || (left is not null && left.Equals(right));
        public static bool operator !=(Tube left, Tube right) => !(left == right);

        /// <summary>
        /// Returns a new list sorted by Sku, so callers cannot add to or remove from the tube's own
        /// list.
        /// </summary>
        public IReadOnlyList<Part> GetAllParts() => parts.OrderBy(x => x.Sku).Select(x => x).ToList();

        /// <summary>
        /// Prorates the chosen part's price by length. A part at 12.00 per 2 ft (24 in), cut at 36
        /// in, costs 36 × 12 / 24 = 18.00. A zero unit length gives 0 and avoids dividing by zero.
        /// </summary>
        public decimal Cost(Length length) {
            Part part = SelectBestPart(length);
            return part.CostPerUnit.UnitLength.Inches.Equals(0) ?
                0.0M :
                (decimal)length.Inches * (part.CostPerUnit.Cost / (decimal)(part.CostPerUnit.UnitLength.Inches));
        }

        public UnitCost BestUnitCost(Length length) {
            Part part = SelectBestPart(length);
            // Falls back to UnitCost.Empty when no part is available.
            return !part.Equals(Part.Empty) ? part.CostPerUnit : UnitCost.Empty;
        }

        /// <summary>
        /// The With methods change this instance and return it for chaining; use Copy to get an
        /// independent tube.
        /// </summary>
        public Tube WithDimensionX(Length newValue) {
            DimensionX = newValue;
            return this;
        }

        public Tube WithDimensionY(Length newValue) {
            DimensionY = newValue;
            return this;
        }

        public Tube WithMaterial(Material newValue) {
            Material = newValue;
            return this;
        }

        public Tube WithShape(Shape newValue) {
            Shape = newValue;
            return this;
        }

        public Tube WithThickness(Length newValue) {
            Thickness = newValue;
            return this;
        }

        public Tube WithPart(Part newValue) {
            IEnumerable<bool> hasNonEmptySku = parts.Select(x => x.Sku == newValue.Sku && x.Sku != string.Empty);
            IEnumerable<Part> selectSku = parts.Where(x => x.Sku == newValue.Sku);
            // A part with an existing non-empty Sku is updated in place with the new cost, notes and
            // link. Otherwise the new part is added unless an equal one is already in the list.
            if (hasNonEmptySku.Contains(true) && !selectSku.First().Equals(Part.Empty)) {
                // Only the first part with this Sku is updated, and each field is written only
                // when it differs.
                IEnumerable<Part> matchingParts = parts.Where(part => part.Sku == newValue.Sku);
                if (!matchingParts.First().CostPerUnit.Equals(newValue.CostPerUnit)) {
                    _ = matchingParts.First().WithCostPerUnit(newValue.CostPerUnit);
                }
                if (!matchingParts.First().Notes.Equals(newValue.Notes)) {
                    _ = matchingParts.First().WithNotes(newValue.Notes);
                }
                if (!matchingParts.First().PartDetailURL.Equals(newValue.PartDetailURL)) {
                    _ = matchingParts.First().WithPartURL(newValue.PartDetailURL);
                }
            }
            else {
                if (!parts.Contains(newValue)) {
                    parts.Add(newValue);
                }
            }
            return this;
        }

        public Tube WithoutPart(Part oldValue) {
            // Removes the first part equal to oldValue and does nothing if there is none.
            _ = parts.Remove(oldValue);
            return this;
        }

        public bool CompareDimensions(Tube other) => Shape.CompareDimensions(this, other);

        public Area CrossSectionalAreaOfIce(Length iceThickness) => Shape.CrossSectionalAreaOfIce(this, iceThickness);

        /// <summary>
        /// Built once through the Shape and reused until a setter clears the cache.
        /// </summary>
        public string Description() {
            if (!(cachedDescription is null)) {
                return cachedDescription;
            }
            else {
                cachedDescription = Shape.Description(this);
                return cachedDescription;
            }
        }

        /// <summary>
        /// The copy has the same shape, material and sizes but an empty parts list.
        /// </summary>
        public Tube Copy() => new(Shape, Material, DimensionX, DimensionY, Thickness);

        public bool IsValid() => Shape.IsValid(this);

        public Length Perimeter(Length iceThickness) => Shape.Perimeter(this, iceThickness);

        public override string ToString() => Shape.ToString(this);

        public override bool Equals(object? other) => other is Tube tube ? Equals(tube) : false;

        /// <summary>
        /// Parts are not compared, so tubes with different part lists can still be equal. Lengths
        /// are compared by value through CompareTo.
        /// </summary>
        public bool Equals(Tube? other) {
            if (other is not null) {
                return
                    Material.Equals(other.Material) &&
                        Thickness.CompareTo(other.Thickness) == 0 &&
                        DimensionX.CompareTo(other.DimensionX) == 0 &&
                        DimensionY.CompareTo(other.DimensionY) == 0 &&
                        Shape.Equals(other.Shape);
            }

            return false;
        }

        /// <summary>
        /// Each field's hash is multiplied by 421 and then XORed. Parts are left out, to match
        /// Equals.
        /// </summary>
        public override int GetHashCode() =>
            Material.GetHashCode() * 421 ^
                Thickness.GetHashCode() * 421 ^
                DimensionX.GetHashCode() * 421 ^
                DimensionY.GetHashCode() * 421 ^
                Shape.GetHashCode() * 421;

        /// <summary>
        /// Picks the cheapest part whose unit length is strictly longer than the requested length,
        /// otherwise the cheapest part overall, otherwise Part.Empty. With A (10 ft, $30) and B (20
        /// ft, $50): 15 ft picks B, and 25 ft picks A.
        /// </summary>
        public Part SelectBestPart(Length length) {
            Part selected = parts.Where(x => x.CostPerUnit.UnitLength > length).OrderBy(x => x.CostPerUnit.Cost).DefaultIfEmpty(Part.Empty).FirstOrDefault(Part.Empty);
            return selected != Part.Empty ? selected :
                parts.OrderBy(x => x.CostPerUnit.Cost).DefaultIfEmpty(Part.Empty).FirstOrDefault(Part.Empty);
        }

        private Part GetPart(string sku) => parts.DefaultIfEmpty(Part.Empty).Single(x => x.Sku == sku);

        /// <summary>
        /// Owned by this tube and changed only by WithPart and WithoutPart.
        /// </summary>
        private readonly IList<Part> parts;
        private Length dimensionX;
        private Length dimensionY;
        private Material material;
        private Shape shape;
        private Length thickness;
        /// <summary>
        /// Null means the description must be rebuilt on the next call.
        /// </summary>
        private string? cachedDescription = null;
    }
#pragma warning restore CS8618
}
