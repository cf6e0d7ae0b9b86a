namespace FenneMex.Properties
{
    using System;

    /// <summary>
    /// <para>Provides strongly typed resource strings and objects.</para><para/>
    /// <para>(NOTE: You can edit this file this file manually or using the ResX editor. For complex scenarios it is recommended to edit the resx using Visual Studio's resource editor.)</para>
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources()
        {
        }

        /// <summary>
        /// Returns the cached <see cref="global::System.Resources.ResourceManager"/> instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("FenneMex.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }

                return resourceMan;
            }
        }

        /// <summary>
        /// Overrides the current thread's CurrentUICulture property, for all
        /// resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Another section already exists.
        /// </summary>
        internal static string AnotherSectionAlreadyExists
        {
            get
            {
                return ResourceManager.GetString("AnotherSectionAlreadyExists", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Antenna Details.
        /// </summary>
        internal static string AntennaDetails
        {
            get
            {
                return ResourceManager.GetString("AntennaDetails", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to A tube must be selected.
        /// </summary>
        internal static string ATubeMustBeSelected
        {
            get
            {
                return ResourceManager.GetString("ATubeMustBeSelected", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Center of Gravity.
        /// </summary>
        internal static string CenterOfGravity
        {
            get
            {
                return ResourceManager.GetString("CenterOfGravity", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Cut List.
        /// </summary>
        internal static string CutList
        {
            get
            {
                return ResourceManager.GetString("CutList", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Cutting Kerf.
        /// </summary>
        internal static string CuttingKerf
        {
            get
            {
                return ResourceManager.GetString("CuttingKerf", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Diameter.
        /// </summary>
        internal static string Diameter
        {
            get
            {
                return ResourceManager.GetString("Diameter", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to DimensionX.
        /// </summary>
        internal static string DimensionX
        {
            get
            {
                return ResourceManager.GetString("DimensionX", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to DimensionY.
        /// </summary>
        internal static string DimensionY
        {
            get
            {
                return ResourceManager.GetString("DimensionY", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Length Exposed cannot be greater than the Total Length..
        /// </summary>
        internal static string EditLengthExposed
        {
            get
            {
                return ResourceManager.GetString("EditLengthExposed", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Length Total cannot be smaller than the Exposed Length..
        /// </summary>
        internal static string EditLengthTotal
        {
            get
            {
                return ResourceManager.GetString("EditLengthTotal", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to EIA-222-C.
        /// </summary>
        internal static string EIA222C
        {
            get
            {
                return ResourceManager.GetString("EIA222C", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to TIA-222-G.
        /// </summary>
        internal static string EIA222FG
        {
            get
            {
                return ResourceManager.GetString("EIA222FG", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Elements.
        /// </summary>
        internal static string Elements
        {
            get
            {
                return ResourceManager.GetString("Elements", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Ellipse.
        /// </summary>
        internal static string Ellipse
        {
            get
            {
                return ResourceManager.GetString("Ellipse", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to End must be greater than 0. Length could not be determined..
        /// </summary>
        internal static string EndCannotBeNegative
        {
            get
            {
                return ResourceManager.GetString("EndCannotBeNegative", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Frequency.
        /// </summary>
        internal static string Frequency
        {
            get
            {
                return ResourceManager.GetString("Frequency", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Grand Total.
        /// </summary>
        internal static string GrandTotal
        {
            get
            {
                return ResourceManager.GetString("GrandTotal", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Height.
        /// </summary>
        internal static string Height
        {
            get
            {
                return ResourceManager.GetString("Height", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Ice Thickness.
        /// </summary>
        internal static string IceThickness
        {
            get
            {
                return ResourceManager.GetString("IceThickness", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to End must be greater than Start.
        /// </summary>
        internal static string IntervalEndMustBeGreaterThanTheStart
        {
            get
            {
                return ResourceManager.GetString("IntervalEndMustBeGreaterThanTheStart", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Length must be greater than 0.
        /// </summary>
        internal static string IntervalLengthMustBeGreaterThanZero
        {
            get
            {
                return ResourceManager.GetString("IntervalLengthMustBeGreaterThanZero", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to The lengths of the items exceed the total length..
        /// </summary>
        internal static string ItemLengthExceeded
        {
            get
            {
                return ResourceManager.GetString("ItemLengthExceeded", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Mass.
        /// </summary>
        internal static string Mass
        {
            get
            {
                return ResourceManager.GetString("Mass", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Materials.
        /// </summary>
        internal static string Materials
        {
            get
            {
                return ResourceManager.GetString("Materials", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Multiple sections may not occupy the same area..
        /// </summary>
        internal static string MultipleSectionsMayNotOccupyTheSameArea
        {
            get
            {
                return ResourceManager.GetString("MultipleSectionsMayNotOccupyTheSameArea", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Notes.
        /// </summary>
        internal static string Notes
        {
            get
            {
                return ResourceManager.GetString("Notes", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to No Wind Spec.
        /// </summary>
        internal static string NoWindSpec
        {
            get
            {
                return ResourceManager.GetString("NoWindSpec", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Quantity.
        /// </summary>
        internal static string Quantity
        {
            get
            {
                return ResourceManager.GetString("Quantity", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Radius.
        /// </summary>
        internal static string Radius
        {
            get
            {
                return ResourceManager.GetString("Radius", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Rectangle.
        /// </summary>
        internal static string Rectangle
        {
            get
            {
                return ResourceManager.GetString("Rectangle", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Round.
        /// </summary>
        internal static string Round
        {
            get
            {
                return ResourceManager.GetString("Round", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Sag.
        /// </summary>
        internal static string Sag
        {
            get
            {
                return ResourceManager.GetString("Sag", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Side.
        /// </summary>
        internal static string Side
        {
            get
            {
                return ResourceManager.GetString("Side", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Specification.
        /// </summary>
        internal static string Specification
        {
            get
            {
                return ResourceManager.GetString("Specification", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Square.
        /// </summary>
        internal static string Square
        {
            get
            {
                return ResourceManager.GetString("Square", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Start must be greater than 0. Length could not be determined..
        /// </summary>
        internal static string StartCannotBeNegative
        {
            get
            {
                return ResourceManager.GetString("StartCannotBeNegative", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to There was a problem retrieving the tube.
        /// </summary>
        internal static string ThereWasAProblemRetrievingTheTube
        {
            get
            {
                return ResourceManager.GetString("ThereWasAProblemRetrievingTheTube", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Total.
        /// </summary>
        internal static string Total
        {
            get
            {
                return ResourceManager.GetString("Total", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Total Displacement.
        /// </summary>
        internal static string TotalDisplacement
        {
            get
            {
                return ResourceManager.GetString("TotalDisplacement", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to The total length of the items exceeds the length exposed..
        /// </summary>
        internal static string TotalExcludesLengthExceeded
        {
            get
            {
                return ResourceManager.GetString("TotalExcludesLengthExceeded", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Total Sag.
        /// </summary>
        internal static string TotalSag
        {
            get
            {
                return ResourceManager.GetString("TotalSag", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Tube.
        /// </summary>
        internal static string Tube
        {
            get
            {
                return ResourceManager.GetString("Tube", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to UBC-97 Exposure B.
        /// </summary>
        internal static string UBC97ExposureB
        {
            get
            {
                return ResourceManager.GetString("UBC97ExposureB", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to UBC-97 Exposure C.
        /// </summary>
        internal static string UBC97ExposureC
        {
            get
            {
                return ResourceManager.GetString("UBC97ExposureC", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to UBC-97 Exposure D.
        /// </summary>
        internal static string UBC97ExposureD
        {
            get
            {
                return ResourceManager.GetString("UBC97ExposureD", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Unit Price.
        /// </summary>
        internal static string UnitPrice
        {
            get
            {
                return ResourceManager.GetString("UnitPrice", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Length must be 0.
        /// </summary>
        internal static string ValidationLength
        {
            get
            {
                return ResourceManager.GetString("ValidationLength", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Vmax.
        /// </summary>
        internal static string VMax
        {
            get
            {
                return ResourceManager.GetString("VMax", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Width.
        /// </summary>
        internal static string Width
        {
            get
            {
                return ResourceManager.GetString("Width", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Wind Load.
        /// </summary>
        internal static string WindLoad
        {
            get
            {
                return ResourceManager.GetString("WindLoad", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Wind Speed.
        /// </summary>
        internal static string WindSpeed
        {
            get
            {
                return ResourceManager.GetString("WindSpeed", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized string similar to Wind Surface Area.
        /// </summary>
        internal static string WindSurfaceArea
        {
            get
            {
                return ResourceManager.GetString("WindSurfaceArea", resourceCulture);
            }
        }

        /// <summary>
        /// Looks up a localized resource of type System.Byte[].
        /// </summary>
        internal static byte[] ymlogo
        {
            get
            {
                object obj = ResourceManager.GetObject("ymlogo", resourceCulture);
                return ((byte[])(obj));
            }
        }
    }
}
