/*
 * Runs a dialog window whose DataContext is a MissingMaterialViewModel and lets that view model
 * close it. Assigning ViewModel subscribes to PropertyChanged, and a change to DialogResult is
 * copied onto the window. When the window closes, Dispose removes that subscription and the Closed
 * handler.
 */
using System;
using System.ComponentModel;
using System.Windows;
using RalsaLio.ViewModels;

namespace RalsaLio.Views;

/// <summary>
/// Interaction logic for MissingMaterial.xaml
/// </summary>
public partial class MissingMaterial : Window, IDisposable
{
    MissingMaterialViewModel? _viewModel;
    private bool _disposed;
    public MissingMaterial()
    {
        InitializeComponent();
        this.Closed += OnWindowClosed;
    }

    /// <summary>
    /// Gets or sets the view model for this dialog
    /// </summary>
    public MissingMaterialViewModel ViewModel
    {
        // Reads DataContext rather than the cached field, so it still returns the view model after
        // Dispose has cleared the field.
        get => (MissingMaterialViewModel)DataContext;
        set
        {
            // Unhooking the previous view model first stops it from setting this window's result;
            // a null value subscribes nothing.
            if (_viewModel != null)
            {
                _viewModel.PropertyChanged -= OnViewModelPropertyChanged;
            }
            
            _viewModel = value;
            DataContext = value;
            
            if (_viewModel != null)
            {
                _viewModel.PropertyChanged += OnViewModelPropertyChanged;
            }
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!_disposed)
        {
            if (disposing)
            {
                // Clean up event handlers
                if (_viewModel != null)
                {
                    _viewModel.PropertyChanged -= OnViewModelPropertyChanged;
                    _viewModel = null;
                }
                
                this.Closed -= OnWindowClosed;
            }
            _disposed = true;
        }
    }

    private void OnViewModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(MissingMaterialViewModel.DialogResult))
        {
            // Setting a window's DialogResult while it is shown with ShowDialog closes it and
            // hands this value back to the caller.
            DialogResult = _viewModel?.DialogResult;
        }
    }

    private void OnWindowClosed(object? sender, EventArgs e)
    {
        Dispose();
    }
}
