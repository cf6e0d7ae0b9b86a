// Stand-in for the HelixToolkit.Wpf package (used by RalsaLio's ThreeDimensional view and ThreeDimensionalViewModel).
using System.Collections;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf;

/// <summary>
/// A Viewport3D in a Border (Background shows behind the scene) with a perspective camera, z up.
/// The visuals are the XAML children plus those of ItemsSource (kept in step with a collection
/// that raises changes). Mouse: left or right drag rotates about the target point, middle drag
/// pans, the wheel zooms.
/// </summary>
[ContentProperty(nameof(Children))]
public class HelixViewport3D : Border
{
    public static readonly DependencyProperty ItemsSourceProperty = DependencyPropertyEx.Register<IEnumerable?, HelixViewport3D>(nameof(ItemsSource), null, (s, e) => s.OnItemsSourceChanged(e));

    public static readonly DependencyProperty ZoomExtentsWhenLoadedProperty = DependencyPropertyEx.Register<bool, HelixViewport3D>(nameof(ZoomExtentsWhenLoaded), false);

    private readonly List<Visual3D> sourceVisuals = [];
    private Point lastMouse;

    public HelixViewport3D()
    {
        Background = Brushes.Transparent;
        // Only a bare Viewport3D is built here. HelixToolkit's HelixViewport3D builds its view
        // from a control template that also shows overlays such as a view cube.
        Viewport = new Viewport3D
        {
            Camera = new PerspectiveCamera(new Point3D(0, -100, 60), new Vector3D(0, 100, -60), new Vector3D(0, 0, 1), 45)
        };
        Child = Viewport;
        Loaded += (_, _) =>
        {
            if (ZoomExtentsWhenLoaded)
            {
                ZoomExtents();
            }
        };
    }

    public Viewport3D Viewport { get; }

    public Visual3DCollection Children => Viewport.Children;

    /// <summary>
    /// The camera is always perspective in this stub. HelixToolkit's viewport can switch to an
    /// orthographic camera through its Orthographic property, so its Camera is typed as a
    /// ProjectionCamera.
    /// </summary>
    public PerspectiveCamera Camera => (PerspectiveCamera)Viewport.Camera;

    /// <summary>Visual3D items shown after the XAML children.</summary>
    public IEnumerable? ItemsSource
    {
        get => (IEnumerable?)GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    public bool ZoomExtentsWhenLoaded
    {
        get => (bool)GetValue(ZoomExtentsWhenLoadedProperty);
        set => SetValue(ZoomExtentsWhenLoadedProperty, value);
    }

    /// <summary>
    /// Moves the camera back along its look direction until the bounds of all visuals fit the
    /// view, the look direction aimed at their centre, over animationTime milliseconds.
    /// </summary>
    public void ZoomExtents(double animationTime = 0)
    {
        var bounds = Rect3D.Empty;
        foreach (var visual in Children)
        {
            bounds.Union(Bounds(visual));
        }

        if (bounds.IsEmpty)
        {
            return;
        }

        var center = new Point3D(bounds.X + bounds.SizeX / 2, bounds.Y + bounds.SizeY / 2, bounds.Z + bounds.SizeZ / 2);
        double radius = Math.Max(new Vector3D(bounds.SizeX, bounds.SizeY, bounds.SizeZ).Length / 2, 1e-3);
        // FieldOfView is horizontal; a view wider than tall fits by its vertical angle.
        double aspect = ActualWidth > 0 && ActualHeight > 0 ? Math.Min(1, ActualHeight / ActualWidth) : 1;
        double halfAngle = Math.Atan(Math.Tan(Camera.FieldOfView * Math.PI / 360) * aspect);
        var direction = Camera.LookDirection;
        direction.Normalize();
        direction *= radius / Math.Sin(halfAngle);
        MoveCamera(center - direction, direction, animationTime);
    }

    private static Rect3D Bounds(Visual3D visual)
    {
        var bounds = VisualTreeHelper.GetContentBounds(visual);
        bounds.Union(VisualTreeHelper.GetDescendantBounds(visual));
        if (bounds.IsEmpty)
        {
            return bounds;
        }

        return visual.Transform?.TransformBounds(bounds) ?? bounds;
    }

    private void MoveCamera(Point3D position, Vector3D lookDirection, double animationTime)
    {
        var camera = Camera;
        var fromPosition = camera.Position;
        var fromLook = camera.LookDirection;
        camera.BeginAnimation(ProjectionCamera.PositionProperty, null);
        camera.BeginAnimation(ProjectionCamera.LookDirectionProperty, null);
        camera.Position = position;
        camera.LookDirection = lookDirection;
        if (animationTime > 0)
        {
            var duration = TimeSpan.FromMilliseconds(animationTime);
            camera.BeginAnimation(ProjectionCamera.PositionProperty, new Point3DAnimation(fromPosition, position, duration) { FillBehavior = FillBehavior.Stop });
            camera.BeginAnimation(ProjectionCamera.LookDirectionProperty, new Vector3DAnimation(fromLook, lookDirection, duration) { FillBehavior = FillBehavior.Stop });
        }
    }

    private void OnItemsSourceChanged(DependencyPropertyChangedEventArgs e)
    {
        if (e.OldValue is INotifyCollectionChanged oldSource)
        {
            oldSource.CollectionChanged -= OnSourceCollectionChanged;
        }

        if (e.NewValue is INotifyCollectionChanged newSource)
        {
            newSource.CollectionChanged += OnSourceCollectionChanged;
        }

        Resync();
    }

    private void OnSourceCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems != null && e.NewStartingIndex == sourceVisuals.Count)
        {
            foreach (var visual in e.NewItems.OfType<Visual3D>())
            {
                sourceVisuals.Add(visual);
                Children.Add(visual);
            }
        }
        else
        {
            Resync();
        }
    }

    private void Resync()
    {
        foreach (var visual in sourceVisuals)
        {
            Children.Remove(visual);
        }

        sourceVisuals.Clear();
        foreach (var visual in ItemsSource?.OfType<Visual3D>() ?? [])
        {
            sourceVisuals.Add(visual);
            Children.Add(visual);
        }
    }

    /// <summary>
    /// The mouse buttons are fixed here: left or right drag rotates, middle drag pans and the wheel
    /// zooms. HelixToolkit's HelixViewport3D takes its mouse bindings from gesture properties such
    /// as RotateGesture and PanGesture, which can be reassigned.
    /// </summary>
    protected override void OnMouseDown(MouseButtonEventArgs e)
    {
        base.OnMouseDown(e);
        lastMouse = e.GetPosition(this);
        CaptureMouse();
    }

    protected override void OnMouseUp(MouseButtonEventArgs e)
    {
        base.OnMouseUp(e);
        if (e.LeftButton == MouseButtonState.Released && e.RightButton == MouseButtonState.Released && e.MiddleButton == MouseButtonState.Released)
        {
            ReleaseMouseCapture();
        }
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
        base.OnMouseMove(e);
        var position = e.GetPosition(this);
        var delta = position - lastMouse;
        lastMouse = position;
        var camera = Camera;
        var target = camera.Position + camera.LookDirection;
        if (e.MiddleButton == MouseButtonState.Pressed)
        {
            // Pan: the scene follows the mouse at the target's distance.
            var right = Vector3D.CrossProduct(camera.LookDirection, camera.UpDirection);
            right.Normalize();
            var up = Vector3D.CrossProduct(right, camera.LookDirection);
            up.Normalize();
            double scale = 2 * camera.LookDirection.Length * Math.Tan(camera.FieldOfView * Math.PI / 360) / Math.Max(ActualWidth, 1);
            MoveCamera(camera.Position - right * delta.X * scale + up * delta.Y * scale, camera.LookDirection, 0);
        }
        else if (e.LeftButton == MouseButtonState.Pressed || e.RightButton == MouseButtonState.Pressed)
        {
            // Rotate about the target: around the up axis for x, around the camera's right axis for y.
            var right = Vector3D.CrossProduct(camera.LookDirection, camera.UpDirection);
            var rotation = new RotateTransform3D(new AxisAngleRotation3D(camera.UpDirection, -delta.X * 0.5));
            var look = rotation.Transform(camera.LookDirection);
            right = rotation.Transform(right);
            var tilted = new RotateTransform3D(new AxisAngleRotation3D(right, -delta.Y * 0.5)).Transform(look);
            if (Vector3D.AngleBetween(tilted, camera.UpDirection) is > 1 and < 179)
            {
                look = tilted;
            }

            MoveCamera(target - look, look, 0);
        }
    }

    protected override void OnMouseWheel(MouseWheelEventArgs e)
    {
        base.OnMouseWheel(e);
        var camera = Camera;
        var target = camera.Position + camera.LookDirection;
        var look = camera.LookDirection * Math.Pow(0.999, e.Delta);
        MoveCamera(target - look, look, 0);
    }
}
