using System.Windows.Controls;

namespace RalsaLio.Views;

/// <summary>
/// Interaction logic for ElementDetails.xaml
/// </summary>
public partial class ElementDetails : UserControl
{
  public ElementDetails()
  {
    // Builds the layout from XAML; this panel has no other code-behind logic.
    InitializeComponent();
  }
}
