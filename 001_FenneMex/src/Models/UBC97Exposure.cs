/*
 * Three exposure categories, each tagged with a localized description key.
 */
namespace FenneMex.Models;

public enum UBC97Exposure
{
   [LocalizedDescription("ExposureB")]
   ExposureB,
   [LocalizedDescription("ExposureC")]
   ExposureC,
   [LocalizedDescription("ExposureD")]
   ExposureD
}
