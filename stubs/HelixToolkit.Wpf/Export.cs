// Stand-in for the HelixToolkit.Wpf package (used by RalsaLio's ThreeDimensionalViewModel for screenshots).
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace HelixToolkit.Wpf;

public static class Exporters
{
    /// <summary>The save-dialog filter of the image formats Viewport3DHelper.Export writes.</summary>
    public const string Filter = "PNG image (*.png)|*.png|JPEG image (*.jpg)|*.jpg|Bitmap image (*.bmp)|*.bmp|TIFF image (*.tiff)|*.tiff|GIF image (*.gif)|*.gif";
}

public static class Viewport3DHelper
{
    /// <summary>
    /// Saves the viewport as shown, over the background brush, as an image at its on-screen size;
    /// the format follows the file's extension (PNG for any other).
    /// </summary>
    public static void Export(Viewport3D viewport, string fileName, Brush? background = null)
    {
        int width = (int)Math.Ceiling(viewport.ActualWidth), height = (int)Math.Ceiling(viewport.ActualHeight);
        if (width <= 0 || height <= 0)
        {
            throw new InvalidOperationException("The viewport has not been laid out, so there is nothing to export.");
        }

        var rect = new Rect(0, 0, width, height);
        var visual = new DrawingVisual();
        using (var context = visual.RenderOpen())
        {
            if (background != null)
            {
                context.DrawRectangle(background, null, rect);
            }

            context.DrawRectangle(new VisualBrush(viewport), null, rect);
        }

        var bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
        bitmap.Render(visual);
        BitmapEncoder encoder = Path.GetExtension(fileName).ToLowerInvariant() switch
        {
            ".jpg" or ".jpeg" => new JpegBitmapEncoder(),
            ".bmp" => new BmpBitmapEncoder(),
            ".tif" or ".tiff" => new TiffBitmapEncoder(),
            ".gif" => new GifBitmapEncoder(),
            _ => new PngBitmapEncoder()
        };
        encoder.Frames.Add(BitmapFrame.Create(bitmap));
        using var stream = File.Create(fileName);
        encoder.Save(stream);
    }
}
