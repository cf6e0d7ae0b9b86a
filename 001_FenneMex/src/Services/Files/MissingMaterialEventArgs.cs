/*
 * Holds the name, density, yield strength and modulus of a material raised with the
 * MissingMaterial event, and lets the handler answer through Action plus SelectedMaterial or
 * NewMaterial. The same file declares the three possible answers, the repository interface that
 * the file strategies read, and the save interface.
 */
using System.Linq;
using Swordfish.NET.Collections;
using UnitsNet;
using FenneMex.Models;
using FenneMex.Services.Files;

namespace FenneMex.Services.Files;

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
    /// Both material properties stay null until a handler assigns them; which one is relevant
    /// depends on Action.
    /// </summary>
    public Models.Material SelectedMaterial { get; set; } = null!;
    public Models.Material NewMaterial { get; set; } = null!;
}

public enum MissingMaterialAction
{
   Skip,
   SelectAnExistingMaterial,
   AddNewMaterial
}

public interface IMaterialTubeRepository
{
   ConcurrentObservableCollection<Material> Materials { get; }
   ConcurrentObservableCollection<Tube> Tubes { get; }
   Material AddMaterial(Material material, MissingMaterialAction defaultAction = MissingMaterialAction.Skip);
   Tube AddTube(Tube tube, MissingTubeAction defaultAction = MissingTubeAction.Skip);
}

public interface ISaveStrategy
{
   void Save(string filePath, Antenna antenna);
}
