/*
 * Holds a material name with the stored and file versions that disagree, raised with the
 * ConflictingMaterial event; the handler records its choice in the settable Action.
 */
using FenneMex.Services.Files;

namespace FenneMex.Services.Files;

public class ConflictingMaterialEventArgs : EventArgs
{
    public ConflictingMaterialEventArgs(string materialName,
        Models.Material existingMaterial,
        Models.Material fileMaterial)
    {
        MaterialName = materialName;
        ExistingMaterial = existingMaterial;
        FileMaterial = fileMaterial;
    }

    public string MaterialName { get; }
    public Models.Material ExistingMaterial { get; }
    public Models.Material FileMaterial { get; }
    public ConflictingMaterialAction Action { get; set; }
}
