/*
 * Exposure C: Ce = 0.5862 × height in feet ^ 0.2187, about 1.06 at 15 ft and 0 at ground level.
 */
using System;

using UnitsNet;
using UnitsNet.Units;

namespace FenneMex.Models {
    public class UBC97ExposureCSpecificationStrategy : UBC97SpecificationStrategy {
        public UBC97ExposureCSpecificationStrategy() : base(UBC97Exposure.ExposureC) { }
        public override double Ce(Length height) => 0.5862 * Math.Pow(height.Feet, 0.2187);
    }
}
