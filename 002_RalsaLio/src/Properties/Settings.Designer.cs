namespace RalsaLio.Properties {

    // Written by hand to match Settings.settings: every setting is user-scoped and starts from
    // the default given here until Save() stores the user's value.
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {

        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default {
            get {
                return defaultInstance;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string OpenSaveDirectory {
            get {
                return ((string)(this["OpenSaveDirectory"]));
            }
            set {
                this["OpenSaveDirectory"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string DefaultTubingFile {
            get {
                return ((string)(this["DefaultTubingFile"]));
            }
            set {
                this["DefaultTubingFile"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2")]
        public int AreaSignificantDigits {
            get {
                return ((int)(this["AreaSignificantDigits"]));
            }
            set {
                this["AreaSignificantDigits"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("3")]
        public int DensitySignificantDigits {
            get {
                return ((int)(this["DensitySignificantDigits"]));
            }
            set {
                this["DensitySignificantDigits"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2")]
        public int ForceSignificantDigits {
            get {
                return ((int)(this["ForceSignificantDigits"]));
            }
            set {
                this["ForceSignificantDigits"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2")]
        public int FrequencySignificantDigits {
            get {
                return ((int)(this["FrequencySignificantDigits"]));
            }
            set {
                this["FrequencySignificantDigits"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2")]
        public int MassSignificantDigits {
            get {
                return ((int)(this["MassSignificantDigits"]));
            }
            set {
                this["MassSignificantDigits"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2")]
        public int PressureSignificantDigits {
            get {
                return ((int)(this["PressureSignificantDigits"]));
            }
            set {
                this["PressureSignificantDigits"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public int SpeedSignificantDigits {
            get {
                return ((int)(this["SpeedSignificantDigits"]));
            }
            set {
                this["SpeedSignificantDigits"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2")]
        public int TorqueSignificantDigits {
            get {
                return ((int)(this["TorqueSignificantDigits"]));
            }
            set {
                this["TorqueSignificantDigits"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2")]
        public int VolumeSignificantDigits {
            get {
                return ((int)(this["VolumeSignificantDigits"]));
            }
            set {
                this["VolumeSignificantDigits"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2")]
        public int LengthFootMeterSignificantDigits {
            get {
                return ((int)(this["LengthFootMeterSignificantDigits"]));
            }
            set {
                this["LengthFootMeterSignificantDigits"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("3")]
        public int LengthInchMillimeterSignificantDigits {
            get {
                return ((int)(this["LengthInchMillimeterSignificantDigits"]));
            }
            set {
                this["LengthInchMillimeterSignificantDigits"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("EIA222FG")]
        public global::FenneMex.Enumerations.WindLoadSpecification WindLoadSpecification {
            get {
                return ((global::FenneMex.Enumerations.WindLoadSpecification)(this["WindLoadSpecification"]));
            }
            set {
                this["WindLoadSpecification"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowLabels {
            get {
                return ((bool)(this["ShowLabels"]));
            }
            set {
                this["ShowLabels"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ShowDetails {
            get {
                return ((bool)(this["ShowDetails"]));
            }
            set {
                this["ShowDetails"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowNames {
            get {
                return ((bool)(this["ShowNames"]));
            }
            set {
                this["ShowNames"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ShowRadius {
            get {
                return ((bool)(this["ShowRadius"]));
            }
            set {
                this["ShowRadius"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool ShowCutaway {
            get {
                return ((bool)(this["ShowCutaway"]));
            }
            set {
                this["ShowCutaway"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ShowCenterOfGravity {
            get {
                return ((bool)(this["ShowCenterOfGravity"]));
            }
            set {
                this["ShowCenterOfGravity"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1440, 900")]
        public global::System.Windows.Size YMWindowSize {
            get {
                return ((global::System.Windows.Size)(this["YMWindowSize"]));
            }
            set {
                this["YMWindowSize"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("White")]
        public global::System.Drawing.Color LabelBackgroundColor {
            get {
                return ((global::System.Drawing.Color)(this["LabelBackgroundColor"]));
            }
            set {
                this["LabelBackgroundColor"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Black")]
        public global::System.Drawing.Color LabelTextColor {
            get {
                return ((global::System.Drawing.Color)(this["LabelTextColor"]));
            }
            set {
                this["LabelTextColor"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("DimGray")]
        public global::System.Drawing.Color MastColor {
            get {
                return ((global::System.Drawing.Color)(this["MastColor"]));
            }
            set {
                this["MastColor"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("80, 173, 216, 230")]
        public global::System.Drawing.Color RadiusColor {
            get {
                return ((global::System.Drawing.Color)(this["RadiusColor"]));
            }
            set {
                this["RadiusColor"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Silver")]
        public global::System.Drawing.Color BoomPrimaryColor {
            get {
                return ((global::System.Drawing.Color)(this["BoomPrimaryColor"]));
            }
            set {
                this["BoomPrimaryColor"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Gray")]
        public global::System.Drawing.Color BoomSecondaryColor {
            get {
                return ((global::System.Drawing.Color)(this["BoomSecondaryColor"]));
            }
            set {
                this["BoomSecondaryColor"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("SteelBlue")]
        public global::System.Drawing.Color ElementPrimaryColor {
            get {
                return ((global::System.Drawing.Color)(this["ElementPrimaryColor"]));
            }
            set {
                this["ElementPrimaryColor"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("LightSteelBlue")]
        public global::System.Drawing.Color ElementSecondaryColor {
            get {
                return ((global::System.Drawing.Color)(this["ElementSecondaryColor"]));
            }
            set {
                this["ElementSecondaryColor"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("SlateGray")]
        public global::System.Drawing.Color ElementTertiaryColor {
            get {
                return ((global::System.Drawing.Color)(this["ElementTertiaryColor"]));
            }
            set {
                this["ElementTertiaryColor"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("LightSkyBlue")]
        public global::System.Drawing.Color BackgroundTopColor {
            get {
                return ((global::System.Drawing.Color)(this["BackgroundTopColor"]));
            }
            set {
                this["BackgroundTopColor"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("White")]
        public global::System.Drawing.Color BackgroundBottomColor {
            get {
                return ((global::System.Drawing.Color)(this["BackgroundBottomColor"]));
            }
            set {
                this["BackgroundBottomColor"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("ForestGreen")]
        public global::System.Drawing.Color DirectorArrowColor {
            get {
                return ((global::System.Drawing.Color)(this["DirectorArrowColor"]));
            }
            set {
                this["DirectorArrowColor"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Firebrick")]
        public global::System.Drawing.Color ReflectorArrowColor {
            get {
                return ((global::System.Drawing.Color)(this["ReflectorArrowColor"]));
            }
            set {
                this["ReflectorArrowColor"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Orange")]
        public global::System.Drawing.Color CenterOfGravityArrowColor {
            get {
                return ((global::System.Drawing.Color)(this["CenterOfGravityArrowColor"]));
            }
            set {
                this["CenterOfGravityArrowColor"] = value;
            }
        }
    }
}
