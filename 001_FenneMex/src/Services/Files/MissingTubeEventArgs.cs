/*
 * Holds the shape, X and Y dimensions, thickness and material name of a tube raised with the
 * MissingTube event. The handler answers through Action and SelectedTube or NewTube, both of which
 * stay null until set.
 */
using FenneMex.Services.Files;

namespace FenneMex.Services.Files;

public class MissingTubeEventArgs : EventArgs
{
    public MissingTubeEventArgs(Models.Shape shape, UnitsNet.Length dimensionX, UnitsNet.Length dimensionY, UnitsNet.Length thickness, string materialName)
    {
        Shape = shape;
        DimensionX = dimensionX;
        DimensionY = dimensionY;
        Thickness = thickness;
        MaterialName = materialName;
    }

    public Models.Shape Shape { get; }
    public UnitsNet.Length DimensionX { get; }
    public UnitsNet.Length DimensionY { get; }
    public UnitsNet.Length Thickness { get; }
    public string MaterialName { get; }
    public MissingTubeAction Action { get; set; }
    public Models.Tube SelectedTube { get; set; } = null!;
    public Models.Tube NewTube { get; set; } = null!;
}
