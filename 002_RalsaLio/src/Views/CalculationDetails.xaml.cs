using System.Windows.Controls;

namespace RalsaLio.Views;

/// <summary>
/// Interaction logic for CalculationDetails.xaml
/// </summary>
public partial class CalculationDetails : UserControl
{
  public CalculationDetails()
  {
    // Builds the layout from XAML; this panel has no other code-behind logic.
    InitializeComponent();
  }
}
