/*
 * Adjusts the base wind load for height. It multiplies by an exposure factor Kz and a gust factor
 * Gh, both computed from the prerequisites' height, and returns the result in pound-force.
 */
using UnitsNet;

namespace FenneMex.Models
{
    public class EIA222FGSpecificationStrategy : WindLoadCalculationBase
    {
        public override Force WindLoad(Section section, CalculationPrerequisites calculationPrerequisites)
        {
            // At 33 ft, Kz is 1.0 and Gh is 0.65 + 0.6 = 1.25, so the base load is raised by 25%.
            return (base.WindLoad(section, calculationPrerequisites) * Kz(calculationPrerequisites.Height) * Gh(calculationPrerequisites.Height)).ToUnit(UnitsNet.Units.ForceUnit.PoundForce);
        }

        private static readonly double MinKz = 1.0;
        private static readonly double MaxKz = 2.58;

        private static double Kz(Length height)
        {
            // Below 33 ft, Kz is held at 1.0.
            if ((height.Feet) < 33.0) return MinKz;
            // For example, at 132 ft the ratio is 4 and Kz is 4^(1/3.5), about 1.49. The cap of
            // 2.58 applies only at much greater heights.
            double kz = Math.Pow((height.Feet) / 33.0, (1.0 / 3.5));
            if (kz > MaxKz) return MaxKz;
            return kz;
        }

        private static double Gh(Length height)
        {
            // Gh falls as height rises. At 132 ft it is 0.65 + 0.6/4^(1/7), about 1.14.
            return 0.65 + (0.6 / Math.Pow((height.Feet) / 33.0, (1.0 / 7.0)));
        }
    }
}
