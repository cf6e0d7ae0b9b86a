/*
 * Contract for a wind load strategy: the maximum wind speed for a set of sections, and the force
 * on one section.
 */
namespace FenneMex.Models;

#region Configure a wind load strategy
public interface IWindLoadCalculation
{
   Speed MaxWindVelocityFromSections(SectionsBase sections);
   Force WindLoad(Section section, CalculationPrerequisites calculationPrerequisites);
}
#endregion
