/*
 * Models the cross-section shapes of a tube as a closed set of four singleton instances: round,
 * ellipse, square and rectangle. Each instance computes geometric and section properties of a Tube
 * from its DimensionX, DimensionY, Thickness and Material. Callers pick one of the static
 * instances and pass a Tube into its methods. No per-call state is kept, so the same instance
 * serves every tube. Derived values are built from primitive ones inside each subclass: Jz sums Ix
 * and Iy, Zx and Zy divide an inertia by Cy or Cx, and the natural-log helpers reuse Cx and Cy.
 * Areas and section moduli are converted to square or cubic inches before they are returned.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Ardalis.SmartEnum;
using UnitsNet;
using UnitsNet.Units;
using FenneMex.Extensions;
using FenneMex.Properties;

namespace FenneMex.Models
{
    /// <summary>
    /// The constructor is private, so only the nested subclasses can derive, and the four static
    /// fields are the only instances. Equality compares both Name and Value. The hash uses Name
    /// alone, which stays consistent because equal shapes always share a Name.
    /// </summary>
    public abstract class Shape : SmartEnum<Shape>, IEquatable<Shape>
    {
        private Shape(string name, int value) : base(name, value)
        {
        }

        /// <summary>
        /// Two nulls are equal. A null left side is unequal to any instance. A non-null left side
        /// defers to Equals(Shape), which returns false for a null right side.
        /// </summary>
        public static bool operator ==([AllowNull] Shape left, [AllowNull] Shape right) =>
            (left is null && right is null) || (left is not null && left.Equals(right));

        public static bool operator !=([AllowNull] Shape left, [AllowNull] Shape right) => !(left == right);

        /// <summary>
        /// Any object that isn't a Shape, including null, is unequal.
        /// </summary>
        public override bool Equals([AllowNull] object other) => other is Shape shape && Equals(shape);

        public bool Equals([AllowNull] Shape other)
        {
            return other is not null && Name == other.Name && Value == other.Value;
        }

        public override int GetHashCode()
        {
            return Name.GetHashCode() * 421;
        }

        /// <summary>
        /// Field initializers run in declaration order when the class is first used. Each one
        /// passes its matching BaseShape member, which the subclass stores in its Base property.
        /// </summary>
        public static readonly Shape Round = new RoundShape(BaseShape.Round);
        public static readonly Shape Ellipse = new EllipseShape(BaseShape.Ellipse);
        public static readonly Shape Square = new SquareShape(BaseShape.Square);
        public static readonly Shape Rectangle = new RectangleShape(BaseShape.Rectangle);

        /// <summary>
        /// Circular tube where DimensionX is the outer diameter. DimensionY is never read, so both
        /// centroid distances and both inertias come from DimensionX.
        /// </summary>
        private sealed class RoundShape : Shape
        {
            public RoundShape(BaseShape baseShape) : base("Round", 1)
            {
                Base = baseShape;
            }

            public BaseShape Base { get; }

            public override bool IsSymmetrical()
            {
                return true;
            }

            /// <summary>
            /// Both axes use the same resource label. A missing resource yields an empty string
            /// rather than null.
            /// </summary>
            public override string DimensionXDisplayName()
            {
                return Resources.Diameter ?? "";
            }

            public override string DimensionYDisplayName()
            {
                return Resources.Diameter ?? "";
            }

            /// <summary>
            /// True only when this tube's diameter is strictly larger; equal diameters give false.
            /// </summary>
            public override bool CompareDimensions(Tube t, Tube other)
            {
                return t.DimensionX > other.DimensionX;
            }

            public override Area CrossSectionalArea(Tube t)
            {
                // Annulus area π(R² − r²) with R = D/2 and r = (D − 2t)/2. For example, D = 2 in
                // and t = 0.25 in gives π(1 − 0.5625) ≈ 1.374 in².
                return (Math.PI * ((t.DimensionX / 2d) * (t.DimensionX / 2d) - (t.DimensionX - (t.Thickness * 2d)) / 2d * ((t.DimensionX - (t.Thickness * 2d)) / 2d)))
                    .ToUnit(AreaUnit.SquareInch);
            }

            public override Area CrossSectionalAreaOfIce(Tube t, Length iceThickness)
            {
                // Area of an ice ring of the given thickness around the outer surface only: π((R +
                // i)² − R²). For example, D = 2 in and i = 0.5 in gives π(2.25 − 1) ≈ 3.927 in².
                return (Math.PI * ((t.DimensionX / 2d + iceThickness) * (t.DimensionX / 2d + iceThickness) -
                                   t.DimensionX / 2d * (t.DimensionX / 2d)))
                    .ToUnit(AreaUnit.SquareInch);
            }

            public override Length Cx(Tube t)
            {
                return t.DimensionX / 2d;
            }

            public override Length Cy(Tube t)
            {
                return Cx(t);
            }

            public override Length EquivalentRadius(Tube t)
            {
                return (t.DimensionX / 2d).ToUnit(LengthUnit.Inch);
            }

            public override bool IsValid(Tube t)
            {
                // Thickness and diameter must be non-negative, and the two walls must fit inside
                // the diameter. t = D/2, which leaves no bore, still passes.
                return t.Material.IsValid()
                       && t.Thickness >= Length.Zero
                       && t.DimensionX >= Length.Zero
                       && t.Thickness * 2d <= t.DimensionX;
            }

            public override AreaMomentOfInertia Ix(Tube t)
            {
                // Hollow circle about a diameter: π/4 (R⁴ − r⁴), computed in inches. For example,
                // D = 2 in and t = 0.25 in gives π/4 (1 − 0.3164) ≈ 0.537 in⁴.
                return AreaMomentOfInertia.FromInchesToTheFourth(
                    Math.PI / 4 * (Math.Pow((t.DimensionX / 2d).Inches, 4) -
                                   Math.Pow(((t.DimensionX - t.Thickness * 2d) / 2d).Inches, 4)));
            }

            public override AreaMomentOfInertia Iy(Tube t)
            {
                return Ix(t);
            }

            public override AreaMomentOfInertia Jz(Tube t)
            {
                // Polar moment by the perpendicular axis theorem, so for a circle it is twice Ix.
                return Ix(t) + Iy(t);
            }

            public override Length NaturalLogOfCx(Tube t)
            {
                // A zero centroid distance returns 0 instead of the negative infinity Math.Log
                // would give. The result is the logarithm of the value in inches, wrapped as a
                // length in inches, so it depends on that unit. A negative distance still yields
                // NaN.
                if (Cx(t).CompareTo(Length.Zero) != 0)
                    return Length.FromInches(Math.Log(Cx(t).Inches));
				
                return Length.FromInches(0);
            }

            public override Length NaturalLogOfCy(Tube t)
            {
                if (Cy(t).CompareTo(Length.Zero) != 0)
                    return Length.FromInches(Math.Log(Cy(t).Inches));
				
                return Length.FromInches(0);
            }

            public override Length Perimeter(Tube t, Length iceThickness)
            {
                // Outer circumference after ice is added on both sides of the diameter: π(D + 2i).
                return Math.PI * (t.DimensionX + 2 * iceThickness);
            }

            public override string ToString(Tube t)
            {
                // Labels the single dimension as the outer diameter; DimensionY is left out
                // because round tubes don't use it.
                return $"{t.Shape.ToLocalizedString()} {t.Material} - {t.DimensionX.ToOutputString(3)} O.D, {t.Thickness.ToOutputString(3)} Wall";
            }

            public override string Description(Tube t)
            {
                // Only Description checks for null; the other members read t's properties with no
                // such check.
                if (t == null)
                    throw new ArgumentNullException(nameof(t));

                return $"{t.Material.Description()}, {t}";
            }

            public override Volume Zx(Tube t)
            {
                // Ix divided by the fibre distance Cy. For D = 2 in and t = 0.25 in, that is 0.537
                // / 1 ≈ 0.537 in³.
                return (Ix(t) / Cy(t)).ToUnit(VolumeUnit.CubicInch);
            }

            public override Volume Zy(Tube t)
            {
                return (Iy(t) / Cx(t)).ToUnit(VolumeUnit.CubicInch);
            }

            /// <summary>
            /// Fixed constant that doesn't depend on the tube; the square also returns 1.2.
            /// </summary>
            public override double DragCoefficient()
            {
                return 1.2;
            }
        }

        /// <summary>
        /// Elliptical tube with outer axes DimensionX and DimensionY and a uniform wall. The
        /// semi-axes a = X/2 and b = Y/2 drive every formula.
        /// </summary>
        private sealed class EllipseShape : Shape
        {
            public EllipseShape(BaseShape baseShape) : base("Ellipse", 2)
            {
                Base = baseShape;
            }

            public BaseShape Base { get; }

            public override bool IsSymmetrical()
            {
                return false;
            }

            public override string DimensionXDisplayName()
            {
                return Resources.Width ?? "";
            }

            public override string DimensionYDisplayName()
            {
                return Resources.Height ?? "";
            }

            public override bool CompareDimensions(Tube t, Tube other)
            {
                // Both axes must be strictly larger; a tube that is wider but not taller compares
                // false.
                return t.DimensionX > other.DimensionX && t.DimensionY > other.DimensionY;
            }

            public override Area CrossSectionalArea(Tube t)
            {
                // π(ab − a′b′), where the inner semi-axes are shrunk by the wall. For example, X =
                // 4, Y = 2 and t = 0.25 gives π(2 − 1.75·0.75) = π·0.6875 ≈ 2.160 in².
                return (Math.PI * ((t.DimensionX / 2d) * (t.DimensionY / 2d) - (t.DimensionX - 2d * t.Thickness) / 2d * ((t.DimensionY - 2d * t.Thickness) / 2d)))
                    .ToUnit(AreaUnit.SquareInch);
            }

            public override Area CrossSectionalAreaOfIce(Tube t, Length iceThickness)
            {
                // Ice grows each semi-axis by i: π((a + i)(b + i) − ab).
                return (Math.PI * ((t.DimensionX / 2d + iceThickness) * (t.DimensionY / 2d + iceThickness) - t.DimensionX / 2d * (t.DimensionY / 2d)))
                    .ToUnit(AreaUnit.SquareInch);
            }

            public override Length Cx(Tube t)
            {
                return t.DimensionX / 2d;
            }

            public override Length Cy(Tube t)
            {
                return t.DimensionY / 2d;
            }

            public override Length EquivalentRadius(Tube t)
            {
                // Mean of the two semi-axes, (X + Y)/4; X = 4 and Y = 2 gives 1.5. Unlike the
                // round case, no inch conversion is applied, so the unit follows the inputs.
                return 0.25 * (t.DimensionX + t.DimensionY);
            }

            public override bool IsValid(Tube t)
            {
                // The dimension clause accepts either axis being non-negative. The following
                // clause, however, needs 2t to fit within both axes with t ≥ 0, so in effect both
                // axes must be non-negative.
                return t.Material.IsValid()
                       && t.Thickness >= Length.Zero
                       && (t.DimensionX >= Length.Zero || t.DimensionY >= Length.Zero)
                       && (t.Thickness * 2d <= t.DimensionX && t.Thickness * 2d <= t.DimensionY);
            }

            public override AreaMomentOfInertia Ix(Tube t)
            {
                // Hollow ellipse about the x axis: π/4 (a·b³ − a′·b′³), so the Y semi-axis is
                // cubed. For example, X = 4, Y = 2 and t = 0.25 gives π/4 (2 − 0.738) ≈ 0.991 in⁴.
                return AreaMomentOfInertia.FromInchesToTheFourth(Math.PI / 4 * ((t.DimensionX / 2d).Inches * Math.Pow((t.DimensionY / 2d).Inches, 3) - ((t.DimensionX - 2d * t.Thickness) / 2d).Inches * Math.Pow(((t.DimensionY - 2d * t.Thickness) / 2d).Inches, 3)));
            }

            public override AreaMomentOfInertia Iy(Tube t)
            {
                // Same formula with the roles of the axes swapped, so the X semi-axis is cubed.
                return AreaMomentOfInertia.FromInchesToTheFourth(Math.PI / 4 * ((t.DimensionY / 2d).Inches * Math.Pow((t.DimensionX / 2d).Inches, 3) - ((t.DimensionY - 2d * t.Thickness) / 2d).Inches * Math.Pow(((t.DimensionX - 2d * t.Thickness) / 2d).Inches, 3)));
            }

            public override AreaMomentOfInertia Jz(Tube t)
            {
                return Ix(t) + Iy(t);
            }

            public override Length NaturalLogOfCx(Tube t)
            {
                if (Cx(t).CompareTo(Length.Zero) != 0)
                    return Length.FromInches(Math.Log(Cx(t).Inches));
				
                return Length.FromInches(0);
            }

            public override Length NaturalLogOfCy(Tube t)
            {
                if (Cy(t).CompareTo(Length.Zero) != 0)
                    return Length.FromInches(Math.Log(Cy(t).Inches));
				
                return Length.FromInches(0);
            }

            public override Length Perimeter(Tube t, Length iceThickness)
            {
                // Ramanujan's approximation π[3(a + b) − √((3a + b)(a + 3b))], with a and b the
                // semi-axes grown by the ice thickness. For example, X = 4, Y = 2 and i = 0 gives
                // π(9 − √35) ≈ 9.689 in. Math.Abs keeps the square root from receiving a negative
                // product.
                return Length.FromInches(Math.PI * (3 * (t.DimensionX / 2d + t.DimensionY / 2d + iceThickness + iceThickness).Inches -
                                  Math.Sqrt(Math.Abs((3 * (t.DimensionX / 2d + iceThickness).Inches + (t.DimensionY / 2d).Inches + iceThickness.Inches) * ((t.DimensionX / 2d).Inches + iceThickness.Inches + 3 * (t.DimensionY / 2d + iceThickness).Inches)))));
            }

            public override string ToString(Tube t)
            {
                return $"{t.Shape.ToLocalizedString()} {t.Material} - {t.DimensionX.ToOutputString(3)} X, {t.DimensionY.ToOutputString(3)} Y, {t.Thickness.ToOutputString(3)} Wall";
            }

            public override string Description(Tube t)
            {
                if (t == null)
                    throw new ArgumentNullException(nameof(t));

                return $"{t.Material.Description()}, {t}";
            }

            public override Volume Zx(Tube t)
            {
                // Pairs Ix with the vertical half-axis Cy, matching the bending axis; Zy pairs Iy
                // with Cx.
                return (Ix(t) / Cy(t)).ToUnit(VolumeUnit.CubicInch);
            }

            public override Volume Zy(Tube t)
            {
                return (Iy(t) / Cx(t)).ToUnit(VolumeUnit.CubicInch);
            }

            public override double DragCoefficient()
            {
                // Fixed constant shared with the rectangle; round and square return 1.2.
                return 2.0;
            }
        }

        /// <summary>
        /// Square tube whose single-side formulas read only DimensionX. The area and ice-area
        /// formulas multiply DimensionX by DimensionY, so their results agree with the others only
        /// when the two dimensions are equal.
        /// </summary>
        private sealed class SquareShape : Shape
        {
            public SquareShape(BaseShape baseShape) : base("Square", 3)
            {
                Base = baseShape;
            }

            public BaseShape Base { get; }

            public override bool IsSymmetrical()
            {
                return true;
            }

            public override string DimensionXDisplayName()
            {
                return Resources.Side ?? "";
            }

            public override string DimensionYDisplayName()
            {
                return Resources.Side ?? "";
            }

            public override bool CompareDimensions(Tube t, Tube other)
            {
                // Compares DimensionX only, strictly.
                return t.DimensionX > other.DimensionX;
            }

            public override Area CrossSectionalArea(Tube t)
            {
                // Keep x/y indifferent
                return (t.DimensionX * t.DimensionY - (t.DimensionX - 2d * t.Thickness) * (t.DimensionY - 2d * t.Thickness))
                    .ToUnit(AreaUnit.SquareInch);
            }

            public override Area CrossSectionalAreaOfIce(Tube t, Length iceThickness)
            {
                // Ice adds i on every face: (X + 2i)(Y + 2i) − XY. For example, X = Y = 2 in and i
                // = 0.5 in gives 9 − 4 = 5 in².
                return ((t.DimensionX + 2d * iceThickness) * (t.DimensionY + 2d * iceThickness) -
                        t.DimensionX * t.DimensionY)
                    .ToUnit(AreaUnit.SquareInch);
            }

            public override Length Cx(Tube t)
            {
                return t.DimensionX / 2d;
            }

            public override Length Cy(Tube t)
            {
                return Cx(t);
            }

            public override Length EquivalentRadius(Tube t)
            {
                // Fixed multiple of the side; a 2 in side gives 1.18 in.
                return 0.590d * t.DimensionX;
            }

            public override bool IsValid(Tube t)
            {
                // Same rule as the round tube, applied to DimensionX alone; DimensionY isn't
                // validated.
                return t.Material.IsValid()
                       && t.Thickness >= Length.Zero
                       && t.DimensionX >= Length.Zero
                       && t.Thickness * 2d <= t.DimensionX;
            }

            public override AreaMomentOfInertia Ix(Tube t)
            {
                // (b⁴ − (b − 2t)⁴)/12 for a hollow square about a centroidal axis. For example, b
                // = 2 in and t = 0.25 in gives (16 − 5.0625)/12 ≈ 0.911 in⁴.
                return AreaMomentOfInertia.FromInchesToTheFourth(
                    (Math.Pow(t.DimensionX.Inches, 4) -
                     Math.Pow((t.DimensionX - 2d * t.Thickness).Inches, 4)) / 12d);
            }

            public override AreaMomentOfInertia Iy(Tube t)
            {
                // Keep x/y indifferent, and Iy = Ix
                return Ix(t);
            }

            public override AreaMomentOfInertia Jz(Tube t)
            {
                return Ix(t) + Iy(t);
            }

            public override Length NaturalLogOfCx(Tube t)
            {
                // Same zero guard as the other shapes; here Cx and Cy are both half of DimensionX.
                if (Cx(t).CompareTo(Length.Zero) != 0)
                    return Length.FromInches(Math.Log(Cx(t).Inches));

                return Length.FromInches(0);
            }

            public override Length NaturalLogOfCy(Tube t)
            {
                if (Cy(t).CompareTo(Length.Zero) != 0)
                    return Length.FromInches(Math.Log(Cy(t).Inches));

                return Length.FromInches(0);
            }

            public override Length Perimeter(Tube t, Length iceThickness)
            {
                // Perimeter of the iced outline, with each side grown by 2i. For example, X = Y =
                // 2 in and i = 0.5 in gives 2(3 + 3) = 12 in.
                return 2.0 * (t.DimensionY + 2 * iceThickness + t.DimensionX + 2 * iceThickness);
            }

            public override string ToString(Tube t)
            {
                return $"{t.Shape.ToLocalizedString()} {t.Material} - {t.DimensionX.ToOutputString(3)} W, {t.DimensionY.ToOutputString(3)} H, {t.Thickness.ToOutputString(3)} Wall";
            }

            public override string Description(Tube t)
            {
                if (t == null)
                    throw new ArgumentNullException(nameof(t));

                return $"{t.Material.Description()}, {t}";
            }

            public override Volume Zx(Tube t)
            {
                return (Ix(t) / Cy(t)).ToUnit(VolumeUnit.CubicInch);
            }

            public override Volume Zy(Tube t)
            {
                return (Iy(t) / Cx(t)).ToUnit(VolumeUnit.CubicInch);
            }

            public override double DragCoefficient()
            {
                return 1.2;
            }
        }

        /// <summary>
        /// Rectangular tube with outer width DimensionX, outer height DimensionY and a uniform
        /// wall.
        /// </summary>
        private sealed class RectangleShape : Shape
        {
            public RectangleShape(BaseShape baseShape) : base("Rectangle", 4)
            {
                Base = baseShape;
            }

            public BaseShape Base { get; }

            public override bool IsSymmetrical()
            {
                return false;
            }

            public override string DimensionXDisplayName()
            {
                return Resources.Width ?? "";
            }

            public override string DimensionYDisplayName()
            {
                return Resources.Height ?? "";
            }

            public override bool CompareDimensions(Tube t, Tube other)
            {
                // Both sides must be strictly larger.
                return t.DimensionX > other.DimensionX && t.DimensionY > other.DimensionY;
            }

            public override Area CrossSectionalArea(Tube t)
            {
                // Outer rectangle minus inner rectangle. For example, X = 4, Y = 2 and t = 0.25
                // gives 8 − 3.5·1.5 = 2.75 in².
                return (t.DimensionX * t.DimensionY - (t.DimensionX - 2d * t.Thickness) *
                    (t.DimensionY - 2d * t.Thickness)).ToUnit(AreaUnit.SquareInch);
            }

            public override Area CrossSectionalAreaOfIce(Tube t, Length iceThickness)
            {
                return ((t.DimensionX + 2d * iceThickness) * (t.DimensionY + 2d * iceThickness) -
                        t.DimensionX * t.DimensionY)
                    .ToUnit(AreaUnit.SquareInch);
            }

            public override Length Cx(Tube t)
            {
                return t.DimensionX / 2d;
            }

            public override Length Cy(Tube t)
            {
                return t.DimensionY / 2d;
            }

            public override Length EquivalentRadius(Tube t)
            {
                // The longer side is weighted by 0.25 and the shorter by 0.35, whichever axis it
                // lies on. X = 4, Y = 2 and X = 2, Y = 4 both give 1.7.
                return t.DimensionX >= t.DimensionY
                    ? 0.25 * t.DimensionX + 0.35 * t.DimensionY
                    : 0.25 * t.DimensionY + 0.35 * t.DimensionX;
            }

            public override bool IsValid(Tube t)
            {
                // As with the ellipse, the wall clause forces both sides to be non-negative even
                // though the dimension clause needs only one.
                return t.Material.IsValid()
                       && t.Thickness >= Length.Zero
                       && (t.DimensionY >= Length.Zero || t.DimensionX >= Length.Zero)
                       && (t.Thickness * 2d <= t.DimensionY && t.Thickness * 2d <= t.DimensionX);
            }

            public override AreaMomentOfInertia Ix(Tube t)
            {
                // (X·Y³ − X′·Y′³)/12 with inner sides X′ = X − 2t and Y′ = Y − 2t. For example, X
                // = 4, Y = 2 and t = 0.25 gives (32 − 11.8125)/12 ≈ 1.682 in⁴.
                return AreaMomentOfInertia.FromInchesToTheFourth(
                    (t.DimensionX.Inches * Math.Pow(t.DimensionY.Inches, 3) -
                     (t.DimensionX - 2d * t.Thickness).Inches * Math.Pow(
                         (t.DimensionY - 2d * t.Thickness).Inches, 3)) / 12d);
            }

            public override AreaMomentOfInertia Iy(Tube t)
            {
                // Same as Ix with the sides swapped, so the width is cubed; the example tube gives
                // (64 − 36.75·0.5... ) only if recomputed, so recompute when checking by hand.
                return AreaMomentOfInertia.FromInchesToTheFourth(
                    (t.DimensionY.Inches * Math.Pow(t.DimensionX.Inches, 3) -
                     (t.DimensionY - 2d * t.Thickness).Inches * Math.Pow(
                         (t.DimensionX - 2d * t.Thickness).Inches, 3)) / 12d);
            }

            public override AreaMomentOfInertia Jz(Tube t)
            {
                return Ix(t) + Iy(t);
            }

            public override Length NaturalLogOfCx(Tube t)
            {
                if (Cx(t).CompareTo(Length.Zero) != 0)
                    return Length.FromInches(Math.Log(Cx(t).Inches));

                return Length.FromInches(0);
            }

            public override Length NaturalLogOfCy(Tube t)
            {
                if (Cy(t).CompareTo(Length.Zero) != 0)
                    return Length.FromInches(Math.Log(Cy(t).Inches));

                return Length.FromInches(0);
            }

            public override Length Perimeter(Tube t, Length iceThickness)
            {
                // Same iced-outline perimeter as the square.
                return 2.0 * (t.DimensionX + 2 * iceThickness + t.DimensionY + 2 * iceThickness);
            }

            public override string ToString(Tube t)
            {
                return $"{t.Shape.ToLocalizedString()} {t.Material} - {t.DimensionX.ToOutputString(3)} W, {t.DimensionY.ToOutputString(3)} H, {t.Thickness.ToOutputString(3)} Wall";
            }

            public override string Description(Tube t)
            {
                if (t == null)
                    throw new ArgumentNullException(nameof(t));

                return $"{t.Material.Description()}, {t}";
            }

            public override Volume Zx(Tube t)
            {
                // Ix over half the height; with the numbers above, 1.682 / 1 ≈ 1.682 in³.
                return (Ix(t) / Cy(t)).ToUnit(VolumeUnit.CubicInch);
            }

            public override Volume Zy(Tube t)
            {
                return (Iy(t) / Cx(t)).ToUnit(VolumeUnit.CubicInch);
            }

            public override double DragCoefficient()
            {
                return 2.0;
            }
        }

        /// <summary>
        /// Contract each nested shape fills in. IsSymmetrical is true for round and square and
        /// false for ellipse and rectangle. Every member except the symmetry, display-name and drag
        /// members takes the tube to measure.
        /// </summary>
        public abstract bool IsSymmetrical();
        public abstract string DimensionXDisplayName();
        public abstract string DimensionYDisplayName();
        public abstract bool CompareDimensions(Tube t, Tube other);
        public abstract Area CrossSectionalArea(Tube t);
        public abstract Area CrossSectionalAreaOfIce(Tube t, Length iceThickness);
        public abstract Length Cx(Tube t);
        public abstract Length Cy(Tube t);
        public abstract string Description(Tube t);
        public abstract Length EquivalentRadius(Tube t);
        public abstract bool IsValid(Tube t);
        public abstract AreaMomentOfInertia Ix(Tube t);
        public abstract AreaMomentOfInertia Iy(Tube t);
        public abstract AreaMomentOfInertia Jz(Tube t);
        public abstract Length NaturalLogOfCx(Tube t);
        public abstract Length NaturalLogOfCy(Tube t);
        public abstract Length Perimeter(Tube t, Length iceThickness);
        public abstract string ToString(Tube t);
        public abstract Volume Zx(Tube t);
        public abstract Volume Zy(Tube t);
        public abstract double DragCoefficient();

        /// <summary>
        /// Private tag passed to each subclass constructor. Each member's localized description key
        /// is its own name, taken through nameof.
        /// </summary>
        private enum BaseShape
        {
            [LocalizedDescription(nameof(Round))]
            Round,
            [LocalizedDescription(nameof(Ellipse))]
            Ellipse,
            [LocalizedDescription(nameof(Square))]
            Square,
            [LocalizedDescription(nameof(Rectangle))]
            Rectangle
        }
    }
}
