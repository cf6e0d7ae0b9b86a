/*
 * Exposure D: Ce = 0.8923 × height in feet ^ 0.1615, about 1.38 at 15 ft and 0 at ground level.
 */
using System;

using UnitsNet;
using UnitsNet.Units;

namespace FenneMex.Models {
    public class UBC97ExposureDSpecificationStrategy : UBC97SpecificationStrategy {
        public UBC97ExposureDSpecificationStrategy() : base(UBC97Exposure.ExposureD) { }
        public override double Ce(Length height) => 0.8923 * Math.Pow(height.Feet, 0.1615);
    }
}
