using UnitsNet;
using UnitsNet.Units;
using FenneMex.Enumerations;

namespace FenneMex.Models
{
    /// <summary>
    /// A class representing an antenna.
    /// </summary>
    public sealed class Antenna : YMBase, IResults, IDisposable
    {
        #region Private Fields
        private string name;
        private Boom boom;
        private string notes;
        private bool verticalBOM;
        private CalculationPrerequisites calculationPrerequisites;
        private Length maxLengthOfTubingConstraint;
        private Length stepSizeConstraint;

        private bool disposed = false; // To detect redundant calls
        #endregion Private Fields

        #region Constructors & Destructors
        /// <summary>
        /// Constructor for the <see cref="Antenna"/> class.
        /// </summary>
        public Antenna()
        {
            Initialize();
        }

        #endregion Constructors & Destructors

        #region Public Properties
        /// <summary>
        /// Gettor for the cost of the antenna.
        /// </summary>
        public decimal Cost => Boom.Cost + Boom.ElementsCost;

        /// <summary>
        /// Gettor and Setter for the <see cref="CalculationPrerequisites"/> model.
        /// </summary>
        public CalculationPrerequisites CalculationPrerequisites
        {
            get { return calculationPrerequisites; }
            private set
            {
                ArgumentNullException.ThrowIfNull(value);
                calculationPrerequisites = value;
            }
        }
        /// <summary>
        /// Gettor and setter for the name of the instance.
        /// </summary>
        public string Name
        {
            get { return name; }
            private set
            {
                if (value == null) value = string.Empty;
                name = value.Trim();
            }
        }

        /// <summary>
        /// Getter and Setter for the <see cref="Boom"/> instance.
        /// </summary>
        public Boom Boom
        {
            get { return boom; }
            private set { boom = value; }
        }

        /// <summary>
        /// The height from the ground to the top of the boom.
        /// </summary>
        public Length Height
        {
            get { return calculationPrerequisites.Height; }
            private set
            {
                calculationPrerequisites.WithHeight(value);
                NotifyPropertyChanged(nameof(Height));
            }
        }

        /// <summary>
        /// The thickness of the ice that has accumulated on the boom.
        /// </summary>
        public Length IceThickness
        {
            get { return calculationPrerequisites.IceThickness; }
            private set
            {
                calculationPrerequisites.WithIceThickness(value);
                NotifyPropertyChanged(nameof(IceThickness));
            }
        }

        /// <summary>
        /// The wind speed at the site.
        /// </summary>
        public Speed WindSpeed
        {
            get { return calculationPrerequisites.WindSpeed; }
            private set
            {
                calculationPrerequisites.WithWindSpeed(value);
                NotifyPropertyChanged(nameof(WindSpeed));
            }
        }

        /// <summary>
        /// Wind load specification at the antenna site.
        /// </summary>
        public WindLoadSpecification WindLoadSpecification
        {
            get { return calculationPrerequisites.WindLoadSpecification; }
            private set { calculationPrerequisites.WithWindLoadSpecification(value); }
        }

        /// <summary>
        /// The maximum length a tube that will be cut from.
        /// </summary>
        public Length MaxLengthOfTubingConstraint
        {
            get { return maxLengthOfTubingConstraint; }
            private set
            {
                // Values are stored in inches whatever unit is passed in, so callers always read
                // back inches; for example 3 m is kept as about 118.11 in.
                maxLengthOfTubingConstraint = value.Unit.Equals(LengthUnit.Inch)
                                            ? value
                                            : Length.FromInches(value.Inches);
            }
        }

        /// <summary>
        /// The stepsize at which length will be rounded to.
        /// </summary>
        public Length StepSizeConstraint
        {
            get { return stepSizeConstraint; }
            private set
            {
                // Normalized to inches like MaxLengthOfTubingConstraint; zero is the default after
                // Initialize.
                stepSizeConstraint = value.Unit.Equals(LengthUnit.Inch)
                                   ? value
                                   : Length.FromInches(value.Inches);
            }
        }

        /// <summary>
        /// Getter and setter for the notes associated with the instance.
        /// </summary>
        public string Notes
        {
            get { return notes; }
            private set
            {
                if (value == null) value = string.Empty;
                notes = value.Trim();
            }
        }

        /// <summary>
        /// Returns the greater radius from the <see cref="Boom"/> and its <see cref="Element"/>s.
        /// </summary>
        public Length Radius => Boom.MaxElementRadius > Boom.MaxRadius ? Boom.MaxElementRadius : Boom.MaxRadius;

        /// <summary>
        /// Identifies which <see cref="Sag"/> property, <see cref="Boom.MaxElementSag"/> or <see cref="Boom.MaxSag"/> has a greater <see cref="Length"/>.
        /// </summary>
        public Length Sag
        {
            get
            {
                var maxSagFromElement = Boom.MaxElementSag;
                var maxSagFromBoom = Boom.MaxSag;

                if (maxSagFromElement > maxSagFromBoom) return maxSagFromElement;
                else return maxSagFromBoom;
            }
        }

        /// <summary>
        /// Getter for <see cref="Antenna"/>, returns the first specified <see cref="Element.Frequency"/>.
        /// </summary>
        public Frequency Freq => Boom.Elements
                                     .Where(element => element.IsDrivenElement)
                                     .Select(element => element.Frequency)
                                     .DefaultIfEmpty(Frequency.FromMegahertz(0))
                                     .First();

        /// <summary>
        /// Getter for <see cref="Antenna"/>, identifies the lower <see cref="Speed"/> from
        /// <see cref="Boom"/> and <see cref="Element"/>s. With a vertical BOM only the elements count.
        /// </summary>
        public Speed VMax
        {
            get
            {
                var vMaxElements = Boom.VMaxElements;
                var vMaxBoom = Boom.VMax;

                // With a vertical BOM the boom's limit is ignored; otherwise the lower of the two
                // speeds governs.
                if (!verticalBOM)
                {
                    if (vMaxElements < vMaxBoom) return vMaxElements;
                    else return vMaxBoom;
                }
                else return vMaxElements;
            }
        }

        /// <summary>
        /// Getter for <see cref="Antenna"/>, identifies the higher <see cref="Displacement"/>
        /// from <see cref="Boom"/> and <see cref="Element"/>s.
        /// </summary>
        public Length Displacement
        {
            get
            {
                var maxElementDisplacement = Boom.MaxElementDisplacement;
                var maxBoomDisplacement = Boom.MaxDisplacement;

                return maxElementDisplacement > maxBoomDisplacement ? maxElementDisplacement : maxBoomDisplacement;
            }
        }

        /// <summary>
        /// Getter for <see cref="Antenna"/>, identifies the higher <see cref="Boom.ExposedLength"/>
        /// from <see cref="Boom"/> and <see cref="Element"/> instances.
        /// </summary>
        public Length ExposedLength
        {
            get
            {
                var exposedLengthBoom = Boom.ExposedLength;
                var exposedLengthElements = Boom.MaxElementExposedLength;

                return exposedLengthBoom > exposedLengthElements
                    ? exposedLengthBoom
                    : exposedLengthElements;
            }
        }

        /// <summary>
        /// Property <see cref="Antenna"/> returns the greater combined axial and bending stress between
        /// <see cref="Boom"/> and <see cref="Element"/>'s.
        /// </summary>
        public Pressure StressCombined
        {
            get
            {
                var stressCombinedBoom = Boom.StressCombined;
                var stressCombinedElements = Boom.MaxElementStressCombined;

                return stressCombinedBoom > stressCombinedElements ? stressCombinedBoom : stressCombinedElements;
            }
        }

        #endregion Public Properties

        #region Public Functions
        /// <summary>
        /// Calculates the horizontal projected surface area an antenna, including its boom, and elements.
        /// </summary>
        /// <param name="iceThickness">The amount of ice on the surface area.</param>
        public Area HorizontalProjectedArea(Length iceThickness)
        {
            return Boom.HorizontalProjectedArea(iceThickness)
                 + Boom.HorizontalProjectedAreaOfElements(iceThickness);
        }

        /// <summary>
        /// Calculates the mass of an antenna, including its boom, and elements.
        /// </summary>
        public Mass Mass(Length iceThickness)
        {
            return Boom.Mass(iceThickness)
                 + Boom.MassOfElements(iceThickness);
        }

        /// <summary>
        /// Calculates the weight of an antenna, including its boom, and elements.
        /// </summary>
        public Force Weight(Length iceThickness)
        {
            return Boom.Weight(iceThickness)
                 + Boom.WeightOfElements(iceThickness);
        }

        /// <summary>
        /// Returns the larger horizontalProjectedArea between the boom and elements.
        /// </summary>
        public Area WindSurfaceArea(Length iceThickness)
        {
            // The result is the larger of the two areas, not their sum, unlike
            // HorizontalProjectedArea, and it is always returned in square feet.
            return Boom.HorizontalProjectedArea(iceThickness) > Boom.HorizontalProjectedAreaOfElements(iceThickness)
                   ? Boom.HorizontalProjectedArea(iceThickness)
                         .ToUnit(AreaUnit.SquareFoot)
                   : Boom.HorizontalProjectedAreaOfElements(iceThickness)
                         .ToUnit(AreaUnit.SquareFoot);
        }

        /// <summary>
        /// The horizontal force on the antenna. Will return the Horizontal Force from the Boom or the sum of the
        /// Horizontal forces from the Elements.
        /// </summary>
        public Force WindLoad()
        {
            if (!verticalBOM)
            {
                // Compares raw Value numbers, so both sides are only comparable when the boom
                // force and the element forces are held in the same unit; the element sum is
                // wrapped as pounds-force on that assumption.
                return Boom.HorizontalForce.Value > Boom.Elements.Sum(x => x.SumHorizontalForce.Value)
                        ? Boom.HorizontalForce.ToUnit(ForceUnit.PoundForce)
                        : Force.FromPoundsForce(Boom.Elements.Sum(x => x.SumHorizontalForce.Value)).ToUnit(ForceUnit.PoundForce);
            }
            else
            {
                // With a vertical BOM the boom's own force is ignored and only the summed element
                // forces count, matching how VMax treats the vertical case.
                return Force.FromPoundsForce(Boom.Elements.Sum(x => x.SumHorizontalForce.Value)).ToUnit(ForceUnit.PoundForce);
            }
        }

        /// <summary>
        /// A getter and internal setter for the verical BOM that an antenna is mounted on.
        /// </summary>
        public bool VerticalBOM
        {
            get { return verticalBOM; }
            private set { verticalBOM = value; }
        }

        /// <summary>
        /// Renames the instance to the specified newValue.
        /// </summary>
        /// <param name="newValue">A <see cref="string"/> representing the new name for the instance.</param>
        /// <returns>Calling instance, with the new value applied.</returns>
        public Antenna WithName(string newValue)
        {
            var temp = newValue;
            if (string.IsNullOrWhiteSpace(newValue)) temp = string.Empty;
            // The comparison heeds case, so renaming "antenna" to "Antenna" changes the stored
            // name. Null or whitespace-only input becomes an empty name.
            if (!temp.Equals(Name, StringComparison.Ordinal))
            {
                Name = temp;
                return this;
            }
            else return this;
        }

        /// <summary>
        /// Changes the boom for this antenna instance.
        /// </summary>
        public Antenna WithBoom(Boom newValue)
        {
            Boom = newValue;
            return this;
        }

        /// <summary>
        /// Changes the height for this <see cref="Antenna"/> instance.
        /// </summary>
        public Antenna WithHeight(Length newValue)
        {
            // The setter only runs on a real change, because each set raises a property
            // notification that triggers a full section recalculation.
            if (newValue.CompareTo(Height) != 0)
                Height = newValue;
            return this;
        }

        /// <summary>
        /// Changes the ice thickness for this <see cref="Antenna"/> instance.
        /// </summary>
        public Antenna WithIceThickness(Length newValue)
        {
            if (newValue.CompareTo(IceThickness) != 0)
                IceThickness = newValue;
            return this;
        }

        /// <summary>
        /// Changes the wind speed for this <see cref="Antenna"/> instance.
        /// </summary>
        public Antenna WithWindSpeed(Speed newValue)
        {
            if (newValue.CompareTo(WindSpeed) != 0)
                WindSpeed = newValue;
            return this;
        }

        /// <summary>
        /// Changes the DrivenElement for this <see cref="Antenna"/> instance.
        /// </summary>
        /// <param name="newValue">The <see cref="Element"/> discovered by the caller to be <see cref="Element.IsDrivenElement"/>.</param>
        public Antenna WithDrivenElement(Element newValue)
        {
            // Clears the flag on every element first so that at most one element is driven
            // afterwards; Freq reads the first driven element it finds.
            Boom.Elements.ForEach(element => element.WithDrivenElement(false));
            // Matches by reference. An element that is not on this boom makes Find return null and
            // the call throws after all flags have already been cleared.
            Boom.Elements.Find(x => x == newValue).WithDrivenElement(true);
            return this;
        }

        /// <summary>
        /// Changes the WindLoadSpecification for this <see cref="Antenna"/> instance.
        /// </summary>
        public Antenna WithWindLoadSpecification(WindLoadSpecification newValue)
        {
            WindLoadSpecification = newValue;
            return this;
        }

        /// <summary>
        /// Changes the notes associated with the instance.
        /// </summary>
        /// <param name="newValue">The value containing the new information to be stored in this property.</param>
        /// <returns>The calling instance, with the new value assigned.</returns>
        public Antenna WithNotes(string newValue)
        {
            Notes = newValue;
            return this;
        }

        /// <summary>
        /// Changes the vertical orientation for the BOM.
        /// </summary>
        /// <param name="newValue">A bool value indicating whether the antenna will be mounted vertically.</param>
        public Antenna WithVerticalBOM(bool newValue)
        {
            VerticalBOM = newValue;
            return this;
        }

        public Antenna WithMaxLengthOfTubingConstraint(Length newValue)
        {
            MaxLengthOfTubingConstraint = newValue;
            return this;
        }

        public Antenna WithStepSizeConstraint(Length newValue)
        {
            StepSizeConstraint = newValue;
            return this;
        }

        /// <summary>
        /// Determines whether material exists in the instance.
        /// </summary>
        /// <param name="m">A <see cref="Material"/> instance for which to be searched.</param>
        /// <returns>True if material is present in the instance. False if not.</returns>
        public bool IsMaterialUsed(Material m)
        {
            return Boom.IsMaterialUsed(m) || Boom.IsMaterialUsedInElements(m);
        }

        /// <summary>
        /// Determines whether tube exists in the instance.
        /// </summary>
        /// <param name="t">The <see cref="Tube"/> instance for which to be searched.</param>
        /// <returns>True if tube is present in the instance. False if not.</returns>
        public bool IsTubeUsed(Tube t)
        {
            return Boom.IsTubeUsed(t) || Boom.IsTubeUsedInElements(t);
        }

        /// <summary>
        /// Determines whether an <see cref="Antenna"/> instance is valid.
        /// This model will never be invalid.
        /// </summary>
        /// <returns>Returns true.</returns>
        public bool IsValid()
        {
            return true;
        }
        #endregion Public Functions

        #region Internal Functions
        /// <summary>
        /// Resets the data within the instance to its default state.
        /// </summary>
        internal void Reset()
        {
            Initialize();
        }
        #endregion Internal Functions

        /// <summary>
        /// Initializes all of the properties for this class to a default state or null.
        /// </summary>
        private void Initialize()
        {
            // The order matters: Boom is built from CalculationPrerequisites, so the new
            // prerequisites must exist before the boom is created, and the old boom is disposed
            // before it is replaced.
            Name = "Antenna";
            CalculationPrerequisites = new();
            // Reset may run on an instance that already has a boom, so the previous one is
            // released before it is replaced; on first construction the field is still null.
            Boom?.Dispose();
            // The boom shares this prerequisites instance, so the Height, IceThickness and
            // WindSpeed setters reach the boom's calculations without copying.
            Boom = new(CalculationPrerequisites);
            Notes = string.Empty;
            MaxLengthOfTubingConstraint = Length.FromInches(0);
            StepSizeConstraint = Length.FromInches(0);
        }

        /// <summary>
        /// Recalculates the section cuts of the <see cref="Boom"/> whenever a property changes.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            //Recalculate the cuts every time the antenna is updated
            Boom.Sections.Recalculate();
        }

        #region IDisposable Support

        /// <summary>
        /// Implementing as recommended from Microsoft.
        /// REFERENCE: https://docs.microsoft.com/en-us/dotnet/standard/garbage-collection/implementing-dispose.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Diposes managed objects.
        /// </summary>
        /// <param name="disposing">Whether managed objects are to be disposed.</param>
        public void Dispose(bool disposing)
        {
            // Repeat calls do nothing once disposed. The flag is set only when disposing is true,
            // so a call with false leaves the instance able to dispose later.
            if (disposed) { return; }
            else
            {
                if (disposing)
                {
                    boom?.Dispose();
                    disposed = true;
                }
            }
        }
        #endregion IDisposable Support
    }
}
