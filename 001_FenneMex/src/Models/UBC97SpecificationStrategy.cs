/*
 * Wind load under this specification is the base class load multiplied by the exposure coefficient
 * Ce at the prerequisite height, expressed in pound-force. Subclasses supply Ce for each exposure.
 */
using UnitsNet;
using UnitsNet.Units;

namespace FenneMex.Models {
    public abstract class UBC97SpecificationStrategy : WindLoadCalculationBase {

        public UBC97SpecificationStrategy(UBC97Exposure exposure) => this.exposure = exposure;

        public abstract double Ce(Length height);

        public override Force WindLoad(Section section, CalculationPrerequisites calculationPrerequisites) =>
            (base.WindLoad(section, calculationPrerequisites) * Ce(calculationPrerequisites.Height)).ToUnit(ForceUnit.PoundForce);

        private readonly UBC97Exposure exposure;
    }
}
