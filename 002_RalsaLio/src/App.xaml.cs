/*
 * Starts the WPF application: it records a .stm file passed on the command line, runs the Velopack
 * install and uninstall hooks, makes every TextBox select its text on focus, sends unhandled
 * exceptions to Serilog, and prepares the user folders. Velopack runs before base startup, so its
 * first-run hook can register file types by writing a temporary .reg file and importing it with
 * regedit. Its uninstall hook removes them the same way. CheckFolders seeds the documents and
 * application-data folders from copies shipped beside the executable, and saves settings only when
 * it changed one.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.Win32;
using Serilog;
using System.Threading.Tasks;

namespace RalsaLio
{
    public partial class App : Application
    {
        /// <summary>
        /// Adapts Velopack's logging to Serilog so update and install messages go to the same log,
        /// marked with a VELOPACK prefix.
        /// </summary>
        private class VelopackSerilogLogger : Velopack.Logging.IVelopackLogger
        {
            public void Log(Velopack.Logging.VelopackLogLevel logLevel, string message, Exception exception)
            {
                // Each Velopack level maps to one Serilog level, with Critical becoming Fatal; an
                // unknown value throws instead of being logged at a guessed level.
                var serilogLevel = logLevel switch
                {
                    Velopack.Logging.VelopackLogLevel.Trace => Serilog.Events.LogEventLevel.Verbose,
                    Velopack.Logging.VelopackLogLevel.Debug => Serilog.Events.LogEventLevel.Debug,
                    Velopack.Logging.VelopackLogLevel.Information => Serilog.Events.LogEventLevel.Information,
                    Velopack.Logging.VelopackLogLevel.Warning => Serilog.Events.LogEventLevel.Warning,
                    Velopack.Logging.VelopackLogLevel.Error => Serilog.Events.LogEventLevel.Error,
                    Velopack.Logging.VelopackLogLevel.Critical => Serilog.Events.LogEventLevel.Fatal,
                    _ => throw new ArgumentOutOfRangeException(nameof(logLevel), logLevel, null)
                };
                Serilog.Log.Write(serilogLevel, exception, "[VELOPACK] {Message}", message);
            }
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // Capture command-line args for .stm file opened via double-click
            try
            {
                // Only the first argument is considered. It is kept only when it has a .stm
                // extension in any letter case and names an existing file. Any failure here is
                // swallowed, so startup goes on without a startup file.
                if (e?.Args != null && e.Args.Length > 0)
                {
                    var stmArg = e.Args.FirstOrDefault();
                    if (!string.IsNullOrEmpty(stmArg) && string.Equals(Path.GetExtension(stmArg), ".stm", StringComparison.OrdinalIgnoreCase) && File.Exists(stmArg))
                    {
                        // Stored in the application's property bag under StartupFile for later
                        // code to open.
                        Current.Properties["StartupFile"] = stmArg;
                    }
                }
            }
            catch { }

            // Velopack's hooks run here, before any window exists: on first run the file
            // associations are written using the install folder, and before uninstall they are
            // removed.
            Velopack.VelopackApp.Build()
                .OnFirstRun(v => { RegisterFileTypes(AppContext.BaseDirectory); })
                .OnBeforeUninstallFastCallback(v => { UnRegisterFileTypes(); })
                .SetLogger(new VelopackSerilogLogger())
                .Run();

            // A class handler covers every TextBox in the application, including ones created
            // later, so no TextBox needs its own handler.
            EventManager.RegisterClassHandler(typeof(TextBox), UIElement.GotFocusEvent, new RoutedEventHandler(TextBox_GotFocus));

            base.OnStartup(e);
            // These handlers are attached after base startup, so exceptions thrown earlier in this
            // method are not logged through them.
            SetupExceptionHandling();
            CheckFolders();
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e) => (sender as TextBox)?.SelectAll();

        private void SetupExceptionHandling()
        {
            AppDomain.CurrentDomain.UnhandledException +=
                (s, e) => LogUnhandledException((Exception)e.ExceptionObject,
                    "AppDomain.CurrentDomain.UnhandledException");

            // Marking the dispatcher exception as handled keeps the application running after the
            // error is logged, instead of letting it close.
            DispatcherUnhandledException += (s, e) =>
            {
                LogUnhandledException(e.Exception, "Application.Current.DispatcherUnhandledException");
                e.Handled = true;
            };

            // SetObserved stops a faulted task that nothing awaited from being escalated when it
            // is finalized.
            TaskScheduler.UnobservedTaskException += (s, e) =>
            {
                LogUnhandledException(e.Exception, "TaskScheduler.UnobservedTaskException");
                e.SetObserved();
            };
        }
        /// <summary>
        /// Writes a header with the assembly name and version, then the full exception. If building
        /// the header fails, the simpler source-based message is logged with the error. The finally
        /// block writes the exception text in every case.
        /// </summary>
        void LogUnhandledException(Exception exception, string source)
        {
            string message = $"Unhandled exception ({source})";

            try
            {
                var version = Assembly.GetExecutingAssembly().GetName().Version;
                message = $"Unhandled exception in {Assembly.GetExecutingAssembly().GetName().Name} v{version}";
                Log.Error(message);
                Log.Error(exception.ToString());
            }
            catch (Exception ex)
            {
                Log.Error(message, ex);
            }
            finally
            {
                Log.Error($"Unhandled exception: {exception}");
            }
        }

        /// <summary>
        /// Creates RalsaLio under My Documents, fills in the open/save folder when it is unset, and
        /// decides whether the default tubing setting must be reset.
        /// </summary>
        private static void CheckFolders()
        {
            string defaultFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "RalsaLio");
            Directory.CreateDirectory(defaultFolder);

            bool shouldSave = false;
            if (string.IsNullOrEmpty(RalsaLio.Properties.Settings.Default.OpenSaveDirectory))
            {
                RalsaLio.Properties.Settings.Default.OpenSaveDirectory = defaultFolder;
                shouldSave = true;
            }

            //tubing
            string defaultFileFolder = Path.Combine(defaultFolder, "tubing");
            Directory.CreateDirectory(defaultFileFolder);
            string defaultTubingFile = Path.Combine(defaultFileFolder, "tubing.ymt");
            string appTubingFile = Path.Combine(AppContext.BaseDirectory, "tubing.ymt");
            bool resetDefaultFile = false;
            if (string.IsNullOrEmpty(RalsaLio.Properties.Settings.Default.DefaultTubingFile))
            {
                resetDefaultFile = true;
            }
            else
            {
                try
                {
                    string current = RalsaLio.Properties.Settings.Default.DefaultTubingFile;
                    // A configured path inside the install folder is replaced, such as the
                    // tubing.ymt shipped beside the executable, so the setting points at the
                    // user's copy. A missing file is also replaced when the documents copy exists.
                    // A path that cannot be resolved lands in the catch and is reset too.
                    string full = Path.GetFullPath(current);
                    string baseFull = Path.GetFullPath(AppContext.BaseDirectory);
                    if (full.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase))
                    {
                        resetDefaultFile = true;
                    }
                    else if (!File.Exists(current) && File.Exists(defaultTubingFile))
                    {
                        resetDefaultFile = true;
                    }
                }
                catch
                {
                    resetDefaultFile = true;
                }
            }
            if (resetDefaultFile)
            {
                // The shipped file is copied only when the user has no copy yet, so an edited
                // tubing file is not overwritten. The setting still points at the documents copy
                // even if neither file exists.
                if (!File.Exists(defaultTubingFile) && File.Exists(appTubingFile))
                {
                    File.Copy(appTubingFile, defaultTubingFile);
                }
                RalsaLio.Properties.Settings.Default.DefaultTubingFile = defaultTubingFile;
                shouldSave = true;
            }

            //recent files
            string defaultDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "RalsaLio");
            Directory.CreateDirectory(defaultDataFolder);
            string defaultContentsFile = Path.Combine(defaultDataFolder, "MRU.xml");
            string appContentsFile = Path.Combine(AppContext.BaseDirectory, "MRU.xml");
            // The recent-files list is seeded once from the copy next to the executable and left
            // alone after that.
            if (!File.Exists(defaultContentsFile) && File.Exists(appContentsFile))
            {
                File.Copy(appContentsFile, defaultContentsFile);
            }

            // Saving only after a change avoids rewriting user settings on every start.
            if (shouldSave)
            {
                RalsaLio.Properties.Settings.Default.Save();
            }
        }

        static void RegisterFileTypes(string basePath)
        {
            // Registration is skipped when the RalsaLio key already exists under
            // HKEY_CLASSES_ROOT.
            if ((Registry.ClassesRoot.GetSubKeyNames().All(x => x != "RalsaLio")))
            {
                Log.Information("Register File Extensions: " + basePath);
                var asm = Assembly.GetExecutingAssembly();
                using var stream = asm.GetManifestResourceStream("RalsaLio.reg");
                using var reader = new StreamReader(stream);
                var text = reader.ReadToEnd();
                // Backslashes are doubled because .reg string values escape them. For example,
                // C:\App\ becomes C:\\App\\ wherever a %dir% marker appears in the embedded
                // template.
                text = text.Replace("%dir%", basePath.Replace("\\", "\\\\"));
                // A GUID file name in the temp folder gives each import its own file.
                var path = System.IO.Path.GetTempPath() + Guid.NewGuid().ToString() + ".reg";
                System.IO.File.WriteAllText(path, text);
                // The silent regedit import must finish before startup continues. The temporary
                // .reg file is then deleted.
                using var regedit = System.Diagnostics.Process.Start("regedit.exe", "/s \"" + path + "\"");
                regedit.WaitForExit();
                System.IO.File.Delete(path);
            }
        }

        /// <summary>
        /// Mirrors RegisterFileTypes using the embedded RalsaLioDelete.reg, with no placeholder
        /// substitution and no check for an existing key. It waits for regedit to finish before
        /// deleting the temporary file.
        /// </summary>
        static void UnRegisterFileTypes()
        {
            var asm = Assembly.GetExecutingAssembly();
            using var stream = asm.GetManifestResourceStream("RalsaLioDelete.reg");
            using var reader = new StreamReader(stream);
            var text = reader.ReadToEnd();
            var path = System.IO.Path.GetTempPath() + Guid.NewGuid().ToString() + ".reg";
            System.IO.File.WriteAllText(path, text);
            using var regedit = System.Diagnostics.Process.Start("regedit.exe", "/s \"" + path + "\"");
            regedit.WaitForExit();
            System.IO.File.Delete(path);
        }
    }
}
