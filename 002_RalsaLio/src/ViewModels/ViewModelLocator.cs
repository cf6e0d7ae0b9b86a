/*
 * Sets up the application at construction time. It creates a Serilog file logger and a
 * dependency-injection container holding the data service and every view model, then loads the
 * default tubing file through the data service. The static properties resolve from Ioc.Default, so
 * they work only after a locator has been constructed. Because of the singleton registrations,
 * each property returns the same instance on every call.
 */
using CommunityToolkit.Mvvm.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using MvvmDialogs;
using Serilog;
using Serilog.Events;
using System;
using System.IO;
using System.Windows;
using FenneMex.Models;
using FenneMex.Services;

namespace RalsaLio.ViewModels
{
    public class ViewModelLocator
    {
        public ViewModelLocator()
        {
            // Writes every level from Verbose up, unbuffered, to log.txt under the user's
            // application-data folder, with a per-file size limit of 1024 * 1024 * 1024 =
            // 1,073,741,824 bytes and a retained-file limit of 31.
            Serilog.Log.Logger = new Serilog.LoggerConfiguration()
                .WriteTo.File(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "RalsaLio", "log.txt"),
                    LogEventLevel.Verbose,
                    outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}",
                    buffered: false,
                    fileSizeLimitBytes: 1024 * 1024 * 1024,
                    retainedFileCountLimit: 31)
                .CreateLogger();

            //https://github.com/CommunityToolkit/dotnet/blob/main/CommunityToolkit.Mvvm.Example/Common/Ioc.cs
            var ioc = new ServiceCollection()
                .AddTransient<IDialogService, MvvmDialogs.DialogService>()
                .AddSingleton<IDataService<Antenna>, DataService<Antenna>>()
                .AddSingleton<AboutViewModel>()
                .AddSingleton<SettingsViewModel>()
                .AddSingleton<AntennaViewModel>()
                .AddSingleton<BoomViewModel>()
                .AddSingleton<ElementViewModel>()
                .AddSingleton<MaterialsViewModel>()
                .AddSingleton<TubesViewModel>()
                .AddSingleton<ThreeDimensionalViewModel>()
                .AddSingleton<BillOfMaterialsViewModel>()
                .AddSingleton<MainWindowViewModel>()
                .BuildServiceProvider();
            // Ioc.Default accepts a provider only once and throws if configured again, so
            // constructing a second locator would fail here. This call must also come before the
            // next lines, which reach the data service through Ioc.Default.
            Ioc.Default.ConfigureServices(ioc);
            AntennaDataService.DefaultTubingFile = RalsaLio.Properties.Settings.Default.DefaultTubingFile;
            AntennaDataService.LoadMaterialsAndTubing(AntennaDataService.DefaultTubingFile);
        }

        /// <summary>
        /// Reads the locator stored under the Locator resource key; the as cast yields null when
        /// that resource is of another type.
        /// </summary>
        public static ViewModelLocator Instance => Application.Current.Resources["Locator"] as ViewModelLocator;

        /// <summary>
        /// GetRequiredService throws when a type is not registered, so every property below depends
        /// on the registrations made in the constructor.
        /// </summary>
        public static IDataService<Antenna> AntennaDataService => Ioc.Default.GetRequiredService<IDataService<Antenna>>();

        public static AboutViewModel AboutVM => Ioc.Default.GetRequiredService<AboutViewModel>();

        public static AntennaViewModel AntennaVM => Ioc.Default.GetRequiredService<AntennaViewModel>();

        public static BoomViewModel BoomVM => Ioc.Default.GetRequiredService<BoomViewModel>();

        public static ElementViewModel ElementVM => Ioc.Default.GetRequiredService<ElementViewModel>();

        public static MainWindowViewModel MainWindowVM => Ioc.Default.GetRequiredService<MainWindowViewModel>();

        public static MaterialsViewModel MaterialsVM => Ioc.Default.GetRequiredService<MaterialsViewModel>();

        public static TubesViewModel TubesVM => Ioc.Default.GetRequiredService<TubesViewModel>();

        public static ThreeDimensionalViewModel ThreeDimensionalVM => Ioc.Default.GetRequiredService<ThreeDimensionalViewModel>();

        public static BillOfMaterialsViewModel BillOfMaterialsVM => Ioc.Default.GetRequiredService<BillOfMaterialsViewModel>();

        public static SettingsViewModel SettingsVM => Ioc.Default.GetRequiredService<SettingsViewModel>();
    }
}
