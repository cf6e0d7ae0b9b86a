/*
 * Scales the base wind load by a fixed gust factor and returns the result in pound-force. For
 * example, a 100 lbf base load becomes 87.24 lbf.
 */
namespace FenneMex.Models
{
    public class EIA222CSpecificationStrategy : WindLoadCalculationBase
    {
        private static double GustFactor => 0.8724;

        public override UnitsNet.Force WindLoad(Section section, CalculationPrerequisites calculationPrerequisites)
        {
            return (base.WindLoad(section, calculationPrerequisites) * GustFactor).ToUnit(UnitsNet.Units.ForceUnit.PoundForce);
        }
    }
}
