using System.Windows;

namespace RalsaLio.Views;

/// <summary>
/// Interaction logic for MainWindow.xaml
/// </summary>
public partial class MainWindow : Window
{
    /// <summary>
    /// The DataContext comes from the Locator in XAML; MainWindowViewModel hooks Closing and Loaded
    /// of Application.MainWindow, which is this window once its base constructor has run.
    /// </summary>
    public MainWindow()
    {
        InitializeComponent();
    }
}
