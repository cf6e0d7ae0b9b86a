using System.Windows;

namespace RalsaLio.Views;

/// <summary>
/// Interaction logic for ThreeDimensionalControlDialog.xaml
/// </summary>
public partial class ThreeDimensionalControlDialog : Window
{
    public ThreeDimensionalControlDialog()
    {
        InitializeComponent();
    }
}
