/*
 * Exposure B: Ce = 0.2535 × height in feet ^ 0.3238, about 0.61 at 15 ft and 0 at ground level.
 */
using System;

using UnitsNet;
using UnitsNet.Units;

namespace FenneMex.Models {
    public class UBC97ExposureBSpecificationStrategy : UBC97SpecificationStrategy {
        public UBC97ExposureBSpecificationStrategy() : base(UBC97Exposure.ExposureB) { }
        public override double Ce(Length height) => 0.2535 * Math.Pow(height.Feet, 0.3238);
    }
}
