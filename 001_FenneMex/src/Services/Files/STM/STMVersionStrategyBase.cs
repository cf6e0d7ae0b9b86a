/*
 * Gives versioned STM file strategies shared access to the material and tube repository and to the
 * file strategy that owns the measurement system. Derived classes reach the repository's Materials
 * and Tubes collections through properties that look them up on every access. They read and write
 * MeasurementSystem through BaseStrategy, so that setting is state shared with the base strategy.
 * Two static helpers turn a WindLoadSpecification into a numeric code from 0 to 5 and back.
 */
using Swordfish.NET.Collections;
using FenneMex.Enumerations;
using FenneMex.Models;

namespace FenneMex.Services.Files.STM
{
    /// <summary>
    /// Performs IO operations on serialization, deserialization of Material and
    /// Tubes registered in an instance, as well as the Antenna model of an instance.
    /// </summary>
    internal abstract class STMVersionStrategyBase
    {
        /// <summary>
        /// Constructors a derived instance of type <see cref="STMVersionStrategyBase"/>.
        /// </summary>
        protected STMVersionStrategyBase(IMaterialTubeRepository repository, FileStrategyBase baseStrategy)
        {
            Repository = repository;
            BaseStrategy = baseStrategy;
        }

        protected IMaterialTubeRepository Repository { get; }

        protected FileStrategyBase BaseStrategy { get; }

        /// <summary>
        /// Looks up Repository on each access rather than keeping its own reference, so it follows
        /// whatever collection the repository exposes at that moment.
        /// </summary>
        protected ConcurrentObservableCollection<Material> Materials => Repository.Materials;

        protected ConcurrentObservableCollection<Tube> Tubes => Repository.Tubes;

        /// <summary>
        /// The setter writes into BaseStrategy, so a value set here is what BaseStrategy and
        /// anything else holding it will see.
        /// </summary>
        protected MeasurementSystem MeasurementSystem
        {
            get { return BaseStrategy.MeasurementSystem; }
            set { BaseStrategy.MeasurementSystem = value; }
        }

        protected static WindLoadSpecification DecodeWindLoadSpecificationEnum(double windSpec)
        {
            WindLoadSpecification specification;
            // Matches exact values only: 2.5 or 6 falls to default and reads as NoWindSpec, the
            // same result as code 0.
            switch (windSpec)
            {
                case 0:
                    specification = WindLoadSpecification.NoWindSpec;
                    break;
                case 1:
                    specification = WindLoadSpecification.EIA222C;
                    break;
                case 2:
                    specification = WindLoadSpecification.EIA222FG;
                    break;
                case 3:
                    specification = WindLoadSpecification.UBC97ExposureB;
                    break;
                case 4:
                    specification = WindLoadSpecification.UBC97ExposureC;
                    break;
                case 5:
                    specification = WindLoadSpecification.UBC97ExposureD;
                    break;
                default:
                    specification = WindLoadSpecification.NoWindSpec;
                    break;
            }

            return specification;
        }

        /// <summary>
        /// Inverse of DecodeWindLoadSpecificationEnum for the six named values; for example,
        /// UBC97ExposureC encodes to 4, and 4 decodes back to UBC97ExposureC. Any other enum value
        /// is written as 0.
        /// </summary>
        protected static double EncodeWindLoadSpecification(WindLoadSpecification spec)
        {
            double encodedValue;
            switch (spec)
            {
                case WindLoadSpecification.NoWindSpec:
                    encodedValue = 0;
                    break;
                case WindLoadSpecification.EIA222C:
                    encodedValue = 1;
                    break;
                case WindLoadSpecification.EIA222FG:
                    encodedValue = 2;
                    break;
                case WindLoadSpecification.UBC97ExposureB:
                    encodedValue = 3;
                    break;
                case WindLoadSpecification.UBC97ExposureC:
                    encodedValue = 4;
                    break;
                case WindLoadSpecification.UBC97ExposureD:
                    encodedValue = 5;
                    break;
                default:
                    encodedValue = 0;
                    break;
            }

            return encodedValue;
        }
    }
}
