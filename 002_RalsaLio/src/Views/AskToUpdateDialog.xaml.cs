using System.Windows;

namespace RalsaLio.Views;

/// <summary>
/// Interaction logic for AskToUpdateDialog.xaml
/// </summary>
public partial class AskToUpdateDialog : Window
{
    public AskToUpdateDialog()
    {
        InitializeComponent();
    }
}
