/*
 * Data contract for the current antenna and the shared material and tube collections. It loads and
 * saves values of type T, loads and saves materials and tubing, and exposes license information.
 * Events report missing materials, missing tubes, conflicting materials and antenna changes.
 */
using System.ComponentModel;
using Swordfish.NET.Collections;
using FenneMex.Models;
using FenneMex.Services.Files;

namespace FenneMex.Services;

/// <summary>
/// Used to save distribute, gather and tabulate data from a source external to the application.
/// </summary>
/// <typeparam name="T">The type of object to use to tabulate and distribute data.</typeparam>
public interface IDataService<T>
{
   event EventHandler<MissingMaterialEventArgs> MissingMaterial;
   event EventHandler<MissingTubeEventArgs> MissingTube;
   event EventHandler<ConflictingMaterialEventArgs> ConflictingMaterial;
   event EventHandler<Antenna> AntennaChanged;
   Antenna Antenna { get; }
   /// <summary>
   /// Concurrent observable collections, so binding code receives change notifications when
   /// materials or tubes are added or removed.
   /// </summary>
   ConcurrentObservableCollection<Material> Materials { get; }
   ConcurrentObservableCollection<Tube> Tubes { get; }
   bool IsLicensed { get; }
   LicenseInfo License { get; }
   string DefaultTubingFile { get; set; }

   bool CanDeleteMaterial(Material material);
   /// <summary>
   /// Unless the caller passes another MissingMaterialAction, the default is Skip; AddTube follows
   /// the same pattern with MissingTubeAction.
   /// </summary>
   Material AddMaterial(Material material, MissingMaterialAction defaultAction = MissingMaterialAction.Skip);
   void RemoveMaterial(Material material);
   Tube AddTube(Tube tube, MissingTubeAction defaultAction = MissingTubeAction.Skip);
   void RemoveTube(Tube tube);
   Part AddPart(Tube tube, Part part);
   void RemovePart(Tube tube, Part part);
   void LoadMaterialsAndTubing(string filename);
   void Reset();
   Task SaveMaterialsAndTubing();
   Task LoadRALDEVANMaterialsAndTubing();
   T Load(string fileName);
   void Save(string fileName, T type);
   void ImportLicense(string filePath);
   /// <summary>
   /// Progress reporting and cancellation are both optional; passing no progress object means no
   /// text updates are sent.
   /// </summary>
   Task<Antenna> LoadAsync(string filePath, IProgress<string> progress = null, CancellationToken cancellationToken = default);
}
