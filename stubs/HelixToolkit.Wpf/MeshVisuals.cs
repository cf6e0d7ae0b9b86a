// Stand-in for the HelixToolkit.Wpf package (used by RalsaLio's ThreeDimensionalViewModel).
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf;

/// <summary>A visual showing one mesh in its Fill; the mesh is rebuilt whenever a property changes.</summary>
public abstract class MeshElement3D : ModelVisual3D
{
    public static readonly DependencyProperty FillProperty = DependencyPropertyEx.Register<Brush?, MeshElement3D>(nameof(Fill), Brushes.Blue, (s, e) => s.UpdateModel());

    public static readonly DependencyProperty VisibleProperty = DependencyPropertyEx.Register<bool, MeshElement3D>(nameof(Visible), true, (s, e) => s.UpdateModel());

    protected MeshElement3D() => UpdateModel();

    public Brush? Fill
    {
        get => (Brush?)GetValue(FillProperty);
        set => SetValue(FillProperty, value);
    }

    public bool Visible
    {
        get => (bool)GetValue(VisibleProperty);
        set => SetValue(VisibleProperty, value);
    }

    protected static void Changed(MeshElement3D element, DependencyPropertyChangedEventArgs e) => element.UpdateModel();

    protected void UpdateModel()
    {
        if (!Visible)
        {
            Content = null;
            return;
        }

        var material = MaterialHelper.CreateMaterial(Fill, 100, 64);
        Content = new GeometryModel3D(Tessellate(), material) { BackMaterial = material };
    }

    protected abstract MeshGeometry3D Tessellate();
}

/// <summary>A tube (or, with InnerDiameter 0, a cylinder) from Point1 to Point2.</summary>
public class PipeVisual3D : MeshElement3D
{
    public static readonly DependencyProperty DiameterProperty = DependencyPropertyEx.Register<double, PipeVisual3D>(nameof(Diameter), 1.0, Changed);
    public static readonly DependencyProperty InnerDiameterProperty = DependencyPropertyEx.Register<double, PipeVisual3D>(nameof(InnerDiameter), 0.0, Changed);
    public static readonly DependencyProperty Point1Property = DependencyPropertyEx.Register<Point3D, PipeVisual3D>(nameof(Point1), new Point3D(0, 0, 0), Changed);
    public static readonly DependencyProperty Point2Property = DependencyPropertyEx.Register<Point3D, PipeVisual3D>(nameof(Point2), new Point3D(0, 0, 10), Changed);
    public static readonly DependencyProperty ThetaDivProperty = DependencyPropertyEx.Register<int, PipeVisual3D>(nameof(ThetaDiv), 36, Changed);

    public double Diameter { get => (double)GetValue(DiameterProperty); set => SetValue(DiameterProperty, value); }
    public double InnerDiameter { get => (double)GetValue(InnerDiameterProperty); set => SetValue(InnerDiameterProperty, value); }
    public Point3D Point1 { get => (Point3D)GetValue(Point1Property); set => SetValue(Point1Property, value); }
    public Point3D Point2 { get => (Point3D)GetValue(Point2Property); set => SetValue(Point2Property, value); }
    public int ThetaDiv { get => (int)GetValue(ThetaDivProperty); set => SetValue(ThetaDivProperty, value); }

    protected override MeshGeometry3D Tessellate()
    {
        var builder = new MeshBuilder(false, false, false);
        builder.AddPipe(Point1, Point2, InnerDiameter, Diameter, ThetaDiv);
        return builder.ToMesh(true);
    }
}

/// <summary>An arrow from Point1 to Point2 with a head three diameters long.</summary>
public class ArrowVisual3D : MeshElement3D
{
    public static readonly DependencyProperty DiameterProperty = DependencyPropertyEx.Register<double, ArrowVisual3D>(nameof(Diameter), 1.0, Changed);
    public static readonly DependencyProperty Point1Property = DependencyPropertyEx.Register<Point3D, ArrowVisual3D>(nameof(Point1), new Point3D(0, 0, 0), Changed);
    public static readonly DependencyProperty Point2Property = DependencyPropertyEx.Register<Point3D, ArrowVisual3D>(nameof(Point2), new Point3D(0, 0, 10), Changed);

    public double Diameter { get => (double)GetValue(DiameterProperty); set => SetValue(DiameterProperty, value); }
    public Point3D Point1 { get => (Point3D)GetValue(Point1Property); set => SetValue(Point1Property, value); }
    public Point3D Point2 { get => (Point3D)GetValue(Point2Property); set => SetValue(Point2Property, value); }

    /// <summary>
    /// The head length of 3 diameters and the 36 divisions are fixed here. HelixToolkit's
    /// ArrowVisual3D exposes both as its HeadLength and ThetaDiv properties.
    /// </summary>
    protected override MeshGeometry3D Tessellate()
    {
        var builder = new MeshBuilder(false, false, false);
        builder.AddArrow(Point1, Point2, Diameter, 3, 36);
        return builder.ToMesh(true);
    }
}

/// <summary>A flat ring sector around Center in the horizontal (x-y) plane, angles in degrees from +x.</summary>
public class PieSliceVisual3D : MeshElement3D
{
    public static readonly DependencyProperty CenterProperty = DependencyPropertyEx.Register<Point3D, PieSliceVisual3D>(nameof(Center), new Point3D(0, 0, 0), Changed);
    public static readonly DependencyProperty OuterRadiusProperty = DependencyPropertyEx.Register<double, PieSliceVisual3D>(nameof(OuterRadius), 1.0, Changed);
    public static readonly DependencyProperty InnerRadiusProperty = DependencyPropertyEx.Register<double, PieSliceVisual3D>(nameof(InnerRadius), 0.5, Changed);
    public static readonly DependencyProperty StartAngleProperty = DependencyPropertyEx.Register<double, PieSliceVisual3D>(nameof(StartAngle), 0.0, Changed);
    public static readonly DependencyProperty EndAngleProperty = DependencyPropertyEx.Register<double, PieSliceVisual3D>(nameof(EndAngle), 90.0, Changed);
    public static readonly DependencyProperty ThetaDivProperty = DependencyPropertyEx.Register<int, PieSliceVisual3D>(nameof(ThetaDiv), 20, Changed);

    public Point3D Center { get => (Point3D)GetValue(CenterProperty); set => SetValue(CenterProperty, value); }
    public double OuterRadius { get => (double)GetValue(OuterRadiusProperty); set => SetValue(OuterRadiusProperty, value); }
    public double InnerRadius { get => (double)GetValue(InnerRadiusProperty); set => SetValue(InnerRadiusProperty, value); }
    public double StartAngle { get => (double)GetValue(StartAngleProperty); set => SetValue(StartAngleProperty, value); }
    public double EndAngle { get => (double)GetValue(EndAngleProperty); set => SetValue(EndAngleProperty, value); }
    public int ThetaDiv { get => (int)GetValue(ThetaDivProperty); set => SetValue(ThetaDivProperty, value); }

    /// <summary>
    /// The slice always lies flat in the x-y plane in this stub. HelixToolkit's PieSliceVisual3D
    /// can be tilted through its Normal and UpVector properties.
    /// </summary>
    protected override MeshGeometry3D Tessellate()
    {
        var builder = new MeshBuilder(false, false, false);
        int n = Math.Max(1, ThetaDiv);
        for (int i = 0; i < n; i++)
        {
            double a0 = (StartAngle + (EndAngle - StartAngle) * i / n) * Math.PI / 180;
            double a1 = (StartAngle + (EndAngle - StartAngle) * (i + 1) / n) * Math.PI / 180;
            Vector3D d0 = new(Math.Cos(a0), Math.Sin(a0), 0), d1 = new(Math.Cos(a1), Math.Sin(a1), 0);
            builder.AddQuad(Center + d0 * InnerRadius, Center + d0 * OuterRadius, Center + d1 * OuterRadius, Center + d1 * InnerRadius);
        }

        return builder.ToMesh(true);
    }
}

/// <summary>Line segments between the points taken in pairs, drawn as thin rods of Thickness (model units).</summary>
public class LinesVisual3D : MeshElement3D
{
    public static readonly DependencyProperty PointsProperty = DependencyPropertyEx.Register<Point3DCollection?, LinesVisual3D>(nameof(Points), null, Changed);
    /// <summary>
    /// Thickness is in model units here, so the rods grow and shrink with zoom. HelixToolkit's
    /// LinesVisual3D draws screen-space lines whose Thickness is in pixels.
    /// </summary>
    public static readonly DependencyProperty ThicknessProperty = DependencyPropertyEx.Register<double, LinesVisual3D>(nameof(Thickness), 0.25, Changed);

    public LinesVisual3D() => Fill = Brushes.Black;

    public Point3DCollection? Points { get => (Point3DCollection?)GetValue(PointsProperty); set => SetValue(PointsProperty, value); }
    public double Thickness { get => (double)GetValue(ThicknessProperty); set => SetValue(ThicknessProperty, value); }

    protected override MeshGeometry3D Tessellate()
    {
        var builder = new MeshBuilder(false, false, false);
        var points = Points ?? [];
        for (int i = 0; i + 1 < points.Count; i += 2)
        {
            builder.AddPipe(points[i], points[i + 1], 0, Thickness, 8);
        }

        return builder.ToMesh(true);
    }
}

/// <summary>An ambient light and three directional lights, from the front above, the back and below.</summary>
public class DefaultLights : ModelVisual3D
{
    public DefaultLights()
    {
        var lights = new Model3DGroup();
        lights.Children.Add(new AmbientLight(Color.FromRgb(64, 64, 64)));
        lights.Children.Add(new DirectionalLight(Color.FromRgb(192, 192, 192), new Vector3D(-1, 1, -1.5)));
        lights.Children.Add(new DirectionalLight(Color.FromRgb(96, 96, 96), new Vector3D(1, -1, -0.5)));
        lights.Children.Add(new DirectionalLight(Color.FromRgb(64, 64, 64), new Vector3D(0, 0, 1)));
        Content = lights;
    }
}
