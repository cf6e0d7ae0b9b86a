using Ardalis.SmartEnum;
using KeyCommon;
using KeyVerify;
using Swordfish.NET.Collections;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.Serialization;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using UnitsNet;
using UnitsNet.Units;
using FenneMex.Extensions;
using FenneMex.Models;
using FenneMex.Properties;
using FenneMex.Services.Files;

namespace FenneMex.Services
{
    /// <summary>
    /// Provides data access and management for materials, tubes, and antenna design operations.
    /// </summary>
    /// <remarks>The <see cref="DataService"/> class acts as the central repository for managing materials,
    /// tubes, and antenna designs. It includes functionality for loading and saving tubing files, handling missing or
    /// conflicting materials, and interacting with an external tubing database. The class also validates licensing
    /// information to restrict certain operations to licensed users.
    /// <para>
    /// The service supports various file formats, including legacy and version 2.0 tubing files, and provides methods
    /// for exporting antenna designs to different file formats such as .ant, .txt, and .nec. It ensures proper
    /// disposal of resources and provides event-driven mechanisms for handling missing or conflicting materials and
    /// tubes.
    /// </para>
    /// </remarks>
    public sealed class DataService<T> : IDataService<Antenna>, IMaterialTubeRepository, IDisposable
    {
        #region Events

        /// <summary>
        /// Triggered when a material referenced during the processing of a tubing file is not found in the repository.
        /// </summary>
        /// <remarks>This event is raised when an attempt is made to parse or process a tubing file that
        /// references a material not currently present in the data source. Subscribers can use this event to provide
        /// custom handling, such as supplying a default material or logging the occurrence. Event arguments provide
        /// details about the missing material, allowing for informed resolution strategies.</remarks>
        public event EventHandler<MissingMaterialEventArgs>? MissingMaterial;
        /// <summary>
        /// Triggered when a tube referenced in a file does not exist.
        /// </summary>
        public event EventHandler<MissingTubeEventArgs>? MissingTube;
        /// <summary>
        /// Triggered when a material encountered during file parsing conflicts with an existing material in the
        /// repository.
        /// </summary>
        /// <remarks>This event is raised when the material being processed has the same name as an
        /// existing material but differs in properties such as Density, YieldStrength, or ModulusOfElasticity. Handlers
        /// can use this event to implement a custom resolution strategy, such as prompting the user to merge, rename,
        /// or discard the conflicting material. The event argument object provides both the existing and conflicting
        /// material details, as well as a settable Action property to communicate the resolution back to the
        /// processor.</remarks>
        public event EventHandler<ConflictingMaterialEventArgs>? ConflictingMaterial;
        public event EventHandler<Antenna>? AntennaChanged;

        #endregion Events

        #region Fields

        private readonly static HttpClient Client = new();
        /// <summary>
        /// The scheme, host and port of the tubing catalog service. The requests build their own
        /// path and query on it.
        /// </summary>
        public static Uri CatalogServiceAddress { get; set; } = new("https://api.soldaza.com");
        private bool disposed;
        private Antenna antenna = null!;
        private ConcurrentObservableCollection<Material> materials = [];
        private ConcurrentObservableCollection<Tube> tubes = [];
        private string defaultTubingfile = null!;
        private LicenseInfo licenseInfo = new(string.Empty, string.Empty, false);
        private bool isLicensed;
        private CancellationTokenSource? cancellationTokenSource;
        private bool isLoadingTubingFile;

        #endregion Fields

        #region Constructor and Destructor

        public DataService()
        {
            // The license is checked before the antenna is created, so that isLicensed is already
            // set when Load applies the element limit.
            isLicensed = ValidateLicense();
            Antenna?.Dispose();
            Antenna = new Antenna();
        }

        ~DataService() => Dispose(false);

        #endregion Constructor and Destructor

        #region Properties

        /// <summary>
        /// This property represents the antenna
        /// </summary>
        public Antenna Antenna
        {
            get => antenna;
            private set
            {
                if (antenna == value)
                {
                    return;
                }

                // The old antenna is disposed before the new one is stored, and AntennaChanged
                // then reports the new instance.
                antenna?.Dispose();
                antenna = value;
                AntennaChanged?.Invoke(this, antenna);
            }
        }

        public ConcurrentObservableCollection<Material> Materials => materials;

        public ConcurrentObservableCollection<Tube> Tubes => tubes;

        /// <summary>
        /// This property represents the full path of the tubing file used to load materials and tubes from
        /// <b>OR</b> to save materials and tubes to the file..
        /// </summary>
        public string DefaultTubingFile
        {
            get => defaultTubingfile;
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    // An empty value falls back to Documents\RalsaLio\Tubing\tubing.ymt.
                    value = Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                        "RalsaLio",
                        "Tubing",
                        "tubing.ymt");
                }
                defaultTubingfile = value;
            }
        }

        /// <summary>
        /// This property reports the Licensing status of this instance
        /// </summary>
        public bool IsLicensed => licenseInfo.IsLicensed;

        /// <summary>
        /// This is the DataService license information.
        /// </summary>
        public LicenseInfo License => licenseInfo;

        private static Enumerations.MeasurementSystem MeasurementSystem =>
            Static.CurrentRegion.IsMetric
            ? Enumerations.MeasurementSystem.Metric
            : Enumerations.MeasurementSystem.English;

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// This method parses a string to retrieve the data specified by <paramref name="identifier"/>
        /// </summary>
        /// <param name="message"></param>
        /// <param name="identifier"></param>
        /// <returns></returns>
        public static string GetValueFromMessage(string message, string identifier)
        {
            // This returns the text between "identifier=" and the next ';', or the end of the
            // string. For example, "[SKU=ab;PPL=1.5;]" with "PPL" gives "1.5". The key match
            // ignores case, and an absent key gives an empty string.
            message = message.Trim('[', ']', ' ');
            identifier += "=";
            int index = message.IndexOf(identifier, StringComparison.OrdinalIgnoreCase);
            if (index != -1)
            {
                // The search for the terminator starts at the key, so a ';' earlier in the message
                // does not cut the value short.
                int endIndex = message.IndexOf(";", index, StringComparison.OrdinalIgnoreCase);
                if (endIndex == -1)
                {
                    endIndex = message.Length;
                }

                // The value is not trimmed, so any spaces after '=' or before ';' stay in the
                // result.
                index += identifier.Length;
                return message[index..endIndex];
            }

            return string.Empty;
        }

        /// <summary>
        /// This method implements IDisposable
        /// </summary>
        public void Dispose()
        {
            Dispose(true);

            // The same class can implement a finalizer in terms of calling Dispose(false)
            // Do not re-create Dispose clean-up code here.
            // Calling Dispose(false) is optimal in terms of readability and maintainability.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Loads an antenna design from a file at the specified path, using the appropriate file strategy based on the
        /// file extension.
        /// </summary>
        /// <remarks>The method determines the file format from the file extension and applies the
        /// corresponding loading strategy. Event handlers may be invoked during loading to handle missing materials,
        /// missing tubes, or material conflicts. If the service is not licensed and the antenna has more than three
        /// boom elements, extra elements are removed. Ensure that relevant event handlers are registered to manage any
        /// issues that arise during loading.</remarks>
        /// <param name="filePath">The path to the file containing the antenna data. The file extension determines the format used for
        /// loading. Supported extensions include .stm, .yag, and .ys2.
        /// </param>
        /// <returns>The loaded Antenna object containing the data from the specified file.</returns>
        /// <exception cref="NotSupportedException">Thrown if the file extension is not supported for loading.</exception>
        public Antenna Load(string filePath)
        {
            // Based on the file extension, use the appropriate loading strategy pattern
            if (!string.IsNullOrEmpty(filePath))
            {
                // The extension match ignores case, so ".YAG" loads like ".yag".
                string extension = Path.GetExtension(filePath).ToLowerInvariant();
                FileStrategyBase strategy = new STMFileStrategy(this);
                switch (extension)
                {
                    case ".stm":
                        strategy = new STMFileStrategy(this);
                        break;
                    case ".yag":
                        strategy = new YOFileStrategy(this);
                        break;
                    case ".ys2":
                        strategy = new YSFileStrategy(this);
                        break;
                    default:
                        throw new NotSupportedException($"File extension '{extension}' is not supported.");
                }

                // Strategy events are raised again with this service as sender, so handlers
                // registered here see every strategy's events.
                strategy.MissingMaterial += (sender, args) => MissingMaterial?.Invoke(this, args);
                strategy.MissingTube += (sender, args) => MissingTube?.Invoke(this, args);
                strategy.ConflictingMaterial += (sender, args) => ConflictingMaterial?.Invoke(this, args);
                // The setter below disposes the old antenna once the new one has loaded, so a
                // file that fails to load leaves the design in use intact.
                Antenna = ((ILoadStrategy)strategy).Load(filePath);
            }

            // If we're not licensed, then keep only the first three boom elements (removed through
            // the boom, so its results are worked out again without them)
            while (!isLicensed && Antenna.Boom.Elements.Count > 3)
            {
                Antenna.Boom.WithoutElement(Antenna.Boom.Elements[3]);
            }

            return Antenna;
        }

        /// <summary>
        /// Saves the antenna configuration to the specified file, using the appropriate strategy based on the file
        /// extension.
        /// </summary>
        /// <remarks>The method determines the save strategy by examining the file extension. If the DataService is 
        ///  not licensed, the save operation is not performed. An ArgumentException is thrown if the specified 
        /// fileName is null or empty.</remarks>
        /// <param name="fileName">The path and name of the file where the antenna configuration will be saved. Must not be null or empty.</param>
        /// <param name="antenna">The Antenna object containing the configuration to be saved.</param>
        /// <exception cref="ArgumentException">Thrown if fileName is null or empty.</exception>
        public void Save(string fileName, Antenna antenna)
        {
            // Without a license, saving returns quietly instead of throwing, before the file name
            // is checked.
            if (!IsLicensed)
            {
                return;
            }

            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentException("Save fileName cannot be null or empty", nameof(fileName));
            }

            string extension = Path.GetExtension(fileName).ToLowerInvariant();
            // An unrecognized extension falls back to the STM format.
            ISaveStrategy saveStrategy = new STMFileStrategy(this);

            switch (extension)
            {
                case ".ant":
                    saveStrategy = new AOFileStrategy(this);
                    break;
                case ".txt":
                    saveStrategy = new EZNECFileStrategy(this);
                    break;
                case ".nec":
                    saveStrategy = new NEC2FileStrategy(this);
                    break;
                case ".stm":
                    saveStrategy = new STMFileStrategy(this);
                    break;
                case ".yag":
                    saveStrategy = new YOFileStrategy(this);
                    break;
                case ".ys2":
                    saveStrategy = new YSFileStrategy(this);
                    break;
                default:
                    break;
            }

            saveStrategy.Save(fileName, antenna);
        }

        /// <summary>
        /// This method loads the materials and tubes contained in <paramref name="filename"/>
        /// </summary>
        /// <param name="filename"></param>
        public void LoadMaterialsAndTubing(string filename)
        {
            if (!string.IsNullOrEmpty(filename) && File.Exists(filename))
            {
                // This must be set before any parsing starts, so the AddMaterial and AddTube calls
                // made during the load do not trigger SaveMaterialsAndTubing. The finally block
                // clears it even when parsing throws.
                isLoadingTubingFile = true;
                try
                {
                    string[] fileContents = File.ReadAllLines(filename);
                    double fileFormatVersion = DetermineFileFormat(fileContents);

                    // Only versions 0 and 2 are read. Any other version leaves the collections
                    // unchanged.
                    if (fileFormatVersion == 0)
                    {
                        LoadMaterialsAndTubingLegacy(filename, fileContents);
                    }
                    else if (fileFormatVersion == 2)
                    {
                        LoadMaterialsAndTubingV2(filename, fileContents);
                    }

                    // After a load, the first tube in the collection becomes the boom's default
                    // tube. An empty catalog leaves the boom's default tube unchanged.
                    if (Tubes.Any())
                    {
                        Antenna.Boom.WithDefaultTube(Tubes.First());
                    }
                }
                finally
                {
                    isLoadingTubingFile = false;
                }
            }
        }

        public void Reset()
        {
            Antenna.Reset();
            // Reset needs at least one tube, because First throws on an empty collection.
            Antenna.Boom.WithDefaultTube(Tubes.First());
        }

        /// <summary>
        /// This method persists the materials and tubes to the default tubing file.
        /// </summary>
        /// <returns></returns>
        public async Task SaveMaterialsAndTubing() => await Task.Run(() => SaveMaterialsAndTubing(DefaultTubingFile));

        /// <summary>
        /// This method imports data from the BridaVo tubing catalog.
        /// </summary>
        /// <returns></returns>
        public async Task LoadRALDEVANMaterialsAndTubing() => await Task.Run(() =>
        {
            // While this flag is set, every AddMaterial and AddTube call made by the import skips
            // its own save. The catalog is then written once, at the end.
            isLoadingTubingFile = true;
            try
            {
                cancellationTokenSource = new();
                // Each request is awaited by blocking inside Task.Run. The whole import runs on
                // the pool thread started by LoadRALDEVANMaterialsAndTubing.
                Task<IEnumerable<string>> getRALDEVANSkus = Task.Run(async () => await GetRALDEVANSkus(cancellationTokenSource.Token));
                getRALDEVANSkus.Wait();

                // Use Parallel.ForEach to process each SKU concurrently
                Parallel.ForEach(getRALDEVANSkus.Result, sku =>
                {
                    var getRALDEVANItemTask = Task.Run(async () => await GetRALDEVANItem(sku, cancellationTokenSource.Token));
                    getRALDEVANItemTask.Wait();
                    RALDEVANItem item = getRALDEVANItemTask.Result;
                    // Items are added one at a time: two items of one material or tube arriving
                    // together would each find it missing and both add it.
                    lock (tubes) AddRALDEVANItem(item);
                });
            }
            finally
            {
                isLoadingTubingFile = false;
            }
            // The save runs after the finally block has cleared isLoadingTubingFile. Inside the
            // try it would return without writing anything.
            SaveMaterialsAndTubing(DefaultTubingFile);
        });

        /// <summary>
        /// This method adds the specified <paramref name="material"/> to the collection if it is unique. Returns the
        /// already existing material or the new material.
        /// </summary>
        /// <remarks>If a material with the same name and properties already exists in the collection, no
        /// changes are made. If a material with the same name but different properties exists, an event is raised to
        /// handle the conflict, and the collection is updated accordingly based on the provided action.</remarks>
        /// <param name="material">The material to be added to the collection.</param>
        public Material AddMaterial(Material material, MissingMaterialAction defaultAction = MissingMaterialAction.Skip)
        {
            // Names match without regard to case. A same-named material with different values is
            // treated as a conflict, not as a new material.
            Material? existingMaterial = Materials.FirstOrDefault(m => m.Name.Equals(material.Name, StringComparison.OrdinalIgnoreCase));
            if (existingMaterial == null)
            {
                MissingMaterialEventArgs args = new(material.Name, material.Density, material.YieldStrength, material.ModulusOfElasticity)
                {
                    Action = defaultAction
                };

                // Callers passing AddNewMaterial skip the event. For any other action, handlers
                // can change Action and supply a material.
                if (defaultAction != MissingMaterialAction.AddNewMaterial)
                {
                    MissingMaterial?.Invoke(this, args);
                }

                switch (args.Action)

                {
                    case MissingMaterialAction.SelectAnExistingMaterial:
                        if (args.SelectedMaterial != null)
                        {
                            return args.SelectedMaterial;
                        }
                        break;

                    case MissingMaterialAction.AddNewMaterial:
                        if (args.NewMaterial != null)
                        {
                            material = args.NewMaterial;
                        }
                        // A material is stored only if it has a name and positive density, yield
                        // strength and modulus. Otherwise Material.Empty is returned.
                        if (!string.IsNullOrWhiteSpace(material.Name) &&
                            material.Density > Density.Zero &&
                            material.YieldStrength > Pressure.Zero &&
                            material.ModulusOfElasticity > Pressure.Zero)
                        {
                            Materials.Add(material);
                            // Each accepted change saves the file at once. This does nothing while
                            // a file is loading or without a license.
                            SaveMaterialsAndTubing(DefaultTubingFile);
                            return material;
                        }
                        break;

                    case MissingMaterialAction.Skip:
                    default:
                        return Material.Empty;
                }
                return Material.Empty;
            }
            else if (!existingMaterial.Equals(material))
            {
                ConflictingMaterialEventArgs args = new(material.Name, existingMaterial, material);
                ConflictingMaterial?.Invoke(this, args);

                switch (args.Action)
                {
                    case ConflictingMaterialAction.Skip:
                        break;
                    case ConflictingMaterialAction.UpdateWithFileValues:
                        // The existing instance is updated in place, so tubes that already refer
                        // to it see the new values.
                        existingMaterial
                            .WithDensity(material.Density)
                            .WithYieldStrength(material.YieldStrength)
                            .WithModulusOfElasticity(material.ModulusOfElasticity);
                        SaveMaterialsAndTubing(DefaultTubingFile);
                        break;
                    default:
                        break;
                }
            }
            // The repository's existing instance is returned, not the argument, so callers link to
            // the stored material.
            return existingMaterial;
        }

        /// <summary>
        /// This method determines if the material <paramref name="material"/> is used by any tubes in the database before they can be deleted.
        /// </summary>
        /// <param name="material"></param>
        /// <returns></returns>
        public bool CanDeleteMaterial(Material material) => !Tubes.Any(x => x.Material == material);

        /// <summary>
        /// This method removes the material named <paramref name="material"/>
        /// </summary>
        /// <param name="material"></param>
        public void RemoveMaterial(Material material)
        {
            if (Materials.Contains(material) && CanDeleteMaterial(material))
            {
                Materials.Remove(material);
                SaveMaterialsAndTubing(DefaultTubingFile);
            }
        }

        /// <summary>
        /// This method determines whether or not the <paramref name="material"/> already exists in the material database.
        /// </summary>
        /// <param name="material"></param>
        /// <returns></returns>
        public bool MaterialExists(Material material) => Materials.Any(mat => mat.Equals(material));

        /// <summary>
        /// This method adds the specified <paramref name="tube"/> to the collection of method tubes if it is unique. Returns the already existing <see cref="Tube"/> or the new <see cref="Tube"/>.
        /// </summary>
        /// <param name="tube"></param>
        public Tube AddTube(Tube tube, MissingTubeAction defaultAction = MissingTubeAction.Skip)
        {
            // Zero dimensions or thickness throw before the lookup, whatever action is passed.
            ArgumentOutOfRangeException.ThrowIfZero(tube.DimensionX.Value);
            ArgumentOutOfRangeException.ThrowIfZero(tube.DimensionY.Value);
            ArgumentOutOfRangeException.ThrowIfZero(tube.Thickness.Value);
            Tube? existingTube = Tubes.FirstOrDefault(t => t.Equals(tube));
            if (existingTube == null)
            {
                MissingTubeEventArgs args = new(tube.Shape, tube.DimensionX, tube.DimensionY, tube.Thickness, tube.Material.Name)
                {
                    Action = defaultAction
                };

                // As with materials, AddNewTube skips the event, and handlers can change Action
                // for any other value.
                if (defaultAction != MissingTubeAction.AddNewTube)
                {
                    MissingTube?.Invoke(this, args);
                }

                switch (args.Action)
                {
                    case MissingTubeAction.SelectAnExistingTube:
                        if (args.SelectedTube != null)
                        {
                            return args.SelectedTube;
                        }
                        break;
                    case MissingTubeAction.AddNewTube:
                        // A NewTube supplied by the handler is stored without the
                        // positive-dimension check applied to the original tube.
                        if (args.NewTube != null)
                        {
                            tube = args.NewTube;
                            Tubes.Add(tube);
                            SaveMaterialsAndTubing(DefaultTubingFile);
                            return tube;
                        }
                        else if (tube.Material != null &&
                                     tube.DimensionX > Length.Zero &&
                                     tube.DimensionY > Length.Zero &&
                                     tube.Thickness > Length.Zero)
                        {
                            Tubes.Add(tube);
                            SaveMaterialsAndTubing(DefaultTubingFile);
                            return tube;
                        }
                        break;
                    case MissingTubeAction.Skip:
                    default:
                        return Tube.Empty;
                }
                return Tube.Empty;
            }
            return existingTube;
        }

        /// <summary>
        /// This method removes the specified tube from the collection.
        /// </summary>
        /// <param name="tube"></param>
        public void RemoveTube(Tube tube)
        {
            if (Tubes.Contains(tube))
            {
                Tubes.Remove(tube);
                SaveMaterialsAndTubing(DefaultTubingFile);
            }
        }

        /// <summary>
        /// This method adds the specified <paramref name="part"/> to the method specified <paramref name="tube"/>
        /// if that tube is in the database. Otherwise this method returns a new empty <see cref="Part"/>.
        /// </summary>
        /// <param name="tube"></param>
        /// <param name="part"></param>
        /// <returns></returns>
        public Part AddPart(Tube tube, Part part)
        {
            // Parts can be added only to a tube already in the repository. Otherwise Part.Empty is
            // returned and nothing is saved.
            Tube? existingTube = Tubes.FirstOrDefault(t => t.Equals(tube));
            if (existingTube != null)
            {
                existingTube.WithPart(part);
                SaveMaterialsAndTubing(DefaultTubingFile);
                return part;
            }
            return Part.Empty;
        }

        /// <summary>
        /// This method removes a specified <paramref name="part"/> from the method specified <paramref name="tube"/>
        /// if that tube is in the database.
        /// </summary>
        /// <param name="tube"></param>
        /// <param name="part"></param>
        public void RemovePart(Tube tube, Part part)
        {
            Tube? existingTube = Tubes.FirstOrDefault(t => t.Equals(tube));
            if (existingTube != null)
            {
                existingTube.WithoutPart(part);
                SaveMaterialsAndTubing(DefaultTubingFile);
            }
        }

        /// <summary>
        /// This method determines whether or not the <paramref name="tube"/> already exists in the tube database.
        /// </summary>
        /// <param name="tube"></param>
        /// <returns></returns>
        public bool TubeExists(Tube tube) => Tubes.Any(t => t.Equals(tube));

        public void ImportLicense(string filePath)
        {
            if (!File.Exists(filePath))
            {
                return;
            }
            string? key = string.Empty;
            string? email = string.Empty;
            string? signature = string.Empty;
            try
            {
                // The first three lines of the source file are copied into the license file in the
                // application data folder, and the license is then checked again. After that,
                // IsLicensed reflects the imported license.
                string[] contents = File.ReadAllLines(filePath);
                key = contents[0];
                email = contents[1];
                signature = contents[2];
            }
            catch (SecurityException)
            {
                throw;
            }
            string liceDir = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "RalsaLio",
                "license.lic");
            string[] contentsOut = [key, email, signature];
            File.WriteAllLines(liceDir, contentsOut);
            isLicensed = ValidateLicense();
        }

        /// <summary>
        /// Loads an antenna design asynchronously from the file at the specified path.
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="progress"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<Antenna> LoadAsync(string filePath, IProgress<string>? progress = null, CancellationToken cancellationToken = default)
        {
            progress?.Report("Loading file...");

            if (string.IsNullOrEmpty(filePath))
            {
                return Antenna;
            }

            Antenna? loadedAntenna = null;

            // Load on background thread to keep UI responsive
            await Task.Run(() =>
            {
                cancellationToken.ThrowIfCancellationRequested();

                string extension = Path.GetExtension(filePath).ToLowerInvariant();
                FileStrategyBase strategy = new STMFileStrategy(this);

                switch (extension)
                {
                    case ".stm":
                        strategy = new STMFileStrategy(this);
                        break;
                    case ".yag":
                        strategy = new YOFileStrategy(this);
                        break;
                    case ".ys2":
                        strategy = new YSFileStrategy(this);
                        break;
                    default:
                        throw new NotSupportedException($"File extension '{extension}' is not supported.");
                }

                // Forward events
                strategy.MissingMaterial += (sender, args) => MissingMaterial?.Invoke(this, args);
                strategy.MissingTube += (sender, args) => MissingTube?.Invoke(this, args);
                strategy.ConflictingMaterial += (sender, args) => ConflictingMaterial?.Invoke(this, args);

                progress?.Report("Processing file...");

                loadedAntenna = ((ILoadStrategy)strategy).Load(filePath);

            }, cancellationToken);

            // The assignment happens after the await, outside the background task, so
            // AntennaChanged is raised on the caller's context rather than on the worker thread.
            Antenna = loadedAntenna!;

            // Apply license restriction
            while (!isLicensed && Antenna.Boom.Elements.Count > 3)
            {
                Antenna.Boom.WithoutElement(Antenna.Boom.Elements[3]);
            }

            progress?.Report("Complete");
            return Antenna;
        }

        #endregion Public Methods

        #region Private Methods

        private static double DetermineFileFormat(string[] fileContents)
        {
            const string fileFormatHeader = "BridaVo RalsaLio Tubing File, Format Version ";
            // The header may appear on any line. The text after the header is the version: "2.0"
            // parses to 2. No header, or nothing after it, means 0, which is the legacy format.
            int index = Array.FindIndex(fileContents, t => t.Contains(fileFormatHeader, StringComparison.InvariantCultureIgnoreCase));
            if (index > -1)
            {
                string fileFormat = fileContents[index].Replace(fileFormatHeader, string.Empty);
                if (string.IsNullOrEmpty(fileFormat))
                {
                    return 0;
                }
                else
                {
                    return double.Parse(fileFormat, NumberStyles.Number | NumberStyles.AllowExponent, CultureInfo.InvariantCulture);
                }
            }
            return 0;
        }

        #region RALDEVAN Library
        private static Part GetPart(string input)
        {
            string sku = GetValueFromMessage(input, "SKU");
            string url = GetValueFromMessage(input, "DETAILURL");
            string price = GetValueFromMessage(input, "PPL");
            string length = GetValueFromMessage(input, "UL");
            string notes = GetValueFromMessage(input, "NOTES");

            // Parse the SKU, URL, PPL, UL, and NOTES values
            string currentSku = !string.IsNullOrEmpty(sku)
                    ? sku
                    : string.Empty;
            string currentURL = !string.IsNullOrEmpty(url)
                    ? url
                    : string.Empty;
            // A missing PPL defaults to a price of 0.1, and a missing UL defaults to a zero
            // length.
            decimal currentPrice = !string.IsNullOrEmpty(price)
                    ? decimal.Parse(price, CultureInfo.InvariantCulture)
                    : 0.1M;
            Length currentLength = !string.IsNullOrEmpty(length)
                    ? Length.Parse(length, CultureInfo.InvariantCulture)
                    : Length.FromFeet(0.0);
            string currentNotes = !string.IsNullOrEmpty(notes)
                    ? notes
                    : string.Empty;

            // Create a new UnitCost struct and return it
            var currentUnitCost = new UnitCost(currentPrice, currentLength);
            return new(currentSku, currentURL, currentUnitCost, currentNotes);
        }

        private static async Task<IEnumerable<string>> GetRALDEVANSkus(CancellationToken cancellationToken)
        {
            UriBuilder uriBuilder = new(CatalogServiceAddress)
            {
                Path = "/api/rest/v1/api/YOUR-API-KEY",
                Query = "sku=all"
            };
            try
            {
                // An error status throws from EnsureSuccessStatusCode, and the exception passes
                // out of the import.
                HttpResponseMessage httpResponseMessage = await Client.GetAsync(uriBuilder.Uri, cancellationToken).ConfigureAwait(false);
                httpResponseMessage.EnsureSuccessStatusCode();

                XDocument document = XDocument.Parse(await httpResponseMessage.Content.ReadAsStringAsync(cancellationToken));
                // Each "sku" child of the root gives one SKU string. A response without a root
                // element throws.
                return from element in document.Root!.Elements("sku")
                       select element.Value;
            }
            catch (HttpRequestException)
            {
                throw;
            }
        }

        private static async Task<RALDEVANItem> GetRALDEVANItem(string sku, CancellationToken cancellationToken)
        {
            UriBuilder uriBuilder = new(CatalogServiceAddress)
            {
                Path = "/api/rest/v1/api/YOUR-API-KEY",
                Query = $"sku={sku}"
            };
            try
            {
                HttpResponseMessage httpResponseMessage = await Client.GetAsync(uriBuilder.Uri, cancellationToken).ConfigureAwait(false);
                httpResponseMessage.EnsureSuccessStatusCode();

                string responseString = await httpResponseMessage.Content.ReadAsStringAsync(cancellationToken);
                var serializer = new XmlSerializer(typeof(RALDEVANItem));
                // The response is deserialized as an "item" element into RALDEVANItem.
                using var reader = XmlReader.Create(new MemoryStream(Encoding.UTF8.GetBytes(responseString)));
                return (RALDEVANItem)serializer.Deserialize(reader)!;
            }
            catch (HttpRequestException)
            {
                throw;
            }
        }
        #endregion RALDEVAN Library
        #region File IO

        private void LoadMaterialsAndTubingLegacy(string filename, string[] fileContents)
        {

            string? currentString = string.Empty;
            char[] removeElements = ['[', ']', ' '];

            using StreamReader sr = new(filename);
            currentString = sr.ReadLine();
            while (currentString != null && currentString.StartsWith("[", StringComparison.OrdinalIgnoreCase))
            {
                // Collapse runty spaces into a single space
                currentString = Regex.Replace(currentString, @"\s+", " ");
                // Turning "][" into "]|[" lets a single split separate the bracket groups. For
                // example, "[6061-T6][English][D=0.0975;S=40000]" gives three components: name,
                // unit system and values.
                currentString = currentString.Replace("][", "]|[");
                string[] components = currentString.Split('|');
                string currentName = components[0].Trim(removeElements);
                Density currentDensity = Density.Zero.ToUnit(DensityUnit.PoundPerCubicInch);
                Pressure currentYield = Pressure.Zero.ToUnit(PressureUnit.PoundForcePerSquareInch);
                // Legacy material lines carry no modulus, so every legacy material gets 10,000
                // ksi.
                Pressure currentMod = Pressure.FromKilopoundsForcePerSquareInch(10000);
                // Any unit field other than "English" counts as metric. A missing unit field
                // throws on components[1].
                Enumerations.MeasurementSystem currentUnit = components[1].Trim(removeElements).Equals(Enumerations.MeasurementSystem.English.ToString(), StringComparison.InvariantCultureIgnoreCase)
                    ? Enumerations.MeasurementSystem.English
                    : Enumerations.MeasurementSystem.Metric;

                // Parse the density
                string densityString = GetValueFromMessage(components[2], "D");
                // A bare number is read in the file's unit system: lb/in³ for English, kg/m³ for
                // metric. Text with a unit, such as "2700 kg/m3", is parsed by UnitsNet instead.
                currentDensity = double.TryParse(densityString, System.Globalization.NumberStyles.Number, CultureInfo.InvariantCulture, out double value)
                    ? (currentUnit == Enumerations.MeasurementSystem.English)
                        ? Density.FromPoundsPerCubicInch(value)
                        : Density.FromKilogramsPerCubicMeter(value)
                    : Density.Parse(densityString, CultureInfo.InvariantCulture);

                // Parse the yield strength
                string yieldString = GetValueFromMessage(components[2], "S");
                value = 0;
                currentYield = double.TryParse(yieldString, System.Globalization.NumberStyles.Number, CultureInfo.InvariantCulture, out value)
                    ? (currentUnit == Enumerations.MeasurementSystem.English)
                        ? Pressure.FromPoundsForcePerSquareInch(value)
                        : Pressure.FromMegapascals(value)
                    : Pressure.Parse(yieldString, CultureInfo.InvariantCulture);

                Material currentMaterial = new(currentName, currentDensity, currentYield, currentMod);
                // The stored material is looked up by name after the add, so tubes are linked to
                // the repository's instance. That may be an existing entry that differs in values
                // from the one read from the file.
                AddMaterial(currentMaterial, MissingMaterialAction.AddNewMaterial);
                Material? material = Materials.FirstOrDefault(m => m.Name.Equals(currentMaterial.Name, StringComparison.OrdinalIgnoreCase));

                currentString = sr.ReadLine();
                // Within a legacy material block, each non-empty line is a tube. The first empty
                // line ends the block.
                while (!string.IsNullOrEmpty(currentString))
                {
                    string shapeString = GetValueFromMessage(currentString, "SHAPE");
                    string diameterString = GetValueFromMessage(currentString, "OD");
                    string xString = GetValueFromMessage(currentString, "X");
                    string yString = GetValueFromMessage(currentString, "Y");
                    string wallThicknessString = GetValueFromMessage(currentString, "T");
                    string lengthString = GetValueFromMessage(currentString, "UL");
                    string priceString = GetValueFromMessage(currentString, "PPF");
                    string notesString = GetValueFromMessage(currentString, "NOTES");

                    // Parse the shape and extent and skip writing it to the file if it's null or invalid
                    Shape currentShape = Shape.Round;
                    Length currentDiameter = Length.FromInches(0);
                    Length currentXExtent = Length.FromInches(0);
                    Length currentYExtent = Length.FromInches(0);
                    Length currentRadialThickness = Length.FromInches(0);
                    Length currentLength = Length.FromFeet(0);
                    decimal currentCostPerFoot = .1M;
                    string notes = notesString;

                    // A missing SHAPE defaults to Round. An unknown name throws rather than
                    // guessing a shape.
                    if (!string.IsNullOrEmpty(shapeString) && !SmartEnum<Shape>.TryFromName(shapeString, out currentShape))
                    {
                        throw new ArgumentException("Invalid shape");
                    }

                    // For extents:
                    // if the shape doesn't have a variable x and y extent, then we just want to specify x extent (X, but stored flat as OD)
                    // Otherwise we are a tapered shape, and we want to specify x and y with X and Y.


                    value = 0;
                    if (!string.IsNullOrEmpty(diameterString))
                    {
                        // A bare number means inches for English or millimetres for metric, for
                        // the diameter, the extents and the thickness alike.
                        currentDiameter = double.TryParse(diameterString, System.Globalization.NumberStyles.Number, CultureInfo.InvariantCulture, out value)
                            ? (currentUnit == Enumerations.MeasurementSystem.English)
                                ? Length.FromInches(value)
                                : Length.FromMillimeters(value)
                            : Length.Parse(diameterString, CultureInfo.InvariantCulture);
                    }
                    // Symmetrical shapes use OD for both extents. X and Y are read only when OD is
                    // missing, zero or the shape is not symmetrical.
                    if (currentShape.IsSymmetrical() && currentDiameter > Length.Zero)
                    {
                        currentXExtent = currentDiameter;
                        currentYExtent = currentDiameter;
                    }
                    else
                    {
                        value = 0;
                        if (!string.IsNullOrEmpty(xString))
                        {
                            currentXExtent = double.TryParse(xString, System.Globalization.NumberStyles.Number, CultureInfo.InvariantCulture, out value)
                                ? (currentUnit == Enumerations.MeasurementSystem.English)
                                    ? Length.FromInches(value)
                                    : Length.FromMillimeters(value)
                                : Length.Parse(xString, CultureInfo.InvariantCulture);
                        }

                        value = 0;
                        if (!string.IsNullOrEmpty(yString))
                        {
                            currentYExtent = double.TryParse(yString, System.Globalization.NumberStyles.Number, CultureInfo.InvariantCulture, out value)
                                ? (currentUnit == Enumerations.MeasurementSystem.English)
                                    ? Length.FromInches(value)
                                    : Length.FromMillimeters(value)
                                : Length.Parse(yString, CultureInfo.InvariantCulture);
                        }
                    }

                    value = 0;
                    if (!string.IsNullOrEmpty(wallThicknessString))
                    {
                        currentRadialThickness = double.TryParse(wallThicknessString, System.Globalization.NumberStyles.Number, CultureInfo.InvariantCulture, out value)
                            ? (currentUnit == Enumerations.MeasurementSystem.English)
                                ? Length.FromInches(value)
                                : Length.FromMillimeters(value)
                            : Length.Parse(wallThicknessString, CultureInfo.InvariantCulture);
                    }

                    value = 0;
                    if (!string.IsNullOrEmpty(lengthString))
                    {
                        // A bare unit length is in feet for English or metres for metric, while
                        // the cross-section dimensions use inches or millimetres.
                        currentLength = double.TryParse(lengthString, System.Globalization.NumberStyles.Number, CultureInfo.InvariantCulture, out value)
                            ? (currentUnit == Enumerations.MeasurementSystem.English)
                                ? Length.FromFeet(value)
                                : Length.FromMeters(value)
                            : Length.Parse(lengthString, CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        // A tube with no UL is priced per 1 foot.
                        currentLength = Length.FromFeet(1);
                    }

                    if (!string.IsNullOrEmpty(priceString))
                    {
                        currentCostPerFoot = decimal.Parse(priceString, CultureInfo.InvariantCulture);
                    }
                    // Legacy parts have no SKU or URL; their notes are read from NOTES.
                    Part part = new(new UnitCost(currentCostPerFoot, currentLength), notes);

                    Tube currentTube = TubeFactory.Create(currentShape, material!, currentXExtent, currentYExtent, currentRadialThickness);
                    AddTube(currentTube, MissingTubeAction.AddNewTube);
                    // The part is attached to the instance stored in Tubes, not to currentTube, so
                    // it is included in the next save.
                    _ = Tubes.Where(tube => tube.Equals(currentTube)).First().WithPart(part);
                    currentString = sr.ReadLine();
                }
                currentString = sr.ReadLine();
            }
        }

        private void LoadMaterialsAndTubingV2(string filename, string[] fileContents)
        {
            const string fileFormatHeader = "BridaVo RalsaLio Tubing File, Format Version ";
            string? currentString = string.Empty;
            char[] removeElements = ['[', ']', ' '];
            using StreamReader sr = new(filename);
            {
                currentString = sr.ReadLine();
                // A V2 file starts with the header and then a blank line, which is how
                // SaveMaterialsAndTubing writes it. Skipping both leaves currentString on the
                // first material line.
                if (currentString!.StartsWith(fileFormatHeader, StringComparison.InvariantCultureIgnoreCase))
                {
                    currentString = sr.ReadLine();
                    currentString = sr.ReadLine();
                }
                while (currentString != null && currentString.StartsWith("[", StringComparison.OrdinalIgnoreCase))
                {
                    // Collapse runty spaces into a single space
                    currentString = Regex.Replace(currentString, @"\s+", " ");
                    currentString = currentString.Replace("][", "]|[");
                    string[] components = currentString.Split('|');

                    // V2 values carry their units, for example "D=0.09750 lb/in³", so they are
                    // parsed with UnitsNet and not by unit system. A missing key gives an empty
                    // string, and Parse throws.
                    string densityString = GetValueFromMessage(components[1], "D");
                    string yieldString = GetValueFromMessage(components[1], "YS");
                    string modString = GetValueFromMessage(components[1], "M");

                    string currentName = components[0].Trim(removeElements);
                    Density currentDensity = Density.Zero.ToUnit(DensityUnit.PoundPerCubicInch);
                    Pressure currentYield = Pressure.Zero.ToUnit(PressureUnit.PoundForcePerSquareInch);
                    Pressure currentMod = Pressure.Zero.ToUnit(PressureUnit.KilopoundForcePerSquareInch);
                    currentDensity = Density.Parse(densityString, CultureInfo.InvariantCulture);
                    currentYield = Pressure.Parse(yieldString, CultureInfo.InvariantCulture);
                    currentMod = Pressure.Parse(modString, CultureInfo.InvariantCulture);

                    Material currentMaterial = new(currentName, currentDensity, currentYield, currentMod);
                    // AddNewMaterial adds unknown materials without raising MissingMaterial. A
                    // name that already exists with different values still raises
                    // ConflictingMaterial.
                    AddMaterial(currentMaterial, MissingMaterialAction.AddNewMaterial);
                    Material? material = Materials.FirstOrDefault(m => m.Name.Equals(currentMaterial.Name, StringComparison.OrdinalIgnoreCase));

                    currentString = sr.ReadLine();
                    // Tube lines continue until a blank or whitespace-only line, which ends the
                    // material block.
                    while (!string.IsNullOrWhiteSpace(currentString))
                    {
                        string shapeString = GetValueFromMessage(currentString, "SHAPE");
                        string xString = GetValueFromMessage(currentString, "X");
                        string yString = GetValueFromMessage(currentString, "Y");
                        string wallThicknessString = GetValueFromMessage(currentString, "T");

                        Shape currentShape = Shape.Round;
                        Length currentXExtent = Length.FromInches(0);
                        Length currentYExtent = Length.FromInches(0);
                        Length currentRadialThickness = Length.FromInches(0);

                        if (!string.IsNullOrEmpty(shapeString) && !SmartEnum<Shape>.TryFromName(shapeString, out currentShape))
                        {
                            throw new ArgumentException("Invalid shape");
                        }

                        currentXExtent = Length.Parse(xString, CultureInfo.InvariantCulture);
                        currentYExtent = Length.Parse(yString, CultureInfo.InvariantCulture);
                        currentRadialThickness = Length.Parse(wallThicknessString, CultureInfo.InvariantCulture);
                        Tube currentTube = TubeFactory.Create(currentShape, material!, currentXExtent, currentYExtent, currentRadialThickness);

                        // AddNewTube adds unknown tubes without raising MissingTube. Zero extents
                        // or thickness throw in AddTube.
                        AddTube(currentTube, MissingTubeAction.AddNewTube);

                        currentString = sr.ReadLine();
                        // Parts are attached to the stored tube instance found by Equals, not to
                        // currentTube.
                        Tube? tube = Tubes.FirstOrDefault(t => t.Equals(currentTube));
                        // Part lines follow their tube line and are written indented with four
                        // spaces. TrimStart lets them match either way.
                        while (!string.IsNullOrEmpty(currentString) && currentString.TrimStart().StartsWith("Part=["))
                        {
                            Part part = GetPart(currentString);
                            tube!.WithPart(part);
                            currentString = sr.ReadLine();
                        }
                    }
                    currentString = sr.ReadLine();
                }
            }
        }

        private void SaveMaterialsAndTubing(string filename)
        {
            // Make sure we are licensed before trying to save to the file
            if (!IsLicensed || isLoadingTubingFile)
            {
                return;
            }

            if (!string.IsNullOrEmpty(filename))
            {
                using (StreamWriter sw = new(filename))
                {
                    // Four spaces separate the fields written on one line and indent each part.
                    string padding = string.Empty.PadRight(4);
                    // This header is the text DetermineFileFormat looks for. Changing it makes
                    // saved files load as legacy.
                    sw.WriteLine("BridaVo RalsaLio Tubing File, Format Version 2.0", CultureInfo.InvariantCulture);
                    sw.WriteLine();
                    // Group tubes by material
                    var OrderedMaterials = Materials.Distinct()
                        .OrderBy(x => x.Name)
                        .ThenBy(x => x.Density)
                        .ThenBy(x => x.YieldStrength)
                        .ThenBy(x => x.ModulusOfElasticity);
                    foreach (Material material in OrderedMaterials)
                    {
                        // A material line looks like "[6061-T6][D=0.09750 lb/in³;    YS=40000 psi;
                        // M=10000000 psi;]", with units included so the V2 reader can parse them.
                        sw.WriteLine($"[{material.Name}][" +
                                              $"D={material.Density.ToString("F5", CultureInfo.InvariantCulture)};{padding}" +
                                              $"YS={material.YieldStrength.ToString("F0", CultureInfo.InvariantCulture)};{padding}" +
                                              $"M={material.ModulusOfElasticity.ToString("F0", CultureInfo.InvariantCulture)};" +
                                              $"]");

                        // Tubes are written under the material they match by Equals. A tube whose
                        // material matches no entry in Materials is not written.
                        var OrderedTubes = Tubes.Where(tube => tube.Material.Equals(material))
                            .OrderBy(x => x.DimensionX)
                            .ThenBy(x => x.DimensionY)
                            .ThenBy(x => x.Thickness)
                            .ThenBy(x => x.Shape);

                        // Group variations of tubes by their X dimension (Tubes)
                        foreach (Tube tube in OrderedTubes)
                        {
                            // A tube line writes X, Y and thickness with five decimals and then
                            // the shape name, which TryFromName reads back.
                            sw.WriteLine($"X={tube.DimensionX.ToString("F5", CultureInfo.InvariantCulture)};{padding}" +
                                                  $"Y={tube.DimensionY.ToString("F5", CultureInfo.InvariantCulture)};{padding}" +
                                                  $"T={tube.Thickness.ToString("F5", CultureInfo.InvariantCulture)};{padding}" +
                                                  $"SHAPE={tube.Shape};");
                            foreach (Part part in tube.GetAllParts())
                            {
                                // Empty parts are not written.
                                if (!part.Equals(Part.Empty))
                                {
                                    // Prices are written with two decimals, so finer amounts are
                                    // rounded when saved.
                                    sw.WriteLine($"{padding}Part=[SKU={part.Sku};{padding}" +
                                                          $"PPL={part.CostPerUnit.Cost.ToString("F2", CultureInfo.InvariantCulture)};{padding}" +
                                                          $"UL={part.CostPerUnit.UnitLength.ToString("F5", CultureInfo.InvariantCulture)};{padding}" +
                                                          $"DETAILURL={part.PartDetailURL};{padding}" +
                                                          $"NOTES={part.Notes};]");
                                }
                            }
                        }
                        // The blank line written after each material block is what ends that block
                        // when the file is read back.
                        sw.WriteLine(string.Empty);
                    }
                }
            }
        }

        private void AddRALDEVANItem(RALDEVANItem item)
        {
            // Items with neither an alloy nor a fiberglass SKU are ignored.
            if (item.IsValid)
            {
                Tube newItem = item.ToTube();
                // The material is added or matched by name first, and the tube is then pointed at
                // the stored instance. Tube equality and file grouping then use the same object.
                AddMaterial(newItem.Material, MissingMaterialAction.AddNewMaterial);
                Material? material = Materials.FirstOrDefault(m => m.Name.Equals(newItem.Material.Name, StringComparison.OrdinalIgnoreCase));
                // An alloy without known values is kept out of the catalog, and its tube with it.
                if (material == null)
                {
                    return;
                }
                newItem.WithMaterial(material!);

                IEnumerable<Tube> matches = Tubes.Where(tube => tube.Equals(newItem));
                if (!matches.Any())
                {
                    AddTube(newItem, MissingTubeAction.AddNewTube);
                }
                else
                {
                    // A catalog entry for a tube already present only adds its one part, so
                    // several SKUs of one size collect under a single tube.
                    matches.First().WithPart(newItem.GetAllParts()[0]);
                }
            }
        }
        #endregion File IO
        #region Licensing
        private bool ValidateLicense()
        {
            // Initialize a flag to track if the license is valid
            bool isValid = false;

            // Define the public key
            KeyByteSet[] publicKeyModulus =
            [
                new (2, 0, 0, 0),
                new (5, 0, 0, 0),
                new (6, 0, 0, 0)
            ];

            // Create a KeyVerify.KeyCheck object
            KeyCheck keyClass = new();
            // Define the license file path
            string liceDir = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "RalsaLio",
                "license.lic");
            // Without a license file, licenseInfo keeps its unlicensed value and saving stays
            // disabled.
            if (!File.Exists(liceDir))
            {
                return isValid;
            }

            // Read the license file
            string key = string.Empty;
            string email = string.Empty;
            string signature = string.Empty;

            try
            {
                string[] contents = File.ReadAllLines(liceDir);
                // The license file is read as three lines in this order: key, email, signature.
                // Only the signature and the email are kept in licenseInfo.
                key = contents[0];
                email = contents[1];
                signature = contents[2];
                licenseInfo = new(signature, email, false);
            }
            catch (SecurityException)
            {
                throw;
            }

            // Check if the checksum is correct
            if (keyClass.CheckKeyChecksum(signature, 12))
            {
                string[] validationEmail = ["7B75707C"];
                // Check if the key is valid (return parameter denotes a valid key)
                isValid = keyClass.CheckKey(signature, publicKeyModulus, 12, validationEmail) == LicenseKeyResult.LicenseKeyOK;
            }
            // IsLicensed and License read licenseInfo, while Load and LoadAsync read the
            // isLicensed field. Both are refreshed from the same result whenever ValidateLicense
            // runs.
            licenseInfo = new(signature, email, isValid);
            return isValid;
        }

        #endregion Licensing

        #region IMaterialTubeRepository
        ConcurrentObservableCollection<Material> IMaterialTubeRepository.Materials => materials;

        ConcurrentObservableCollection<Tube> IMaterialTubeRepository.Tubes => tubes;
        #endregion IMaterialTubeRepository

        private void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            // The antenna is disposed only on an explicit Dispose call, never from the finalizer
            // path.
            if (disposing)
            {
                antenna?.Dispose();
            }

            disposed = true;
        }

        #endregion Private Methods

        [XmlRoot("item")]
        public sealed class RALDEVANItem
        {
            /// <summary>
            /// This method returns the part SKU for the item.
            /// </summary>
            public string SKU => Link!.Split('?')[0].Replace("https://www.bridavo.com/cart/add/", string.Empty).Replace("cart/add", "parts");

            /// <summary>
            /// This method determines if the tubing is Fiberglass, based on the SKU.
            /// </summary>
            public bool IsFiberglass => SKU.Contains("RALDEVAN-FT");

            [XmlElement("price")]
            public string? Price { get; set; }

            [XmlElement("link")]
            public string? Link { get; set; }

            [XmlElement("Tubing_Outside_Diameter")]
            public string? TubingOutsideDiameter { get; set; }

            [XmlElement("Tubing_Length_ft.")]
            public string? TubingLengthFt { get; set; }

            [XmlElement("Tubing_Length_in.")]
            public string? TubingLengthIn { get; set; }

            [XmlElement("Tubing_Wall_Thickness_in.")]
            public string? TubingWallThicknessIn { get; set; }

            [XmlElement("Tubing_End_Type")]
            public string? TubingEndType { get; set; }

            [XmlElement("Aluminum_Tubing_Alloy")]
            public string? AluminumTubingAlloy { get; set; }

            [XmlElement("Tubing_Weight")]
            public string? TubingWeight { get; set; }

            [XmlElement("Quantity")]
            public string? Quantity { get; set; }

            [XmlElement("comment")]
            public string? Comment { get; set; }

            /// <summary>
            /// Items are imported only if they name an aluminium alloy or have a fiberglass SKU.
            /// </summary>
            public bool IsValid => !string.IsNullOrEmpty(AluminumTubingAlloy) || IsFiberglass;

            /// <summary>
            /// Converts the current RALDEVANItem to a Tube object instance.
            /// </summary>
            public Tube ToTube()
            {
                // Fiberglass items use the fixed name "Fiberglass", so the lookups below find its
                // values.
                string materialName = IsFiberglass ? "Fiberglass" : AluminumTubingAlloy!;
                Density densityToConvert = LookupDensity(materialName);
                Pressure yieldStrengthToConvert = LookupYieldStrength(materialName);
                Pressure modulusOfElasticityToConvert = LookupModulusOfElasticity(materialName);
                Material material = new(materialName, densityToConvert, yieldStrengthToConvert, modulusOfElasticityToConvert);
                Length dimensionX = Length.FromInches(0);
                Length dimensionY = Length.FromInches(0);
                Length radialThickness = Length.FromInches(0);
                decimal cost = 0.1M;
                Length length = Length.FromInches(0);
                try
                {
                    // Both extents come from the one outside diameter, because catalog tubing is
                    // round. For example, "1.25" becomes "1.25 in".
                    dimensionX = Length.Parse(NormalizeInput(TubingOutsideDiameter!, "in"), CultureInfo.InvariantCulture);
                    dimensionY = Length.Parse(NormalizeInput(TubingOutsideDiameter!, "in"), CultureInfo.InvariantCulture);
                    radialThickness = Length.Parse(NormalizeInput(TubingWallThicknessIn!, "in"), CultureInfo.InvariantCulture);
                    // The price is parsed as en-US currency, so "$12.50" gives 12.50 whatever the
                    // machine's culture.
                    cost = decimal.Parse(Price!, System.Globalization.NumberStyles.Currency, new CultureInfo("en-US"));
                    length = Length.Parse(NormalizeInput(TubingLengthIn!, "in"), CultureInfo.InvariantCulture);
                }
                catch (Exception ex)
                {
                    // Any parse failure is rethrown with the SKU in the message, so a bad item can
                    // be identified.
                    throw new SerializationException($"{Resources.ThereWasAProblemRetrievingTheTube} {SKU} - {ex.Message}");
                }

                // Create a new Part object with the specified properties
                string sku = SKU;
                string url = Link!.Split('?')[0].Replace("cart/add", "parts");
                // Notes combine the end type, quantity, comment and the full link.
                string notes = $"{TubingEndType}, {Quantity}, {Comment}, {Link}";
                UnitCost unitCost = new(cost, length);
                return TubeFactory.Create(Shape.Round, material, dimensionX, dimensionY, radialThickness)
                    .WithPart(new(sku, url, unitCost, notes));
            }

            /// <summary>
            /// Normalizes the input value by ensuring it ends with the specified unit suffix.
            /// </summary>
            /// <remarks>This method removes any trailing periods from the input and ensures the suffix's
            /// trailing period is also removed. If the input does   not end with the specified suffix, the suffix is
            /// appended to the input string with proper spacing.</remarks>
            /// <param name="input">The input string to normalize. Cannot be <see langword="null"/> or empty.</param>
            /// <param name="suffix">The unit suffix to ensure is appended to the input, such as "px", "cm", or "kg". Cannot be <see
            /// langword="null"/> or empty. </param>
            /// <returns>A normalized string  where the input ends with the specified unit suffix,  separated by a space if
            /// necessary.</returns>
            public static string NormalizeInput(string input, string suffix)
            {
                // Periods are trimmed from both ends. "0.058." becomes "0.058" and then "0.058
                // in".
                string normalizedInput = input.Trim('.');
                string normalizedSuffix = suffix.Trim('.');
                // The suffix is added only when the input does not already end with it, so "2 in"
                // stays as it is.
                if (!string.IsNullOrEmpty(suffix) && !normalizedInput.EndsWith(normalizedSuffix))
                {
                    normalizedInput += " " + normalizedSuffix;
                }
                return normalizedInput;
            }

            /// <summary>
            /// This method retrieves the associated modulus of elasticity of the material specified in <paramref name="materialType"/>.
            /// </summary>
            /// <param name="materialType"></param>
            /// <returns></returns>
            private static Pressure LookupModulusOfElasticity(string materialType)
            {
                Pressure mod = Pressure.FromPoundsForcePerSquareInch(0);
                // Alloys not listed get zero here. AddMaterial's positive-value check then keeps
                // such a material out of the catalog.
                switch (materialType)
                {
                    case "3003-H14":
                    case "6061-T6":
                    case "6061-T651":
                    case "6061-T8":
                    case "6063-T832":
                        // All listed aluminium alloys share 10,000,000 psi.
                        mod = Pressure.FromPoundsForcePerSquareInch(10_000_000);
                        break;

                    case "Fiberglass":
                        mod = Pressure.FromPoundsForcePerSquareInch(2_500_000);
                        break;

                    default:
                        break;
                }
                return mod;
            }

            /// <summary>
            /// This method retrieves the associated yield strength of the material specified in <paramref name="materialType"/>.
            /// </summary>
            /// <param name="materialType"></param>
            /// <returns></returns>
            private static Pressure LookupYieldStrength(string materialType)
            {
                Pressure yield = Pressure.FromPoundsForcePerSquareInch(0);
                switch (materialType)
                {
                    case "3003-H14":
                        yield = Pressure.FromPoundsForcePerSquareInch(21_000);
                        break;

                    case "6061-T6":
                    case "6061-T651":
                    case "6061-T8":
                        yield = Pressure.FromPoundsForcePerSquareInch(40_000);
                        break;

                    case "6063-T832":
                        yield = Pressure.FromPoundsForcePerSquareInch(39_000);
                        break;

                    case "Fiberglass":
                        yield = Pressure.FromPoundsForcePerSquareInch(30_000);
                        break;

                    default:
                        break;
                }
                return yield;
            }

            /// <summary>
            /// This method retrieves the associated density of the material specified in <paramref name="materialType"/>.
            /// </summary>
            /// <param name="materialType"></param>
            /// <returns></returns>
            private static Density LookupDensity(string materialType)
            {
                // Alloys not listed get zero density, which also fails AddMaterial's check.
                Density density = Density.FromPoundsPerCubicInch(0);
                switch (materialType)
                {
                    case "3003-H14":
                        density = Density.FromPoundsPerCubicInch(0.0986);
                        break;

                    case "6063-T832":
                    case "6061-T6":
                    case "6061-T651":
                    case "6061-T8":
                        density = Density.FromPoundsPerCubicInch(0.0975);
                        break;

                    case "Fiberglass":
                        density = Density.FromPoundsPerCubicInch(0.0656);
                        break;

                    default:
                        break;
                }
                return density;
            }
        }
    }
}
