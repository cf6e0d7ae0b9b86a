/*
 * Holds the shared inputs for wind-load calculations: height, ice thickness, wind speed and the
 * wind-load specification to apply. The constructor sets defaults, and each With method changes
 * this same instance and returns it, so every holder of the reference sees the change. The private
 * setters reject negative quantities and store each value in one fixed unit: feet for height,
 * inches for ice, miles per hour for wind. Equality compares all four values, so two separately
 * built instances with the same inputs are equal.
 */
using UnitsNet;
using UnitsNet.Units;
using FenneMex.Enumerations;

namespace FenneMex.Models
{
    public sealed class CalculationPrerequisites : IEquatable<CalculationPrerequisites>
    {
        private Length height;
        private Length iceThickness;
        private Speed windSpeed;

        public CalculationPrerequisites()
        {
            // The 33 ft default matches the reference height in EIA222FGSpecificationStrategy,
            // where Kz is 1.0 and Gh is 1.25.
            Height = Length.FromFeet(33);
            IceThickness = Length.FromInches(0.0);
            WindSpeed = Speed.FromMilesPerHour(0.0);
            WindLoadSpecification = WindLoadSpecification.NoWindSpec;
        }

        public Length Height
        {
            get { return height; }
            private set
            {
                if (value < Length.Zero) throw new ArgumentOutOfRangeException(nameof(Height), "CalculationPrerequisites Height cannot be less than 0.0");
                // Converts the value to feet, so the stored unit is always Foot. For example, 396
                // in is stored as 33 ft.
                height = value.Unit.Equals(LengthUnit.Foot) ? value : Length.FromFeet(value.Feet);
            }
        }

        public Length IceThickness
        {
            get { return iceThickness; }
            private set
            {
                if (value < Length.Zero) throw new ArgumentOutOfRangeException(nameof(IceThickness), "CalculationPrerequisites IceThickness cannot be less than 0.0");
                // Converts the value to inches, so the stored unit is always Inch. For example,
                // 0.5 ft is stored as 6 in.
                iceThickness = value.Unit.Equals(LengthUnit.Inch) ? value : Length.FromInches(value.Inches);
            }
        }

        public Speed WindSpeed
        {
            get { return windSpeed; }
            private set
            {
                if (value < Speed.Zero) throw new ArgumentOutOfRangeException(nameof(WindSpeed), "CalculationPrerequisites WindSpeed cannot be less than 0.0");
                // Converts the value to miles per hour. A negative speed has already thrown above,
                // so it never reaches this line.
                windSpeed = value.Unit.Equals(SpeedUnit.MilePerHour) ? value : Speed.FromMilesPerHour(value.MilesPerHour);
            }
        }

        public WindLoadSpecification WindLoadSpecification { get; private set; }

        public static bool operator ==(CalculationPrerequisites left, CalculationPrerequisites right)
        {
            // The default comparer returns true when both sides are null and false when only one
            // side is null. Otherwise it calls Equals(CalculationPrerequisites).
            return EqualityComparer<CalculationPrerequisites>.Default.Equals(left, right);
        }
        public static bool operator !=(CalculationPrerequisites left, CalculationPrerequisites right)
        {
            return !(left == right);
        }

        /// <summary>
        /// Changes this instance in place instead of building a copy. A negative height throws
        /// before anything is stored.
        /// </summary>
        public CalculationPrerequisites WithHeight(Length newValue)
        {
            Height = newValue;
            return this;
        }
        public CalculationPrerequisites WithIceThickness(Length newValue)
        {
            IceThickness = newValue;
            return this;
        }
        public CalculationPrerequisites WithWindSpeed(Speed newValue)
        {
            WindSpeed = newValue;
            return this;
        }
        public CalculationPrerequisites WithWindLoadSpecification(WindLoadSpecification newValue)
        {
            WindLoadSpecification = newValue;
            return this;
        }

        public override bool Equals(object other)
        {
            return other is CalculationPrerequisites otherInstance && Equals(otherInstance);
        }
        public bool Equals(CalculationPrerequisites? other)
        {
            if (other is not null)
            {
                // CompareTo compares the quantities by value, so the result does not depend on the
                // units they are held in.
                return Height.CompareTo(other.Height) == 0 &&
                    IceThickness.CompareTo(other.IceThickness) == 0 &&
                    WindSpeed.CompareTo(other.WindSpeed) == 0 &&
                    WindLoadSpecification == other.WindLoadSpecification;
            }
            return false;
        }
        public override int GetHashCode()
        {
            // Combines each component's hash, scaled by 421, with XOR, using the same four values
            // that Equals compares.
            return Height.GetHashCode() * 421 ^ IceThickness.GetHashCode() * 421 ^ WindSpeed.GetHashCode() * 421 ^ WindLoadSpecification.GetHashCode() * 421;
        }
    }
}
