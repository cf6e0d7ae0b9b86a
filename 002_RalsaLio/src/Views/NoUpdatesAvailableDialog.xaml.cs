using System.Windows;

namespace RalsaLio.Views;

/// <summary>
/// Interaction logic for NoUpdatesAvailableDialog.xaml
/// </summary>
public partial class NoUpdatesAvailableDialog : Window
{
    public NoUpdatesAvailableDialog()
    {
        InitializeComponent();
    }
}
