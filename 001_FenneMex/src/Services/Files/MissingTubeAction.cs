/*
 * Three ways to handle a missing tube: skip, select an existing tube, or add a new one.
 */
namespace FenneMex.Services.Files;

public enum MissingTubeAction
{
   Skip,
   SelectAnExistingTube,
   AddNewTube
}
