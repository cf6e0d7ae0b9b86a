using System.Windows.Controls;

namespace RalsaLio.Views;

/// <summary>
/// Interaction logic for BoomDetails.xaml
/// </summary>
public partial class BoomDetails : UserControl
{
  public BoomDetails()
  {
    // Builds the layout from XAML; this panel has no other code-behind logic.
    InitializeComponent();
  }
}
