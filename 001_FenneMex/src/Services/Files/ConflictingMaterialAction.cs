/*
 * Three ways to handle a conflicting material: skip, keep the existing material, or update it from
 * file values.
 */
namespace FenneMex.Services.Files;

public enum ConflictingMaterialAction
{
   Skip,
   UseExistingMaterial,
   UpdateWithFileValues
}
