using System;
using System.Windows;
using RalsaLio.ViewModels;
using FenneMex.Services.Files;

namespace RalsaLio.Views;

/// <summary>
/// Interaction logic for ConflictingMaterial.xaml
/// </summary>
public partial class ConflictingMaterial : Window, IDisposable
{
  private bool _disposed;

  /// <summary>
  /// Default constructor for XAML designer support.
  /// </summary>
  public ConflictingMaterial()
  {
    InitializeComponent();
    ViewModel = new ConflictingMaterialViewModel();
    DataContext = ViewModel;

    // Bind close action to dialog result
    ViewModel.CloseDialog = () => DialogResult = ViewModel.DialogResult;

    // Subscribe to Closed for cleanup
    Closed += OnWindowClosed;
  }

  /// <summary>
  /// Constructor that accepts conflict data.
  /// </summary>
  public ConflictingMaterial(ConflictingMaterialEventArgs eventArgs)
  {
    // The close callback is wired before Initialize, so a close requested during initialization
    // already reaches the window.
    InitializeComponent();
    ViewModel = new ConflictingMaterialViewModel();
    DataContext = ViewModel;

    // Bind close action to dialog result
    ViewModel.CloseDialog = () => DialogResult = ViewModel.DialogResult;

    ViewModel.Initialize(eventArgs);

    // Subscribe to Closed for cleanup
    Closed += OnWindowClosed;
  }

  /// <summary>
  /// Gets the view model for this dialog.
  /// </summary>
  public ConflictingMaterialViewModel ViewModel { get; }

  #region IDisposable Implementation

  /// <summary>
  /// Releases resources used by this dialog.
  /// NOTE: Windows run on UI thread only - no locks needed.
  /// </summary>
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
        // Unbind close action
        if (ViewModel != null)
        {
          // Clearing the callback drops the view model's reference to this window, so the view
          // model no longer keeps it alive.
          ViewModel.CloseDialog = null;
        }

        // Unsubscribe event handler
        Closed -= OnWindowClosed;
      }

      // Later calls, including the one from Closed after an explicit Dispose, do nothing.
      _disposed = true;
    }
  }

  private void OnWindowClosed(object? sender, EventArgs e)
  {
    // Closing the window is enough to release it; callers need not call Dispose themselves.
    Dispose();
  }

  #endregion
}
