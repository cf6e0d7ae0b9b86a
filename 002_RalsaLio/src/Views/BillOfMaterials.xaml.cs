/*
 * Keeps a BillOfMaterialsViewModel's IsViewVisible flag matching whether this control is visible,
 * copying IsVisible on load and on each visibility change.
 */
using System.Windows;
using System.Windows.Controls;
using RalsaLio.ViewModels;

namespace RalsaLio.Views;

/// <summary>
/// Interaction logic for BillOfMaterials.xaml
/// </summary>
public partial class BillOfMaterials : UserControl
{
  public BillOfMaterials()
  {
    InitializeComponent();
    IsVisibleChanged += BillOfMaterials_IsVisibleChanged;
    Loaded += BillOfMaterials_Loaded;
  }

  private void BillOfMaterials_Loaded(object sender, RoutedEventArgs e)
  {
    // When DataContext is null or another type, nothing is set, so the view model sees the state
    // only at the next load or change.
    if (DataContext is BillOfMaterialsViewModel viewModel)
    {
      viewModel.IsViewVisible = IsVisible;
    }
  }

  private void BillOfMaterials_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
  {
    if (DataContext is BillOfMaterialsViewModel viewModel)
    {
      viewModel.IsViewVisible = IsVisible;
    }
  }
}
