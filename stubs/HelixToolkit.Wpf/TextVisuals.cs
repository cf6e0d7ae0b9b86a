// Stand-in for the HelixToolkit.Wpf package (used by RalsaLio's ThreeDimensionalViewModel).
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf;

/// <summary>
/// Text drawn on a flat panel centred on Position, standing upright (along +z) and facing -y,
/// the side the viewport's camera starts from. Height is the line height in model units.
/// </summary>
public class TextVisual3D : ModelVisual3D
{
    public static readonly DependencyProperty PositionProperty = DependencyPropertyEx.Register<Point3D, TextVisual3D>(nameof(Position), new Point3D(0, 0, 0), Changed);
    public static readonly DependencyProperty HeightProperty = DependencyPropertyEx.Register<double, TextVisual3D>(nameof(Height), 1.0, Changed);
    public static readonly DependencyProperty TextProperty = DependencyPropertyEx.Register<string?, TextVisual3D>(nameof(Text), null, Changed);

    public Point3D Position { get => (Point3D)GetValue(PositionProperty); set => SetValue(PositionProperty, value); }
    public double Height { get => (double)GetValue(HeightProperty); set => SetValue(HeightProperty, value); }
    public string? Text { get => (string?)GetValue(TextProperty); set => SetValue(TextProperty, value); }

    private static void Changed(TextVisual3D visual, DependencyPropertyChangedEventArgs e)
    {
        visual.Content = null;
        if (!string.IsNullOrEmpty(visual.Text))
        {
            var label = TextPanel.Create(visual.Text, 12, Brushes.Black, null, 0, default);
            visual.Content = TextPanel.Place(label.Brush, label.Size, visual.Height / label.TextHeight, visual.Position);
        }
    }
}

/// <summary>One label of a BillboardTextGroupVisual3D.</summary>
public class BillboardTextItem
{
    public string? Text { get; set; }

    public Point3D Position { get; set; }
}

/// <summary>
/// Labels in a box (Background, a Foreground border of BorderThickness, Padding) at each item's
/// Position moved by Offset, with a pin in PinBrush back to the Position. Sizes are in pixels, a
/// pixel taken as 1/7 of a model unit (a 14-pixel font is about 2 units high). The panels face -y
/// like TextVisual3D. IsEnabled false hides the labels.
/// </summary>
public class BillboardTextGroupVisual3D : ModelVisual3D
{
    private const double PixelSize = 1.0 / 7;

    public static readonly DependencyProperty ItemsProperty = DependencyPropertyEx.Register<IList<BillboardTextItem>?, BillboardTextGroupVisual3D>(nameof(Items), null, Changed);
    public static readonly DependencyProperty BackgroundProperty = DependencyPropertyEx.Register<Brush?, BillboardTextGroupVisual3D>(nameof(Background), null, Changed);
    public static readonly DependencyProperty ForegroundProperty = DependencyPropertyEx.Register<Brush, BillboardTextGroupVisual3D>(nameof(Foreground), Brushes.Black, Changed);
    public static readonly DependencyProperty PinBrushProperty = DependencyPropertyEx.Register<Brush?, BillboardTextGroupVisual3D>(nameof(PinBrush), null, Changed);
    public static readonly DependencyProperty BorderThicknessProperty = DependencyPropertyEx.Register<Thickness, BillboardTextGroupVisual3D>(nameof(BorderThickness), default, Changed);
    public static readonly DependencyProperty FontSizeProperty = DependencyPropertyEx.Register<double, BillboardTextGroupVisual3D>(nameof(FontSize), 12.0, Changed);
    public static readonly DependencyProperty PaddingProperty = DependencyPropertyEx.Register<Thickness, BillboardTextGroupVisual3D>(nameof(Padding), default, Changed);
    public static readonly DependencyProperty OffsetProperty = DependencyPropertyEx.Register<Vector, BillboardTextGroupVisual3D>(nameof(Offset), default, Changed);
    public static readonly DependencyProperty IsEnabledProperty = DependencyPropertyEx.Register<bool, BillboardTextGroupVisual3D>(nameof(IsEnabled), true, Changed);

    public IList<BillboardTextItem>? Items { get => (IList<BillboardTextItem>?)GetValue(ItemsProperty); set => SetValue(ItemsProperty, value); }
    public Brush? Background { get => (Brush?)GetValue(BackgroundProperty); set => SetValue(BackgroundProperty, value); }
    public Brush Foreground { get => (Brush)GetValue(ForegroundProperty); set => SetValue(ForegroundProperty, value); }
    public Brush? PinBrush { get => (Brush?)GetValue(PinBrushProperty); set => SetValue(PinBrushProperty, value); }
    public Thickness BorderThickness { get => (Thickness)GetValue(BorderThicknessProperty); set => SetValue(BorderThicknessProperty, value); }
    public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
    public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }

    /// <summary>Screen-style offset in pixels: +X to the right, +Y downward.</summary>
    public Vector Offset { get => (Vector)GetValue(OffsetProperty); set => SetValue(OffsetProperty, value); }
    public bool IsEnabled { get => (bool)GetValue(IsEnabledProperty); set => SetValue(IsEnabledProperty, value); }

    private static void Changed(BillboardTextGroupVisual3D visual, DependencyPropertyChangedEventArgs e) => visual.Content = visual.Build();

    private Model3DGroup? Build()
    {
        if (!IsEnabled || Items == null)
        {
            return null;
        }

        var group = new Model3DGroup();
        foreach (var item in Items.Where(i => !string.IsNullOrEmpty(i.Text)))
        {
            var label = TextPanel.Create(item.Text!, FontSize, Foreground, Background, BorderThickness.Left, Padding);
            var center = item.Position + new Vector3D(Offset.X, 0, -Offset.Y) * PixelSize;
            if (PinBrush != null && Offset.Length > 0)
            {
                var pin = new MeshBuilder(false, false, false);
                pin.AddPipe(item.Position, center, 0, PixelSize * 1.5, 6);
                group.Children.Add(new GeometryModel3D(pin.ToMesh(true), new DiffuseMaterial(PinBrush)));
            }

            group.Children.Add(TextPanel.Place(label.Brush, label.Size, PixelSize, center));
        }

        return group;
    }
}

/// <summary>Draws text (in a box) into a brush, and puts such a brush on an upright panel.</summary>
internal static class TextPanel
{
    public static (Brush Brush, Size Size, double TextHeight) Create(string text, double fontSize, Brush foreground, Brush? background, double border, Thickness padding)
    {
        var formatted = new FormattedText(text, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
            new Typeface("Segoe UI"), fontSize, foreground, 1.0);
        var size = new Size(formatted.Width + padding.Left + padding.Right + 2 * border, formatted.Height + padding.Top + padding.Bottom + 2 * border);
        var drawing = new DrawingGroup();
        using (var context = drawing.Open())
        {
            var pen = border > 0 ? new Pen(foreground, border) : null;
            context.DrawRectangle(background ?? Brushes.Transparent, pen, new Rect(border / 2, border / 2, size.Width - border, size.Height - border));
            context.DrawText(formatted, new Point(border + padding.Left, border + padding.Top));
        }

        var brush = new DrawingBrush(drawing) { Viewbox = new Rect(size), ViewboxUnits = BrushMappingMode.Absolute, Stretch = Stretch.Fill };
        return (brush, size, formatted.Height);
    }

    /// <summary>A panel size × scale model units centred on center, in the x-z plane, front facing -y, seen from both sides.</summary>
    public static GeometryModel3D Place(Brush brush, Size size, double scale, Point3D center)
    {
        double w = size.Width * scale / 2, h = size.Height * scale / 2;
        var mesh = new MeshGeometry3D
        {
            Positions = [center + new Vector3D(-w, 0, -h), center + new Vector3D(w, 0, -h), center + new Vector3D(w, 0, h), center + new Vector3D(-w, 0, h)],
            TextureCoordinates = [new Point(0, 1), new Point(1, 1), new Point(1, 0), new Point(0, 0)],
            TriangleIndices = [0, 1, 2, 0, 2, 3]
        };
        var material = new DiffuseMaterial(brush);
        return new GeometryModel3D(mesh, material) { BackMaterial = material };
    }
}
