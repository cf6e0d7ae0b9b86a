/*
 * Abstract base for the tube visuals: it registers the WPF dependency properties that describe a
 * tube and rebuilds the mesh when one of them changes. Each property's change callback calls
 * AppearanceChanged, which picks CutawayTube or FullTube from Cutaway. Subclasses implement both
 * builders and call AppearanceChanged once from their constructor, so a mesh exists before any
 * property is set.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;

namespace RalsaLio.Models.TubeVisual3D;

public abstract class TubeVisual3DBase : UIElement3D
{
    protected TubeVisual3DBase()
    {
    }

    public static readonly DependencyProperty CutawayProperty = DependencyPropertyEx.Register<bool, TubeVisual3DBase>(nameof(Cutaway), false, (s, e) =>
    {
        s.AppearanceChanged();
    });

    /// <summary>
    /// Registered under the name X with a default of 0.2.
    /// </summary>
    public static readonly DependencyProperty DimensionXProperty = DependencyPropertyEx.Register<double, TubeVisual3DBase>(nameof(X), 0.2, (s, e) =>
    {
        s.AppearanceChanged();
    });

    /// <summary>
    /// Registered under the name "Y". Only the rectangular and elliptical shapes read Y; the
    /// square and round shapes take their size from X alone.
    /// </summary>
    public static readonly DependencyProperty DimensionYProperty = DependencyPropertyEx.Register<double, TubeVisual3DBase>(nameof(Y), 0.2, (s, e) =>
    {
        s.AppearanceChanged();
    });

    public static readonly DependencyProperty ThicknessProperty = DependencyPropertyEx.Register<double, TubeVisual3DBase>(nameof(Thickness), 0.2, (s, e) =>
    {
        s.AppearanceChanged();
    });

    public static readonly DependencyProperty Point1Property = DependencyPropertyEx.Register<Point3D, TubeVisual3DBase>(nameof(Point1), new Point3D(0, 0, 0), (s, e) =>
    {
        s.AppearanceChanged();
    });

    /// <summary>
    /// With Point1 at the origin, this default gives a tube 10 units long along Y.
    /// </summary>
    public static readonly DependencyProperty Point2Property = DependencyPropertyEx.Register<Point3D, TubeVisual3DBase>(nameof(Point2), new Point3D(0, 10, 0), (s, e) =>
    {
        s.AppearanceChanged();
    });

    public static readonly DependencyProperty FillBrushProperty = DependencyPropertyEx.Register<Brush, TubeVisual3DBase>(nameof(FillBrush), Brushes.Yellow, (s, e) =>
    {
        s.AppearanceChanged();
    });

    protected abstract void FullTube();

    protected abstract void CutawayTube();

    /// <summary>
    /// Each call rebuilds the whole mesh, so setting several properties in a row rebuilds once per
    /// callback that runs.
    /// </summary>
    protected void AppearanceChanged()
    {
        if (Cutaway)
        {
            CutawayTube();
        }
        else
        {
            FullTube();
        }
    }

    /// <summary>
    /// These CLR wrappers only forward to GetValue and SetValue; bindings, styles and animations
    /// set values without passing through them, so overrides of these wrappers are skipped in those
    /// cases.
    /// </summary>
    public virtual bool Cutaway
    {
        get => (bool)GetValue(CutawayProperty);
        set => SetValue(CutawayProperty, value);
    }

    public virtual double X
    {
        get => (double)GetValue(DimensionXProperty);
        set => SetValue(DimensionXProperty, value);
    }

    public virtual double Y
    {
        get => (double)GetValue(DimensionYProperty);
        set => SetValue(DimensionYProperty, value);
    }

    public virtual double Thickness
    {
        get => (double)GetValue(ThicknessProperty);
        set => SetValue(ThicknessProperty, value);
    }

    public virtual Point3D Point1
    {
        get => (Point3D)GetValue(Point1Property);
        set => SetValue(Point1Property, value);
    }

    public virtual Point3D Point2
    {
        get => (Point3D)GetValue(Point2Property);
        set => SetValue(Point2Property, value);
    }

    public virtual Brush FillBrush
    {
        get => (Brush)GetValue(FillBrushProperty);
        set => SetValue(FillBrushProperty, value);
    }
}
