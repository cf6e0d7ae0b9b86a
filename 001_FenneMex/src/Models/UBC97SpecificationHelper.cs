/*
 * Holds two fixed lookup tables as static members. One maps a height range to exposure B, C and D
 * coefficients; the other maps a basic wind speed range to a stagnation pressure. Each lookup
 * checks for negative input and then returns the first row whose range contains the value.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

using UnitsNet;
using UnitsNet.Units;

namespace FenneMex.Models {
    public abstract class UBC97SpecificationHelper {

        /// <summary>
        /// The rows run upward in feet. The last row repeats the 300–400 ft coefficients, so any
        /// height above 400 ft up to 99999.9 ft gets 1.80, 2.19 and 2.34.
        /// </summary>
        private static readonly ReadOnlyCollection<UBC97Table16GItem> UBC97Table16Items =
            new(new List<UBC97Table16GItem> {
                new UBC97Table16GItem( Length.FromFeet(0),     Length.FromFeet(15),   0.62, 1.06, 1.39),
                new UBC97Table16GItem( Length.FromFeet(15),    Length.FromFeet(20),   0.67, 1.13, 1.45),
                new UBC97Table16GItem( Length.FromFeet(20),    Length.FromFeet(25),   0.72, 1.19, 1.50),
                new UBC97Table16GItem( Length.FromFeet(25),    Length.FromFeet(30),   0.76, 1.23, 1.54),
                new UBC97Table16GItem( Length.FromFeet(30),    Length.FromFeet(40),   0.84, 1.31, 1.62),
                new UBC97Table16GItem( Length.FromFeet(40),    Length.FromFeet(60),   0.95, 1.43, 1.73),
                new UBC97Table16GItem( Length.FromFeet(60),    Length.FromFeet(80),   1.04, 1.53, 1.81),
                new UBC97Table16GItem( Length.FromFeet(80),    Length.FromFeet(100),  1.13, 1.61, 1.88),
                new UBC97Table16GItem( Length.FromFeet(100),   Length.FromFeet(120),  1.20, 1.67, 1.93),
                new UBC97Table16GItem( Length.FromFeet(120),   Length.FromFeet(160),  1.31, 1.79, 2.02),
                new UBC97Table16GItem( Length.FromFeet(160),   Length.FromFeet(200),  1.42, 1.87, 2.10),
                new UBC97Table16GItem( Length.FromFeet(200),   Length.FromFeet(300),  1.63, 2.05, 2.23),
                new UBC97Table16GItem( Length.FromFeet(300),   Length.FromFeet(400),  1.80, 2.19, 2.34),
                new UBC97Table16GItem( Length.FromFeet(400),   Length.FromFeet(99999.9),     1.80, 2.19, 2.34)
            });

        /// <summary>
        /// The last row repeats 43.3 psf, so every speed from 130 mph up to 99999.9 mph gets the
        /// same pressure.
        /// </summary>
        private static readonly ReadOnlyCollection<UBC97Table16FWindStagnationPressure> UBC97Table16WindStagnationPressureItems =
            new(new List<UBC97Table16FWindStagnationPressure> {
                new UBC97Table16FWindStagnationPressure( Speed.FromMilesPerHour(0),      Speed.FromMilesPerHour(70),   Pressure.FromPoundsForcePerSquareFoot(12.6)),
                new UBC97Table16FWindStagnationPressure( Speed.FromMilesPerHour(70),     Speed.FromMilesPerHour(80),   Pressure.FromPoundsForcePerSquareFoot(16.4)),
                new UBC97Table16FWindStagnationPressure( Speed.FromMilesPerHour(80),     Speed.FromMilesPerHour(90),   Pressure.FromPoundsForcePerSquareFoot(20.8)),
                new UBC97Table16FWindStagnationPressure( Speed.FromMilesPerHour(90),    Speed.FromMilesPerHour(100),  Pressure.FromPoundsForcePerSquareFoot(25.6)),
                new UBC97Table16FWindStagnationPressure( Speed.FromMilesPerHour(100),    Speed.FromMilesPerHour(110),  Pressure.FromPoundsForcePerSquareFoot(31.0)),
                new UBC97Table16FWindStagnationPressure( Speed.FromMilesPerHour(110),   Speed.FromMilesPerHour(120),  Pressure.FromPoundsForcePerSquareFoot(36.9)),
                new UBC97Table16FWindStagnationPressure( Speed.FromMilesPerHour(120),    Speed.FromMilesPerHour(130),  Pressure.FromPoundsForcePerSquareFoot(43.3)),
                new UBC97Table16FWindStagnationPressure( Speed.FromMilesPerHour(130),    Speed.FromMilesPerHour(99999.9),      Pressure.FromPoundsForcePerSquareFoot(43.3))
            });

        /// <summary>
        /// Both range ends are inclusive, and FirstOrDefault returns the first match, so a boundary
        /// falls in the lower row. For example, 15 ft gives the 0–15 row (0.62, 1.06, 1.39), and 50
        /// ft gives 40–60 (0.95, 1.43, 1.73). A height above 99999.9 ft matches no row and yields
        /// the default item.
        /// </summary>
        public static UBC97Table16GItem LocateUBC97TableItem(Length height) {
            if (height < Length.Zero) {
                throw new System.ArgumentOutOfRangeException(nameof(height), "LocateUBC97TableItem height cannot be less than 0.0");
            }
            return UBC97Table16Items.FirstOrDefault(a => a.From <= height && a.To >= height);
        }

        /// <summary>
        /// The speed bounds are inclusive at both ends, so 70 mph matches the 0–70 row and gives
        /// 12.6 psf, while 75 mph gives 16.4 psf. Above 99999.9 mph no row matches, and the default
        /// item's Qs is returned.
        /// </summary>
        public static Pressure LookupWindStagnationPressure(Speed basicWindSpeed) {
            if (basicWindSpeed < Speed.Zero) {
                throw new System.ArgumentOutOfRangeException(nameof(basicWindSpeed), "LookupWindStagnationPressure basicWindSpeed cannot be less than 0.0");
            }
            return UBC97Table16WindStagnationPressureItems.FirstOrDefault(a => a.From <= basicWindSpeed && a.To >= basicWindSpeed).Qs;
        }
    }
}
