// Stand-in for the HelixToolkit.Wpf package (used by RalsaLio's Models/TubeVisual3D).
using System.Windows;

namespace HelixToolkit.Wpf;

public static class DependencyPropertyEx
{
    /// <summary>Registers a dependency property of type T on TOwner with a typed change callback.</summary>
    public static DependencyProperty Register<T, TOwner>(string name, T defaultValue, Action<TOwner, DependencyPropertyChangedEventArgs>? changed = null)
        where TOwner : DependencyObject =>
        DependencyProperty.Register(name, typeof(T), typeof(TOwner),
            new PropertyMetadata(defaultValue, changed == null ? null : (d, e) => changed((TOwner)d, e)));
}
