// Stand-in for the MvvmDialogs package (used by RalsaLio's views: md:DialogServiceViews.IsRegistered="True").
using System.Windows;

namespace MvvmDialogs;

/// <summary>
/// Views that may own dialogs register themselves here; DialogService finds an owner view
/// through the view model in its DataContext.
/// </summary>
public static class DialogServiceViews
{
    private static readonly List<WeakReference<FrameworkElement>> views = [];

    public static readonly DependencyProperty IsRegisteredProperty = DependencyProperty.RegisterAttached(
        "IsRegistered", typeof(bool), typeof(DialogServiceViews), new PropertyMetadata(false, OnIsRegisteredChanged));

    public static bool GetIsRegistered(DependencyObject target) => (bool)target.GetValue(IsRegisteredProperty);

    public static void SetIsRegistered(DependencyObject target, bool value) => target.SetValue(IsRegisteredProperty, value);

    /// <summary>The registered views still alive.</summary>
    public static IEnumerable<FrameworkElement> Views
    {
        get
        {
            views.RemoveAll(r => !r.TryGetTarget(out _));
            return views.Select(r => r.TryGetTarget(out var v) ? v : null).OfType<FrameworkElement>().ToList();
        }
    }

    private static void OnIsRegisteredChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not FrameworkElement view)
        {
            return;
        }

        views.RemoveAll(r => !r.TryGetTarget(out var v) || ReferenceEquals(v, view));
        if ((bool)e.NewValue)
        {
            views.Add(new WeakReference<FrameworkElement>(view));
        }
    }
}
