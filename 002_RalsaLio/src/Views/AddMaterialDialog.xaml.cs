using System.Windows;

namespace RalsaLio.Views;

/// <summary>
/// Interaction logic for AddMaterialDialog.xaml
/// </summary>
public partial class AddMaterialDialog : Window
{
    public AddMaterialDialog()
    {
        InitializeComponent();
    }
}
