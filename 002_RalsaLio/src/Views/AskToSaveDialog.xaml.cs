using System.Windows;

namespace RalsaLio.Views;

/// <summary>
/// Interaction logic for AskToSaveDialog.xaml
/// </summary>
public partial class AskToSaveDialog : Window
{
    public AskToSaveDialog()
    {
        InitializeComponent();
    }
}
