using System.Windows;
using System.Windows.Controls;
using RalsaLio.ViewModels;

namespace RalsaLio.Views;

/// <summary>
/// Interaction logic for MaterialsView.xaml
/// </summary>
public partial class MaterialsView : UserControl
{
    /// <summary>
    /// Visibility is pushed to the view model both on load and on every change, because
    /// IsVisibleChanged does not fire for a view that starts visible.
    /// </summary>
    public MaterialsView()
    {
        InitializeComponent();
        IsVisibleChanged += MaterialsView_IsVisibleChanged;
        Loaded += MaterialsView_Loaded;
    }

    /// <summary>
    /// Does nothing if the DataContext is not a MaterialsViewModel yet, so a later DataContext
    /// assignment is not reported until visibility changes.
    /// </summary>
    private void MaterialsView_Loaded(object sender, RoutedEventArgs e)
    {
        // Update visibility state when view is loaded
        if (DataContext is MaterialsViewModel viewModel)
        {
            viewModel.IsViewVisible = IsVisible;
        }
    }

    private void MaterialsView_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        // Update visibility state when view becomes visible/hidden
        if (DataContext is MaterialsViewModel viewModel)
        {
            viewModel.IsViewVisible = IsVisible;
        }
    }
}
