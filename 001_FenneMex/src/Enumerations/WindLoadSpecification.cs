/*
 * Wind load specifications a calculation can select, each with a localized description key;
 * WindLoadCalculationFactory turns every value into a calculation strategy.
 */
using System;

namespace FenneMex.Enumerations;

[Serializable]
public enum WindLoadSpecification
{
   [LocalizedDescription("NoWindSpec")]
   NoWindSpec,
   [LocalizedDescription("EIA222C")]
   EIA222C,
   [LocalizedDescription("EIA222FG")]
   EIA222FG,
   [LocalizedDescription("UBC97ExposureB")]
   UBC97ExposureB,
   [LocalizedDescription("UBC97ExposureC")]
   UBC97ExposureC,
   [LocalizedDescription("UBC97ExposureD")]
   UBC97ExposureD,
}
