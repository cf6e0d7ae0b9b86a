// Stand-in for the HelixToolkit.Wpf package (used by RalsaLio's Models/TubeVisual3D and this stand-in's visuals).
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf;

public static class MaterialHelper
{
    /// <summary>
    /// A diffuse material of the brush with a specular highlight of the given power, its brightness
    /// given by specularIntensity (0-255).
    /// </summary>
    public static Material CreateMaterial(Brush? brush, double specularPower = 100, byte specularIntensity = 255)
    {
        var group = new MaterialGroup();
        group.Children.Add(new DiffuseMaterial(brush ?? Brushes.Gray));
        if (specularPower > 0)
        {
            var gray = new SolidColorBrush(Color.FromRgb(specularIntensity, specularIntensity, specularIntensity));
            gray.Freeze();
            group.Children.Add(new SpecularMaterial(gray, specularPower));
        }

        return group;
    }
}
