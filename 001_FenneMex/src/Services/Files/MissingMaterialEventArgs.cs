using FenneMex.Services.Files;

namespace FenneMex.Services.Files;

/// <summary>
/// Describes a material named in a file but absent from the repository; the handler sets Action and
/// fills SelectedMaterial or NewMaterial.
/// </summary>
public class MissingMaterialEventArgs : EventArgs
{
    public MissingMaterialEventArgs(string materialName, UnitsNet.Density density, UnitsNet.Pressure yieldStrength, UnitsNet.Pressure modulusOfElasticity)
    {
        MaterialName = materialName;
        Density = density;
        YieldStrength = yieldStrength;
        ModulusOfElasticity = modulusOfElasticity;
    }

    public string MaterialName { get; }
    public UnitsNet.Density Density { get; }
    public UnitsNet.Pressure YieldStrength { get; }
    public UnitsNet.Pressure ModulusOfElasticity { get; }
    public MissingMaterialAction Action { get; set; }
    /// <summary>
    /// Left null until a handler assigns it, so callers must check Action before reading it.
    /// </summary>
    public Models.Material SelectedMaterial { get; set; } = null!;
    public Models.Material NewMaterial { get; set; } = null!;
}
