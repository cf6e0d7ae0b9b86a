using System.Windows;

namespace RalsaLio.Views;

/// <summary>
/// Interaction logic for AddPartDialog.xaml
/// </summary>
public partial class AddPartDialog : Window
{
    public AddPartDialog()
    {
        InitializeComponent();
    }
}
