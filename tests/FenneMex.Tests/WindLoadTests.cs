using FenneMex.Enumerations;
using FenneMex.Models;

namespace FenneMex.Tests;

public class WindLoadTests
{
    /// <summary>
    /// The wind load of one section, the boom's 2 in × 120 in tube on both sides of the mount, at
    /// 40 mph and 40 ft: 0.00256·V² psf × area × Cd 1.2 × the standard's factor. It outweighs
    /// the element's two 0.5 in × 36 in halves, so it is the antenna's wind load. VMax is the
    /// speed at which the element's root, a 36 in cantilever, reaches the 35000 psi yield: the
    /// wind's share of the moment σ·I/c beside the half's own weight × 18 in.
    /// </summary>
    [Theory]
    [InlineData(WindLoadSpecification.NoWindSpec, 1.0)]
    [InlineData(WindLoadSpecification.EIA222C, 0.8724)]         // EIA-222-C's fixed factor
    [InlineData(WindLoadSpecification.EIA222FG, 1.303444)]      // Kz = (40/33)^(2/7) = 1.056502, Gh = 0.65 + 0.60/(40/33)^(1/7) = 1.233735
    [InlineData(WindLoadSpecification.UBC97ExposureB, 0.84)]   // UBC-97 table 16-G, Ce at 40 ft
    [InlineData(WindLoadSpecification.UBC97ExposureC, 1.31)]
    [InlineData(WindLoadSpecification.UBC97ExposureD, 1.62)]
    public void EachStandardLoadsOneSectionAndLimitsTheWindSpeed(WindLoadSpecification standard, double factor)
    {
        using var design = CalculationDesign.Yagi();
        Antenna antenna = design.Antenna.WithHeight(Length.FromFeet(40)).WithWindLoadSpecification(standard);

        double windLoad = HandWorked.Wind(40, 2, 120) * factor;
        Assert.Equal(windLoad, antenna.WindLoad().PoundsForce, windLoad * 0.005);

        double ownWeightMoment = HandWorked.Weight(0.5, 0.058, 36) * 18;
        double yieldMoment = HandWorked.YieldStrength * HandWorked.Inertia(0.5, 0.058) / 0.25;
        double windMomentAtOneMph = HandWorked.Wind(1, 0.5, 36) * factor * 18;
        double vMax = Math.Sqrt(Math.Sqrt(yieldMoment * yieldMoment - ownWeightMoment * ownWeightMoment) / windMomentAtOneMph);
        // The search stops within 1 % below the yield strength, about 0.5 % below the speed.
        Assert.InRange(antenna.VMax.MilesPerHour, vMax * 0.99, vMax * 1.005);
        Assert.Equal(antenna.VMax, design.Element.VMax);
    }

    [Theory]
    [InlineData(WindLoadSpecification.EIA222FG, 33, 1.25)]        // Kz = 1, Gh = 0.65 + 0.60
    [InlineData(WindLoadSpecification.EIA222FG, 66, 1.454813)]    // Kz = 2^(2/7) = 1.219014, Gh = 0.65 + 0.60/2^(1/7) = 1.193434
    [InlineData(WindLoadSpecification.EIA222FG, 1000, 2.627890)]  // Kz held at 2.58, Gh = 0.65 + 0.60/(1000/33)^(1/7) = 1.018562
    [InlineData(WindLoadSpecification.UBC97ExposureB, 20, 0.67)]  // UBC-97 table 16-G
    [InlineData(WindLoadSpecification.UBC97ExposureC, 60, 1.43)]
    [InlineData(WindLoadSpecification.UBC97ExposureD, 100, 1.88)]
    [InlineData(WindLoadSpecification.EIA222C, 1000, 0.8724)]     // no height factor
    [InlineData(WindLoadSpecification.NoWindSpec, 1000, 1.0)]
    public void HeightFactorsFollowTheStandard(WindLoadSpecification standard, double feet, double factor)
    {
        using var design = CalculationDesign.Yagi();
        Antenna antenna = design.Antenna.WithWindLoadSpecification(standard).WithHeight(Length.FromFeet(feet));

        double windLoad = HandWorked.Wind(40, 2, 120) * factor;
        Assert.Equal(windLoad, antenna.WindLoad().PoundsForce, windLoad * 0.005);
    }
}
