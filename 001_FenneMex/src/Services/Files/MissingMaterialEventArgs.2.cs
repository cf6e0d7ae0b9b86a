using System.Linq;
using Swordfish.NET.Collections;
using UnitsNet;
using FenneMex.Models;

namespace FenneMex.Services.Files;
/// <summary>
/// The choice when a loaded file names an unknown material.
/// </summary>
public enum MissingMaterialAction
{
   Skip,
   SelectAnExistingMaterial,
   AddNewMaterial
}

/// <summary>
/// The materials and tubes that loaded files are matched against.
/// </summary>
public interface IMaterialTubeRepository
{
   ConcurrentObservableCollection<Material> Materials { get; }
   ConcurrentObservableCollection<Tube> Tubes { get; }
   /// <summary>
   /// Add and resolve a missing entry using defaultAction.
   /// </summary>
   Material AddMaterial(Material material, MissingMaterialAction defaultAction = MissingMaterialAction.Skip);
   Tube AddTube(Tube tube, MissingTubeAction defaultAction = MissingTubeAction.Skip);
}

public interface ISaveStrategy
{
   void Save(string filePath, Antenna antenna);
}
