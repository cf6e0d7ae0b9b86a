using CommunityToolkit.Mvvm.DependencyInjection;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using MRULib;
using MRULib.MRU;
using MRULib.MRU.Interfaces;
using MvvmDialogs;
using MvvmDialogs.FrameworkDialogs.OpenFile;
using MvvmDialogs.FrameworkDialogs.SaveFile;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Velopack;
using RalsaLio.Messages;
using RalsaLio.Properties;
using RalsaLio.Views;
using Settings = RalsaLio.Properties.Settings;
using FenneMex.Models;
using FenneMex.Services;
using FenneMex.Services.Files;

namespace RalsaLio.ViewModels
{
    /// <summary>
    /// Interaction logic for the MainWindow component.
    /// </summary>
    public class MainWindowViewModel : YMViewModelBase
    {
        #region Dialog Result Enum
        public enum DialogResult
        {
            None = 0, OK = 1, Cancel = 2, Abort = 3, Retry = 4, Ignore = 5, Yes = 6, No = 7, TryAgain = 10, Continue = 11
        }
        #endregion
        #region Fields
        private readonly IDialogService dialogService;
        private readonly App app = (App)Application.Current;
        private string currentFile;
        private IMRUListViewModel mruFileList;
        private ICommand navigateUriCommand;
        private ICommand removeItemCommand;
        private ICommand pinItemCommand;
        private ICommand unPinItemCommand;
        private ICommand movePinnedMruItemUPCommand;
        private ICommand movePinnedMruItemDownCommand;
        private bool isLoading;
        private string loadingMessage;
        private double loadingProgress;
        private bool isLoadingIndeterminate;
        #endregion
        #region Update Manager

        private static readonly string UpdateLocation = "https://updates.example/updates";

        // The Update Manager checks the online repo for updates, applies updates, and triggers calls to restart the application
        // Source: https://docs.velopack.io/integrating/net
        // https://docs.velopack.io/reference/csharp/Velopack/UpdateManager
        private readonly UpdateManager updateManager = new(UpdateLocation);
        #endregion
        #region Constructor

        public MainWindowViewModel(IDialogService dialogService)
        {
            this.dialogService = dialogService;

            // The MRU list must exist before anything can bind to MRUFileList or call UpdateMRU,
            // and the file events must be wired up before any load.
            PopulateMRU();
            InitializeCommands();
            InitializeMessenger();
            InitializeFileLoadingEvents();

            // initiate application with a new antenna
            Messenger.Send(new ChangeAntennaMessage(Antenna));

            // Add event handlers
            app.MainWindow.Closing += OnClosing;
            // The update check and the startup-file open wait until the window has loaded, so
            // their dialogs have a visible owner.
            app.MainWindow.Loaded += OnLoaded;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the application license message
        /// </summary>
        public string Message
        {
            get
            {
                var message = IsLicensed ? $"Application is licensed to {AntennaDataService.License.LicensedUser}" : "Unlicensed";
                // The license state is read fresh on every get, so the binding shows a change only
                // after OnPropertyChanged(nameof(Message)) is raised, as OnOpenLicenseFile does.
                return message ?? "";
            }
        }
        public string CurrentFile
        {
            get => currentFile;
            set
            {
                currentFile = value;
                OnPropertyChanged(nameof(CurrentFile));
                OnPropertyChanged(nameof(WindowTitle));
            }
        }
        /// <summary>
        /// Returns the YM Window Title (Incl. Current File)
        /// </summary>
        public string WindowTitle
        {
            get
            {
                if (!string.IsNullOrEmpty(CurrentFile))
                    return (CurrentFile.Length > 0 ? CurrentFile : string.Empty) + (HasChangedData ? "*" : string.Empty) + " - RalsaLio";
                return "RalsaLio" + (HasChangedData ? "*" : string.Empty);
            }
        }
        /// <summary>
        /// Gets the YM Window Width from the Settings File
        /// </summary>
        public double WindowWidth
        {
            get => Settings.Default.YMWindowSize.Width;
        }
        /// <summary>
        /// Gets the YM Window Height from the Settings File
        /// </summary>
        public double WindowHeight
        {
            get => Settings.Default.YMWindowSize.Height;
        }
        /// <summary>
        /// Gets the MRU File List
        /// </summary>
        public IMRUListViewModel MRUFileList => mruFileList;
        #endregion
        #region Commands
        public RelayCommand DisplayAboutCommand { get; set; }
        public RelayCommand CheckForUpdatesCommand { get; set; }
        public RelayCommand DisplayOptionsCommand { get; set; }
        public RelayCommand ExitCommand { get; set; }
        public RelayCommand NewFileCommand { get; set; }
        public RelayCommand OpenFileCommand { get; set; }
        public RelayCommand ImportFileCommand { get; set; }
        public RelayCommand SaveFileAsCommand { get; set; }
        public RelayCommand SaveFileCommand { get; set; }
        public RelayCommand ExportFileCommand { get; set; }
        public RelayCommand LicenseCommand { get; set; }
        /// <summary>
        /// Gets the Navigate to URI Command
        /// </summary>
        public ICommand NavigateUriCommand
        {
            get
            {
                return navigateUriCommand ??= new MRULib.MRU.ViewModels.Base.RelayCommand<object>(param =>
                {
                    if (param is string s)
                    {
                        if (!File.Exists(s))
                        {
                            HandleMissingMRUFile(s);
                            return;
                        }
                        try
                        {
                            OpenFile(s);
                        }
                        catch (Exception e)
                        {
                            // Any failure during the open is shown as a notification that includes
                            // the stack trace. A missing file is caught earlier and handled with a
                            // prompt instead of an exception.
                            Messenger.Send(new NotificationMessage(e.StackTrace + Environment.NewLine + e.Message));
                        }
                    }
                });
            }
        }
        /// <summary>
        /// Gets the RemoveItem Command
        /// </summary>
        public ICommand RemoveItemCommand
        {
            get
            {
                return removeItemCommand ??= new MRULib.MRU.ViewModels.Base.RelayCommand<object>(p =>
                {
                    // Delete entry e.g. instance of IMRUEntryViewModel (hence the cast)
                    MRUFileList.RemoveEntry(p as IMRUEntryViewModel);
                    // Save changes to MRU to File
                    SaveMRU();
                });
            }
        }
        /// <summary>
        /// Gets the PinItem Command
        /// </summary>
        public ICommand PinItemCommand
        {
            get
            {
                return pinItemCommand ??= new MRULib.MRU.ViewModels.Base.RelayCommand<object>(p =>
                {
                    // Pin Entry e.g. instance of IMRUEntryViewModel (hence the cast)
                    // true = Pin entry | false = unpin entry
                    MRUFileList.PinUnpinEntry(true, p as IMRUEntryViewModel);
                    // Save changes to MRU to File
                    SaveMRU();
                },
              p =>
              {
                  // can only pin items that are currently not pinned
                  IMRUEntryViewModel item = p as IMRUEntryViewModel;
                  // IsPinned is compared as a number: 0 means not pinned, and any other value
                  // means pinned.
                  return item != null && item.IsPinned == 0;
              });
            }
        }
        /// <summary>
        /// Gets the UnPinItem Command
        /// </summary>
        public ICommand UnPinItemCommand
        {
            get
            {
                return unPinItemCommand ??= new MRULib.MRU.ViewModels.Base.RelayCommand<object>(p =>
                {
                    // Unpin Entry e.g. instance of IMRUEntryViewModel (hence the cast)
                    // true = Pin entry | false = unpin entry
                    MRUFileList.PinUnpinEntry(false, p as IMRUEntryViewModel);
                    // Save changes to MRU to File
                    SaveMRU();
                },
              p =>
              {
                  // can only unpin items that are currently pinned
                  IMRUEntryViewModel item = p as IMRUEntryViewModel;
                  return item != null && item.IsPinned != 0;
              });
            }
        }
        /// <summary>
        /// Gets the MovePinnedMruItemUP Command
        /// </summary>
        public ICommand MovePinnedMruItemUPCommand
        {
            get
            {
                return movePinnedMruItemUPCommand ??= new MRULib.MRU.ViewModels.Base.RelayCommand<object>(p =>
                {
                    // Move Entry e.g. instance of IMRUEntryViewModel
                    MRUFileList.MovePinnedEntry(MRULib.MRU.Enums.MoveMRUItem.UP, p as IMRUEntryViewModel);
                    // Save changes to MRU to File
                    SaveMRU();
                },
              p =>
              {
                  // can only move pinned items UP
                  IMRUEntryViewModel item = p as IMRUEntryViewModel;
                  return item != null && item.IsPinned != 0;
              });
            }
        }
        /// <summary>
        /// Gets the MovePinnedMruItemDown Command
        /// </summary>
        public ICommand MovePinnedMruItemDownCommand
        {
            get
            {
                return movePinnedMruItemDownCommand ??= new MRULib.MRU.ViewModels.Base.RelayCommand<object>(p =>
                {
                    // Move Entry e.g. instance of IMRUEntryViewModel
                    MRUFileList.MovePinnedEntry(MRULib.MRU.Enums.MoveMRUItem.DOWN, p as IMRUEntryViewModel);
                    // Save changes to MRU to File
                    SaveMRU();
                },
              p =>
              {
                  // can only move pinned items DOWN
                  IMRUEntryViewModel item = p as IMRUEntryViewModel;
                  return item != null && item.IsPinned != 0;
              });
            }
        }
        #endregion

        #region  Properties
        /// <summary>True if a file is currently open</summary>
        private bool FileIsOpen
        {
            get
            {
                return !string.IsNullOrEmpty(CurrentFile);
            }
        }
        /// <summary>
        /// Gets / sets whether a loading operation is in progress
        /// </summary>
        public bool IsLoading
        {
            get => isLoading;
            set
            {
                isLoading = value;
                OnPropertyChanged(nameof(IsLoading));
            }
        }
        /// <summary>
        /// Gets / sets the loading message
        /// </summary>
        public string LoadingMessage
        {
            get => loadingMessage;
            set
            {
                loadingMessage = value;
                OnPropertyChanged(nameof(LoadingMessage));
            }
        }
        /// <summary>
        /// Gets / sets the loading progress
        /// </summary>
        public double LoadingProgress
        {
            get => loadingProgress;
            set
            {
                loadingProgress = value;
                OnPropertyChanged(nameof(LoadingProgress));
            }
        }
        /// <summary>
        /// Gets / sets whether the loading progress is indeterminate
        /// </summary>
        public bool IsLoadingIndeterminate
        {
            get => isLoadingIndeterminate;
            set
            {
                isLoadingIndeterminate = value;
                OnPropertyChanged(nameof(IsLoadingIndeterminate));
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Initializes the view commands
        /// </summary>
        protected void InitializeCommands()
        {
            ExitCommand = new RelayCommand(OnExit);
            NewFileCommand = new RelayCommand(OnNewFile, CanNewFile);
            ImportFileCommand = new RelayCommand(OnImportFile, CanImportFile);
            OpenFileCommand = new RelayCommand(OnOpenFile, CanOpenFile);
            SaveFileAsCommand = new RelayCommand(OnSaveFileAs, CanSaveFileAs);
            SaveFileCommand = new RelayCommand(OnSaveFile, CanSaveFile);
            ExportFileCommand = new RelayCommand(OnExportFile, CanExportFile);
            DisplayAboutCommand = new RelayCommand(OnDisplayAbout, CanDisplayAbout);
            CheckForUpdatesCommand = new RelayCommand(OnCheckForUpdates, CanCheckForUpdates);
            DisplayOptionsCommand = new RelayCommand(OnDisplayOptions, CanDisplayOptions);
            LicenseCommand = new RelayCommand(OnOpenLicenseFile, CanOpenLicenseFile);

        }
        /// <summary>
        /// Initializes the messenger and event handlers
        /// </summary>
        private void InitializeMessenger()
        {
            Messenger.Register<MainWindowViewModel, NotificationMessage>(this, (r, message) => r.ReceiveNotificationMessage(message));
            Messenger.Register<MainWindowViewModel, LoadingStateMessage>(this, (r, message) => r.ReceiveLoadingStateMessage(message));

        }
        /// <summary>
        /// Initializes the file loading events
        /// </summary>
        private void InitializeFileLoadingEvents()
        {
            // Subscribe to MissingMaterial events to handle prompting user when material is missing
            // Subscribe to MissingTube events to handle prompting user when tube is missing
            // Subscribe to ConflictingMaterial events to handle prompting user when material conflicts
            if (AntennaDataService is DataService<Antenna> ds)
            {
                // Weak handlers are used so the data service does not keep this view model alive.
                // The fallback branch uses strong subscriptions, which are never removed.
                WeakEventManager<DataService<Antenna>, MissingMaterialEventArgs>.AddHandler(
                    ds, nameof(DataService<Antenna>.MissingMaterial), OnMissingMaterial);
                WeakEventManager<DataService<Antenna>, MissingTubeEventArgs>.AddHandler(
                    ds, nameof(DataService<Antenna>.MissingTube), OnMissingTube);
                WeakEventManager<DataService<Antenna>, ConflictingMaterialEventArgs>.AddHandler(
                    ds, nameof(DataService<Antenna>.ConflictingMaterial), OnConflictingMaterial);
            }
            else
            {
                // Fallback if AntennaDataService is not a DataService<Antenna>
                AntennaDataService.MissingMaterial += OnMissingMaterial;
                AntennaDataService.MissingTube += OnMissingTube;
                AntennaDataService.ConflictingMaterial += OnConflictingMaterial;
            }
        }
        /// <summary>
        /// Checks the current state of commands and forces a requery if necessary
        /// </summary>
        private void CanExecute()
        {
            // Only the Save and Save As commands are requeried after a license import. Export also
            // depends on IsLicensed but is not refreshed here.
            SaveFileCommand.NotifyCanExecuteChanged();
            SaveFileAsCommand.NotifyCanExecuteChanged();
        }

        /// <summary>
        /// Shuts down the RalsaLio application
        /// </summary>
        private void OnExit()
        {
            // Close the application elegantly
            app.MainWindow.Close();
        }
        /// <summary>
        /// Determines whether the SaveFile command is enabled
        /// </summary>
        /// <returns>True if command is enabled</returns>
        private bool CanSaveFile()
        {
            return IsLicensed;
        }
        /// <summary>
        /// Save changes to file
        /// </summary>
        private void OnSaveFile()
        {
            // Fire out command canExecute here because this one can be "manually called"
            if (!CanSaveFile()) return;

            try
            {
                // Has CurrentFile been set (e.g. has a file previously been opened)
                if (FileIsOpen && CurrentFile.EndsWith(".stm"))
                {
                    // Save existing file for future processing (not part of the import/export processes)
                    AntennaDataService.Save(CurrentFile, Antenna);
                    UpdateMRU(CurrentFile);
                    ClearChangedData();
                }
                else
                    OnSaveFileAs();
            }
            catch (DirectoryNotFoundException e)
            {
                Messenger.Send(new NotificationMessage(Resources.DirectoryNotFoundException + ": " + e.Message));
                // The user is notified and then the exception is rethrown, so the caller still
                // sees the failure. When this is called from AskToSave, the rethrow stops the
                // surrounding open, new or close action.
                throw;
            }
            catch (IOException e)
            {
                // Talk to the user (Cannot Add Null Objects to Messenger)
                Messenger.Send(new NotificationMessage((e.Message ?? "")));
                throw;
            }
        }
        /// <summary>
        /// Determines whether the SaveFileAs command is enabled
        /// </summary>
        /// <returns>True if command is enabled</returns>
        private bool CanSaveFileAs()
        {
            return IsLicensed;
        }
        /// <summary>
        /// Save changes to file using the save file dialog
        /// </summary>
        private void OnSaveFileAs()
        {
            // Fire out command canExecute here because this one can be "manually called"
            if (!CanSaveFileAs()) return;

            var dlgSettings = new SaveFileDialogSettings
            {
                Title = Resources.SaveAntenna,
                InitialDirectory = Settings.Default.OpenSaveDirectory,
                Filter = "STM File (*.stm)|*.stm" + "|" + Resources.AllFiles + " (*.*)|*.*",
                CheckFileExists = false
            };

            var result = dialogService.ShowSaveFileDialog(this, dlgSettings);
            if (result == true)
            {
                AntennaDataService.Save(dlgSettings.FileName, Antenna);
                // CurrentFile is set before UpdateMRU and ClearChangedData, so the window title is
                // raised twice. The second time it appears without the trailing "*".
                CurrentFile = dlgSettings.FileName;
                UpdateMRU(dlgSettings.FileName);
                ClearChangedData();
            }
        }
        /// <summary>
        /// Determines whether the ExportFile command is enabled
        /// </summary>
        /// <returns>True if command is enabled</returns>
        private bool CanExportFile()
        {
            return IsLicensed;
        }
        /// <summary>
        /// Exports the current antenna to file using the save file dialog
        /// </summary>
        private void OnExportFile()
        {
            // Fire out command canExecute here because this one can be "manually called"
            if (!CanExportFile()) return;

            var dlgSettings = new SaveFileDialogSettings
            {
                Title = Resources.Export,
                InitialDirectory = Settings.Default.OpenSaveDirectory,
                Filter = "AO File (*.ant)|*.ant|EZNEC File (*.txt)|*.txt|NEC-2 File (*.nec)|*.nec|YO File (*.yag)|*.yag|YS File (*.ys2)|*.ys2" + "|" + Resources.AllFiles + " (*.*)|*.*",
                CheckFileExists = false
            };

            var result = dialogService.ShowSaveFileDialog(this, dlgSettings);
            if (result == true)
            {
                // An export does not change CurrentFile, the MRU list or the changed-data flag.
                // The open design still counts as unsaved.
                AntennaDataService.Save(dlgSettings.FileName, Antenna);
            }
        }
        /// <summary>
        /// Determines whether the ImportFile command is enabled
        /// </summary>
        /// <returns>True if command is enabled</returns>
        private bool CanImportFile()
        {
            return true;
        }
        /// <summary>
        /// Imports files using the open file dialog
        /// </summary>
        private void OnImportFile()
        {
            // Fire out command canExecute here because this one can be "manually called"
            if (!CanImportFile()) return;

            var dlgSettings = new OpenFileDialogSettings
            {
                Title = Resources.Import,
                InitialDirectory = Settings.Default.OpenSaveDirectory,
                Filter = "YO File (*.yag)|*.yag|YS File (*.ys2)|*.ys2" + "|" + Resources.AllFiles + " (*.*)|*.*",
                Multiselect = false,
                CheckFileExists = true,
                CheckPathExists = true,
            };

            // Show open file dialog box
            var result = dialogService.ShowOpenFileDialog(this, dlgSettings);

            if (result == true)
            {
                OpenFile(dlgSettings.FileName);
            }
        }
        /// <summary>
        /// Determines whether the OpenFile command is enabled
        /// </summary>
        /// <returns>True if command is enabled</returns>
        private bool CanOpenFile()
        {
            return true;
        }
        /// <summary>
        /// Opens files using the open file dialog
        /// </summary>
        private void OnOpenFile()
        {
            // Fire out command canExecute here because this one can be "manually called"
            if (!CanOpenFile()) return;

            var dlgSettings = new OpenFileDialogSettings
            {
                Title = Resources.OpenAntenna,
                InitialDirectory = Settings.Default.OpenSaveDirectory,
                Filter = "STM File (*.stm)|*.stm" + "|" + Resources.AllFiles + " (*.*)|*.*",
                Multiselect = false,
                CheckFileExists = true,
                CheckPathExists = true,
            };

            // Show open file dialog box
            var result = dialogService.ShowOpenFileDialog(this, dlgSettings);

            if (result == true)
            {
                OpenFile(dlgSettings.FileName);
            }
        }
        /// <summary>
        /// Loads files and updates the Model. (must consider form two start up scenarios:
        ///  1. Presenting the OpenFile dialog before initializing the form, and,
        ///  2. Initializing the form before presenting the OpenFile dialog box.
        /// </summary>
        /// <param name="fileName">File Name</param>
        private async void OpenFile(string fileName)
        {
            // AskToSave may save the current design first, or return Cancel to abort the open.
            // Files from the MRU list, the import dialog, the open dialog and the startup argument
            // all pass through this gate.
            if (!string.IsNullOrEmpty(fileName) && AskToSave() != DialogResult.Cancel)
            {
                // Clear any stored conflicting material decisions for this new file
                ClearConflictingMaterialDecisions();
                
                // This method is async void, so exceptions that escape it cannot be caught by
                // callers such as NavigateUriCommand. Every failure must be handled inside, which
                // is why there is a final catch-all for Exception.
                try
                {
                    // Show loading window
                    IsLoading = true;
                    LoadingMessage = "Loading file...";
                    
                    // Create progress reporter
                    var progress = new Progress<string>(message => 
                    {
                        LoadingMessage = message;
                    });

                    // Load file in background
                    await AntennaDataService.LoadAsync(fileName, progress);
                    // Update message for calculations
                    LoadingMessage = "Updating calculations...";
                    // Force a refresh of the form
                    Messenger.Send(new ChangeAntennaMessage(Antenna));

                    // CurrentFile, the MRU entry and the changed-data flag are only updated after
                    // LoadAsync succeeds. A failed load leaves the previous file name and title in
                    // place.
                    CurrentFile = fileName;
                    UpdateMRU(fileName);
                    ClearChangedData();

                    // Ensure all rendering is complete before hiding
                    await Application.Current.Dispatcher.InvokeAsync(() => { }, DispatcherPriority.Render);
                    await Task.Delay(50); // Give visual tree time to process
                }
                catch (InvalidDataException e)
                {
                    // The file is not the expected format or the contents need to be updated

                    // Talk to the user (Cannot Add Null Objects to Messenger)
                    Messenger.Send(new NotificationMessage($"{Resources.TheContentsOfTheAntennaFileAreAnUnknownFormat} - {fileName} {Environment.NewLine}{e.Message}"));
                }
                catch (SerializationException e)
                {
                    // Talk to the user (Cannot Add Null Objects to Messenger)
                    Messenger.Send(new NotificationMessage(Resources.ThereWasAProblemLoadingTheAntenna + " - "+ e.Message));
                }
                catch (Exception e)
                {
                    // Talk to the user (Cannot Add Null Objects to Messenger)
                    Messenger.Send(new NotificationMessage(Resources.ThereWasAProblemLoadingTheAntenna + " - " + e.Message));
                }
                finally
                {
                    // Hide loading window
                    IsLoading = false;
                    LoadingMessage = string.Empty;
                }
            }
        }
        /// <summary>
        /// Updates the MRU collection and saves immediately
        /// </summary>
        /// <param name="fileName">File name of the current design</param>
        private void UpdateMRU(string fileName)
        {
            MRUFileList.UpdateEntry(fileName);
            SaveMRU();
        }
        /// <summary>
        /// Saves the current MRU collection to file
        /// </summary>
        private void SaveMRU()
        {
            string applicationData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            // Save changes to MRU to File
            MRULib.MRU.Models.Persist.MRUEntrySerializer.Save(Path.Combine(applicationData, "RalsaLio", "MRU.xml"), MRUFileList);
        }
        /// <summary>
        /// Prompts the user to save changes to the antenna
        /// </summary>
        /// <returns>The dialog result</returns>
        private DialogResult AskToSave()
        {
            // Check if unsaved changes exist - if yes then alert user and give chance to cancel
            if (HasChangedData)
            {
                var vm = new AskToSaveDialogViewModel();
                var result = dialogService.ShowDialog(this, vm);
                // True means save then continue, false means discard and continue, and null (the
                // dialog was closed) means cancel. None is returned when there were no unsaved
                // changes, and callers treat it like Yes or No.
                if (result == true)
                {
                    // If the app is unlicensed, OnSaveFile returns without saving, and a cancelled
                    // Save As saves nothing; the changes are then kept and this counts as Cancel.
                    OnSaveFile();
                    return HasChangedData ? DialogResult.Cancel : DialogResult.Yes;
                }
                if (result == false)
                    return DialogResult.No;
                return DialogResult.Cancel;
            }
            return DialogResult.None;
        }
        /// <summary>
        /// Determines whether the LicenseFile command is enabled
        /// </summary>
        /// <returns>True if command is enabled</returns>
        private bool CanOpenLicenseFile()
        {
            return true;
        }
        /// <summary>
        /// Opens the license file
        /// </summary>
        private void OnOpenLicenseFile()
        {
            // Fire out command canExecute here because this one can be "manually called"
            if (!CanOpenLicenseFile()) return;

            var dlgSettings = new OpenFileDialogSettings
            {
                Title = Resources.OpenLicenseFile,
                InitialDirectory = Settings.Default.OpenSaveDirectory,
                Filter = "License files (*.lic)|*.lic" + "|" + Resources.AllFiles + " (*.*)|*.*",
                Multiselect = false,
                CheckFileExists = true,
                CheckPathExists = true,
            };

            // Show open file dialog box
            var result = dialogService.ShowOpenFileDialog(this, dlgSettings);

            if (result == true)
            {
                // Open the document
                try
                {
                    AntennaDataService.ImportLicense(dlgSettings.FileName);
                    // A failed import is reported in two ways: as an exception, or as IsLicensed
                    // staying false after the call.
                    if (AntennaDataService.IsLicensed)
                        Messenger.Send(new NotificationMessage(Resources.TheApplicationIsNowLicensed));
                    else
                        Messenger.Send(new NotificationMessage(Resources.TheLicenseImportWasNotSuccessful));

                    OnPropertyChanged(nameof(Message));
                }
                catch (Exception e)
                {

                    // Talk to the user (Cannot Add Null Objects to Messenger)
                    Messenger.Send(new NotificationMessage(Resources.ThereWasAProblemLoadingTheLicense + " - " + e.Message));
                }
            }

            // Fire off commands that may need requerying (e.g. self generate)
            CanExecute();
        }
        /// <summary>
        /// Receives Notification messages from the messenger
        /// </summary>
        /// <param name="message"></param>
        internal void ReceiveNotificationMessage(NotificationMessage message)
        {
            NotificationMessageDialogViewModel vm = new(message.Notification);
            // The dialog service is taken from the Ioc container here, not from the injected
            // field. This local variable hides the field of the same name.
            var dialogService = Ioc.Default.GetService<IDialogService>();
            dialogService.ShowDialog(this, vm);
        }
        /// <summary>
        /// Receives loading state messages from other view models
        /// </summary>
        /// <param name="message">The loading state message</param>
        internal void ReceiveLoadingStateMessage(LoadingStateMessage message)
        {
            IsLoading = message.IsLoading;
            LoadingMessage = message.Message;
            IsLoadingIndeterminate = message.IsIndeterminate;
            // Negative progress values are clamped to 0. Values above any maximum are passed
            // through unchanged.
            LoadingProgress = message.Progress < 0 ? 0 : message.Progress;
        }
        /// <summary>
        /// Determines whether the NewFile command is enabled
        /// </summary>
        /// <returns>True if command is enabled</returns>
        private bool CanNewFile()
        {
            return true;
        }
        /// <summary>
        /// Resets the antenna model
        /// </summary>
        private void OnNewFile()
        {
            // Fire out command canExecute here because this one can be "manually called"
            if (!CanNewFile()) return;

            if (AskToSave() != DialogResult.Cancel)
            {
                AntennaDataService.Reset();
                ClearChangedData();
                CurrentFile = string.Empty;
                // Force a refresh of the form
                Messenger.Send(new ChangeAntennaMessage(Antenna));
            }
        }
        /// <summary>
        /// Determines whether the Settings command is enabled
        /// </summary>
        /// <returns>True if command is enabled</returns>
        private bool CanDisplayOptions()
        {
            return true;
        }
        /// <summary>
        /// Displays the user options dialog box
        /// </summary>
        private void OnDisplayOptions()
        {
            // Fire out command canExecute here because this one can be "manually called"
            if (!CanDisplayOptions()) return;

            var vm = new SettingsViewModel();
            dialogService.ShowDialog(this, vm);
        }
        /// <summary>
        /// Determines whether the About command is enabled
        /// </summary>
        /// <returns>True if command is enabled</returns>
        private bool CanDisplayAbout()
        {
            return true;
        }
        /// <summary>
        /// Displays the application about dialog box
        /// </summary>
        private void OnDisplayAbout()
        {
            // Fire out command canExecute here because this one can be "manually called"
            if (!CanDisplayAbout()) return;

            var vm = new AboutViewModel();
            dialogService.ShowDialog(this, vm);
        }
        /// <summary>
        /// Populates the MRU list by either loading from a serialization file or
        /// creating a new instance.
        /// </summary>
        private void PopulateMRU()
        {
            // Load MRU list from file if it exists
            string applicationData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            var file = Path.Combine(applicationData, "RalsaLio", "MRU.xml");
            // With no saved MRU file, such as on first run, an empty list is created. It is
            // written to disk only when an entry is first added or changed.
            if (File.Exists(file))
            {
                mruFileList = MRULib.MRU.Models.Persist.MRUEntrySerializer.Load(file);
            }
            else
            {
                // MRU list created from scratch
                mruFileList = MRU_Service.Create_List();
            }
        }
        /// <summary>
        /// Handles the case where a file in the MRU list no longer exists on disk
        /// </summary>
        /// <param name="filePath">The path of the missing file</param>
        private void HandleMissingMRUFile(string filePath)
        {
            string fileName = Path.GetFileName(filePath);

            // Yes removes the stale entry from the MRU list. No leaves it in the list, so the user
            // is asked again next time.
            var result = MessageBox.Show(
                string.Format(Resources.FileDoesNotExist, fileName, filePath),
                "File Not Found",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question);

            if (result == MessageBoxResult.Yes)
            {
                // The lookup ignores case because Windows paths are not case-sensitive.
                // FirstOrDefault on a sequence of key/value pairs returns a default pair, so "not
                // found" shows up as a null Value rather than as a null entry.
                var entry = MRUFileList.Entries.FirstOrDefault(e =>
                    string.Equals(e.Value.PathFileName, filePath, StringComparison.OrdinalIgnoreCase));

                if (entry.Value != null)
                {
                    MRUFileList.RemoveEntry(entry.Value);
                    SaveMRU();
                }
            }
        }
        #endregion
        #region App Events Handlers
        /// <summary>
        /// Event handler for the main window closing event
        /// </summary>
        /// <param name="sender">Source object</param>
        /// <param name="cancelEventArgs">Event arguments</param>
        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs cancelEventArgs)
        {
            // Any choice other than Cancel, including "No", lets the window close. When the user
            // chooses Yes, OnSaveFile runs first. If nothing is saved (unlicensed, or Save As
            // cancelled), the window stays open.
            if (AskToSave() == DialogResult.Cancel)
            {
                cancelEventArgs.Cancel = true;
            }
            else
            {
                cancelEventArgs.Cancel = false;
            }
        }
        /// <summary>
        /// Event handler for the main window loaded event
        /// </summary>
        /// <param name="sender">Source object</param>
        /// <param name="e">Event arguments</param>
        private async void OnLoaded(object sender, RoutedEventArgs e)
        {
            Serilog.Log.Information("OnLoaded");

            //Check for updates after the app is loaded
            await CheckAndPromptForUpdatesAsync();

            // Handle command-line file open after window is loaded
            try
            {
                // A file path passed on the command line is expected in app.Properties under
                // "StartupFile". Nothing happens if the key is missing, if the value is not a
                // string, or if the file does not exist.
                if (app.Properties.Contains("StartupFile"))
                {
                    var filePath = app.Properties["StartupFile"] as string;
                    if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
                    {
                        OpenFile(filePath);
                    }
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Warning("Failed to open startup file: {0}", ex.Message);
            }

        }
        #endregion
        #region Update Methods
        /// <summary>
        /// Determines whether the CheckForUpdates command is enabled
        /// </summary>
        /// <returns>True if command is enabled</returns>
        private bool CanCheckForUpdates()
        {
            // IsInstalled is false when the app runs without being installed through Velopack, for
            // example straight from a build folder. Every update path checks this first.
            return updateManager.IsInstalled;
        }
        /// <summary>
        /// Checks for updates and prompts the user to update if available
        /// </summary>
        private async void OnCheckForUpdates()
        {
            Serilog.Log.Information("OnCheckForUpdates");
            //Reloads with nothing to do message
            await CheckAndPromptForUpdatesAsync(showNoUpdateDialog: true);
        }
        /// <summary>
        /// Checks for application updates and queries the user where necessary
        /// </summary>
        /// <param name="showNoUpdateDialog">If true, shows a dialog stating that no update is available</param>
        /// <returns>Task</returns>
        private async Task CheckAndPromptForUpdatesAsync(bool showNoUpdateDialog = false)
        {
            //Bail out if not installed using app itself (i.e. run directly from build folder)
            if (!CanCheckForUpdates())
            {
                Serilog.Log.Information("Application is not installed - an update cannot be performed");
                return;
            }

            // Without a network interface the check returns quietly, even for a manual check, so
            // the user sees no dialog at all in that case.
            if (!System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable())
            {
                Serilog.Log.Information("This computer is not connected to the internet");
                return;
            }

            // Check for updates
            UpdateInfo? updateInfo;
            try
            {
                updateInfo = await updateManager.CheckForUpdatesAsync();
            }
            catch (Exception e)
            {
                // An update server that cannot be reached is told to the user on a manual check;
                // the startup check returns quietly, so the startup file still opens.
                if (showNoUpdateDialog)
                    Messenger.Send(new NotificationMessage(e.Message ?? ""));
                return;
            }

            //Is this a different to the installed version? BaseRelease may be null (no base
            //release for delta updates), and then only the target is known.
            if (updateInfo != null && updateInfo.TargetFullRelease.Version != updateInfo.BaseRelease?.Version)
            {
                Serilog.Log.Information($"Version {updateInfo.TargetFullRelease.Version} is available");
                AskToUpdate(updateInfo);
            }
            else //No update available
            {
                if (showNoUpdateDialog)
                {
                    Serilog.Log.Information("The latest version is currently installed");
                    NoUpdatesAvailableDialogViewModel vm = new();
                    dialogService.ShowDialog(this, vm);
                }
            }
        }
        /// <summary>
        /// Displays the ask to update dialog
        /// </summary>
        /// <returns></returns>
        private DialogResult AskToUpdate(UpdateInfo updateInfo)
        {
            Serilog.Log.Information("AskToUpdate");
            if (CanCheckForUpdates())
            {
                var vm = new AskToUpdateDialogViewModel(updateInfo);
                var result = dialogService.ShowDialog(this, vm);

                if (result == true)
                {
                    Serilog.Log.Information("User responded Yes to install the update");
                    PerformUpdate();
                    return DialogResult.Yes;
                }
                if (result == false)
                {
                    Serilog.Log.Information("User responded No to install the update");
                    return DialogResult.No;
                }
                return DialogResult.Cancel;
            }
            return DialogResult.None;
        }
        /// <summary>
        /// Performs the update by downloading the new version and preparing for restart
        /// </summary>
        private async void PerformUpdate()
        {
            // The update check is repeated here because PerformUpdate runs separately from the
            // AskToUpdate check, so it must not reach ApplyUpdatesAndRestart in a copy that is not
            // installed.
            if (!CanCheckForUpdates()) return;

            Serilog.Log.Information("PerformUpdate");

            Serilog.Log.Information($"Current Version: {updateManager.CurrentVersion}");
            // The check for updates runs again rather than reusing the UpdateInfo the user just
            // accepted. The version downloaded is whatever the feed reports at this moment.
            UpdateInfo? update = await updateManager.CheckForUpdatesAsync();
            if (update != null)
            {

                Serilog.Log.Information($"New Version: {update.TargetFullRelease}");

                Serilog.Log.Information("Downloading new version");
                try
                {
                    await updateManager.DownloadUpdatesAsync(update);
                }
                catch (Exception e)
                {
                    // A failed download is told to the user, and the installed version keeps running.
                    Messenger.Send(new NotificationMessage(e.Message ?? ""));
                    return;
                }

                Serilog.Log.Information("About to apply update and restart");
                // This call restarts the application, so no code after it in this method should be
                // expected to run.
                updateManager.ApplyUpdatesAndRestart(update);
            }
            else //No update available
            {
                Serilog.Log.Information("Latest version is currently installed");
                return;
            }
        }
        #endregion
        #region File Loading Events Handlers

        // Decision cache for conflicting material - stores the user's choice for each material name
        private readonly System.Collections.Generic.Dictionary<string, ConflictingMaterialAction>
            conflictingMaterialDecisions = new();

        // Decision cache for missing material - stores the user's choice for each material name
        private readonly System.Collections.Generic.Dictionary<string, (MissingMaterialAction Action, Material SelectedMaterial)>
            missingMaterialDecisions = new();
        
        // Constant key for empty/whitespace material names (cannot use null as dictionary key)
        private const string EmptyMaterialNameKey = "__EMPTY_MATERIAL__";

        /// <summary>
        /// Event handler for missing material events
        /// </summary>
        /// <param name="sender">Source object</param>
        /// <param name="e">Event arguments containing material information</param>
        private void OnMissingMaterial(object? sender, MissingMaterialEventArgs e)
        {
            // Use special constant for empty/whitespace material names since dictionary cannot use null as key
            string decisionKey = string.IsNullOrWhiteSpace(e.MaterialName) ? EmptyMaterialNameKey : e.MaterialName;
            
            // Check if we've already made a decision for this material
            if (missingMaterialDecisions.TryGetValue(decisionKey, out var decision))
            {
                // Apply the cached decision without prompting the user
                e.Action = decision.Action;
                // A cached Select choice only overwrites SelectedMaterial when a material was
                // actually stored. Otherwise the event keeps whatever SelectedMaterial it arrived
                // with.
                if (decision.Action == MissingMaterialAction.SelectAnExistingMaterial && decision.SelectedMaterial != null)
                {
                    e.SelectedMaterial = decision.SelectedMaterial;
                }
                // Cache hit complete - decision was applied, no further action needed
                return;
            }
            
            // Show the dialog on the UI thread
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Pass the materials collection to the VM so the user can select replacements
                var vm = new MissingMaterialViewModel(e, Materials);

                // Use true here because the window is shown as a modal MVVM dialog (ShowDialog)
                var dialogResult = dialogService.ShowDialog(this, vm);
                
                // Any result other than true, including null from closing the window, is cached as
                // Skip. Later events for the same material name in this load then repeat that
                // choice without asking again.
                if (dialogResult == true)
                {
                    // Cache the decision (action and selected material) for future use
                    missingMaterialDecisions[decisionKey] = (e.Action, e.SelectedMaterial);
                }
                else
                {
                    // User cancelled the dialog - skip the material; the load goes on without it
                    e.Action = MissingMaterialAction.Skip;
                    // Cache the "skip" decision so we don't prompt again if LoadAsync is called again
                    missingMaterialDecisions[decisionKey] = (MissingMaterialAction.Skip, null);
                }
            });
        }
        /// <summary>
        /// Event handler for missing tube events
        /// </summary>
        /// <param name="sender">Source object</param>
        /// <param name="e">Event arguments containing tube information</param>
        private void OnMissingTube(object? sender, MissingTubeEventArgs e)
        {
            // Show the dialog on the UI thread - point user to Antenna Tubes dialog
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Unlike materials, missing-tube choices are not cached, so every MissingTube
                // event shows the dialog. The dialog result is ignored; the view model is expected
                // to write its choice into the event args.
                var vm = new MissingTubeViewModel(e, Materials, Tubes);
                // Use true here because the window is shown as a modal MVVM dialog (ShowDialog)
                dialogService.ShowDialog(this, vm);
            });
        }
        /// <summary>
        /// Event handler for conflicting material events
        /// </summary>
        /// <param name="sender">Source object</param>
        /// <param name="e">Event arguments containing material conflict information</param>
        private void OnConflictingMaterial(object? sender, ConflictingMaterialEventArgs e)
        {
            // Check if we've already made a decision for this material conflict
            if (conflictingMaterialDecisions.TryGetValue(e.MaterialName, out var decision))
            {
                // Apply the cached decision without prompting the user
                e.Action = decision;
                // The conflicting-material cache is keyed on the raw MaterialName with no mapping
                // for empty names, unlike the missing-material cache. A null name would make
                // TryGetValue throw.
                return;
            }
            
            // Show the dialog synchronously on the UI thread using the service-instantiated window
            // (so the window has its services/DataContext initialized correctly)
            Application.Current.Dispatcher.Invoke(() =>
            {
                // This dialog is built and shown directly as a window, not through the dialog
                // service, so its Owner has to be set here to keep it modal over the main window.
                var window = new ConflictingMaterial(e)
                {
                    Owner = Application.Current.MainWindow
                };

                var dialogResult = window.ShowDialog();
                
                // Both checks must pass: the window's own dialog result and the view model's flag.
                // Any other outcome, including closing the window, counts as a cancel and falls to
                // Skip.
                if (dialogResult == true && window.ViewModel.DialogResult)
                {
                    // Get the user's choice from the window's ViewModel
                    e.Action = window.ViewModel.SelectedAction;
                    // Cache the decision for future use
                    conflictingMaterialDecisions[e.MaterialName] = e.Action;
                }
                else
                {
                    // User cancelled the dialog - Skip leaves the catalogue as it is and the load
                    // goes on with the stored material
                    e.Action = ConflictingMaterialAction.Skip;
                    // Cache the cancellation as Skip so we don't prompt again for this material
                    conflictingMaterialDecisions[e.MaterialName] = ConflictingMaterialAction.Skip;
                }
            });
        }
        /// <summary>
        /// Clears the conflicting material decision cache
        /// </summary>
        private void ClearConflictingMaterialDecisions()
        {
            // Both decision caches are cleared together before each file load, so choices made for
            // one file never carry over to the next. Nothing else clears them, so a reset or new
            // file keeps them until the next load.
            conflictingMaterialDecisions.Clear();
            missingMaterialDecisions.Clear();
        }
        #endregion
    
    }
}
