/*
 * Backs the About dialog with the application version, name, contact address, terms text and the
 * list of third-party licenses. The version comes from the assembly's informational version
 * attribute. The terms and licenses are read from terms.txt and licenses.json in the application's
 * base directory, anew on every get and without caching. Each licenses.json entry becomes a
 * License object whose JSON keys are mapped by JsonPropertyName. The close command only sets
 * DialogResult to true, which is the value IModalDialogViewModel exposes to whatever shows the
 * dialog.
 */
namespace RalsaLio.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Text.Json;
    using System.Text.Json.Serialization;
    using System.Windows.Input;
    using CommunityToolkit.Mvvm.Input;
    using MvvmDialogs;

    public class AboutViewModel : YMViewModelBase, IModalDialogViewModel
    {
        /// <summary>
        /// Built with CanClose, which returns true in every case, so the close command is always
        /// enabled.
        /// </summary>
        private readonly RelayCommand closeCommand;
        private bool? dialogResult;

        public AboutViewModel()
        {
            this.closeCommand = new RelayCommand(this.Close, this.CanClose);
        }

        public ICommand CloseCommand => this.closeCommand;

        public bool? DialogResult
        {
            get => this.dialogResult;
            // SetProperty raises PropertyChanged only when the new value differs from the stored
            // one.
            private set => this.SetProperty(ref this.dialogResult, value);
        }

        public string ApplicationVersion
        {
            get
            {
                // The null-forgiving operator hides a missing attribute, so an assembly without
                // AssemblyInformationalVersionAttribute throws NullReferenceException here instead
                // of returning null.
                return Assembly.GetExecutingAssembly().GetCustomAttribute<AssemblyInformationalVersionAttribute>() !.InformationalVersion;
            }
        }

        public string ApplicationName
        {
            get
            {
                return "RalsaLio";
            }
        }

        public string SupportEmail
        {
            get
            {
                return "support@vendor.example";
            }
        }

        public string Terms
        {
            get
            {
                // The file is reopened on each get, and a missing file makes the getter throw
                // FileNotFoundException.
                string termsPath = Path.Combine(AppContext.BaseDirectory, "terms.txt");

                using var reader = new StreamReader(termsPath);
                return reader.ReadToEnd();
            }
        }

        public List<License> Licenses
        {
            get
            {
                string licensesPath = Path.Combine(AppContext.BaseDirectory, "licenses.json");
                using var reader = new StreamReader(licensesPath);
                string json = reader.ReadToEnd();
                // Deserializes a JSON array into a new list on each access; System.Text.Json
                // matches keys case-sensitively by default, so keys must match the
                // JsonPropertyName values exactly.
                return JsonSerializer.Deserialize<List<License>>(json)!;
            }
        }

        public string LicensedUser
        {
            get
            {
                // IsLicensed comes from the base class, and the license holder's name is read from
                // AntennaDataService.License only on the licensed branch.
                if (!this.IsLicensed)
                {
                    return string.Format("Trial version");
                }
                else
                {
                    return string.Format($"Licensed to {AntennaDataService.License.LicensedUser}");
                }
            }
        }

        private bool CanClose()
        {
            return true;
        }

        private void Close()
        {
            this.DialogResult = true;
        }
    }

    /// <summary>
    /// One entry of licenses.json, shown in the About dialog.
    /// </summary>
    public class License
    {
        [JsonPropertyName("PackageName")]
        public string PackageName { get; set; } = default!;

        [JsonPropertyName("PackageVersion")]
        public string PackageVersion { get; set; } = default!;

        [JsonPropertyName("PackageUrl")]
        public string PackageUrl { get; set; } = default!;

        [JsonPropertyName("Copyright")]
        public string Copyright { get; set; } = default!;

        [JsonPropertyName("Authors")]
        public List<string> Authors { get; set; } = default!;

        public string AuthorString
        {
            get
            {
                // A JSON entry without Authors leaves the list null, and string.Join then throws
                // ArgumentNullException.
                return string.Join(", ", this.Authors);
            }
        }

        [JsonPropertyName("Description")]
        public string Description { get; set; } = default!;

        [JsonPropertyName("LicenseUrl")]
        public string LicenseUrl { get; set; } = default!;

        [JsonPropertyName("LicenseType")]
        public string LicenseType { get; set; } = default!;

        public override string ToString()
        {
            return $"{this.PackageName}@{this.PackageVersion} by {string.Join(',', this.Authors.ToArray())}" + System.Environment.NewLine +
                $"{this.Copyright + (string.IsNullOrWhiteSpace(this.Copyright) == true ? string.Empty : System.Environment.NewLine)}" +
                $"{this.PackageUrl}{System.Environment.NewLine}" +
                $"License: {this.LicenseType} - {this.LicenseUrl}{System.Environment.NewLine}";
        }

        [JsonPropertyName("LicenseText")]
        public string LicenseText
        {
            get
            {
                // Falls back to LicenseUrl when no license text was supplied, so the getter can
                // return a URL even though the setter stored an empty or null value.
                if (!string.IsNullOrWhiteSpace(this.licenseText))
                {
                    return this.licenseText;
                }
                else
                {
                    return this.LicenseUrl;
                }
            }

            set => this.licenseText = value;
        }

        private string licenseText = default!;
    }
}
