/*
 * Maps a WindLoadSpecification to a new strategy object on each call. NoWindSpec, and any value
 * outside the named cases such as an undefined integer cast to the enum, gets
 * NoWindLoadSpecificationStrategy.
 */
namespace FenneMex.Models;

using Enumerations;

public static class WindLoadCalculationFactory
{
   public static WindLoadCalculationBase Create(WindLoadSpecification windLoadSpecification) => windLoadSpecification switch
   {
      WindLoadSpecification.EIA222C => new EIA222CSpecificationStrategy(),
      WindLoadSpecification.EIA222FG => new EIA222FGSpecificationStrategy(),
      WindLoadSpecification.UBC97ExposureB => new UBC97ExposureBSpecificationStrategy(),
      WindLoadSpecification.UBC97ExposureC => new UBC97ExposureCSpecificationStrategy(),
      WindLoadSpecification.UBC97ExposureD => new UBC97ExposureDSpecificationStrategy(),

      _ => new NoWindLoadSpecificationStrategy()
   };
}
