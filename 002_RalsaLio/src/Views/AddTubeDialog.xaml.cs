using System.Windows;

namespace RalsaLio.Views;

/// <summary>
/// Interaction logic for AddTubeDialog.xaml
/// </summary>
public partial class AddTubeDialog : Window
{
    public AddTubeDialog()
    {
        InitializeComponent();
    }
}
