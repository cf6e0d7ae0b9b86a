using System.Linq;
using System.Runtime.CompilerServices;
using UnitsNet.Units;
using FenneMex.Enumerations;

namespace FenneMex.Models;

/// <summary>
/// Base for the wind-load strategies. Searches for the highest wind speed a set of sections can
/// take before combined stress reaches the tube's yield strength.
/// </summary>
public abstract class WindLoadCalculationBase : IWindLoadCalculation
{
   private Speed minSpeed = Speed.FromMilesPerHour(0.5);
   private Speed maxSpeed = Speed.FromMilesPerHour(999);
   private Speed minimumIncrement = Speed.FromMilesPerHour(0.01);
   private Pressure pressureWithinRange = Pressure.FromPoundsForcePerSquareInch(50);
   private double pressureWithinPercent = 0.01;

   /// <summary>
   /// Returns the lowest per-section limit, so the weakest section governs. Null sections return
   /// maxSpeed. Zero is returned when no section produced a limit below maxSpeed.
   /// </summary>
   public Speed MaxWindVelocityFromSections(SectionsBase sections)
   {
      Speed calculatedMaxWindSpeed = maxSpeed;

      if (sections is null) return calculatedMaxWindSpeed;

      // With maxSpeed 999 mph, the search starts from 499.5 mph, and the first step size is also
      // 499.5 mph.
      Speed halfMaxSpeed = maxSpeed / 2;
      Speed lastIncrementSpeed = maxSpeed - halfMaxSpeed;

      var calculationPrerequisites = new CalculationPrerequisites()
         .WithHeight(sections.CalculationPrerequisites.Height)
         .WithIceThickness(sections.CalculationPrerequisites.IceThickness)
         .WithWindLoadSpecification(sections.CalculationPrerequisites.WindLoadSpecification)
         .WithWindSpeed(lastIncrementSpeed);

      Speed currentSpeed = Speed.FromMilesPerHour(0);

      // Zero-length sections and sections that end at or before the support are skipped. They take
      // no part in the wind limit.
      var sectionNodes = from ptn in sections.MechanicalSections.ToList()
                         where ptn.Length.CompareTo(Length.Zero) != 0 && ptn.Item.Interval.End > sections.Support
                         select ptn;

      foreach (SectionNode mechanicalSectionTreeNode in sectionNodes)
      {
         currentSpeed = MaxWindVelocityOfSingleSection(
             mechanicalSectionTreeNode,
             sections.Support,
             calculationPrerequisites,
             lastIncrementSpeed,
             halfMaxSpeed);

         // Keep the minimum, because the structure fails at the speed of its weakest section.
         if (currentSpeed < calculatedMaxWindSpeed)
            calculatedMaxWindSpeed = currentSpeed;
      }

      // If we've been successful in our calculation, return the speed, otherwise return zero to indicate failure
      return calculatedMaxWindSpeed < maxSpeed ? calculatedMaxWindSpeed : Speed.FromMilesPerHour(0);
   }

   /// <summary>
   /// A recursive search, like bisection. The speed steps down by half the previous step when
   /// stress is over yield, and up by 1.5 times that half-step when it is under.
   /// </summary>
   private Speed MaxWindVelocityOfSingleSection(SectionNode sectionNode,
                                                Length support,
                                                CalculationPrerequisites calculationPrerequisites,
                                                Speed initialVMaxSpeed,
                                                Speed lastIncrementSpeed)
   {
      if (sectionNode is null) return maxSpeed;

      // Initialize out calculated end
      Speed calculatedMaxWindSpeed = Speed.FromMilesPerHour(0);

      // The setback is defined as the increment change divided by 2.
      Speed setback = lastIncrementSpeed / 2.00;
      // First call: 499.5 - 249.75 = 249.75 mph.
      Speed currentSpeed = initialVMaxSpeed - setback;

      // If we encounter a speed less than minimum, then fail because we have encountered and infinite loop or too slow a wind speed to matter
      if (currentSpeed < minSpeed) return Speed.FromMilesPerHour(0);

      // Built fresh for each call, so the speed being tried never changes the caller's
      // prerequisites.
      var calculationPrerequisiteTemp = new CalculationPrerequisites()
         .WithHeight(calculationPrerequisites.Height)
         .WithIceThickness(calculationPrerequisites.IceThickness)
         .WithWindLoadSpecification(calculationPrerequisites.WindLoadSpecification)
         .WithWindSpeed(currentSpeed);

      // Stress is taken from a fresh object at currentSpeed. Each level of recursion tests exactly
      // one speed.
      Pressure maximumFailureStress = sectionNode.StressCombined(calculationPrerequisiteTemp, support);

      // If stress is zero, then this isn't in our line of attack where wind is concerned, so return max speed, which the caller's minimum passes over
      if (maximumFailureStress.CompareTo(Pressure.Zero) == 0) return maxSpeed;

      // criteria is stress is over tubing giving out.  Then we know that we are close, but need a smaller increment
      // to lower our stress.  Setback by restructuring
      if (maximumFailureStress > sectionNode.Item.Tube.Material.YieldStrength)
         calculatedMaxWindSpeed = MaxWindVelocityOfSingleSection(sectionNode, support, calculationPrerequisiteTemp, currentSpeed, setback);
      // If the stress is within range of the yield strength, then that is the max we're looking for, so return it.
      else if (maximumFailureStress > Pressure.FromPoundsForcePerSquareInch(sectionNode.Item.Tube.Material.YieldStrength.Value * (1 - pressureWithinPercent))
                   && maximumFailureStress < sectionNode.Item.Tube.Material.YieldStrength)
         return currentSpeed;
      // Otherwise we need to increment our max speed closer to where the stress breaches the max wind speed for the tubing
      // Recalculate by restructuring.
      else
      {
         // Stepping up by 1.5 times half the last step makes each step three quarters of the one
         // before. The search narrows without jumping straight back past the failure speed. For
         // example, a half-step of 249.75 mph gives a step of 374.625 mph.
         const double incrementFactor = 1.5;
         Speed newLastIncrementSpeed = setback * incrementFactor;
         // The next speed to test, higher than the current one.
         Speed searchingSpeed = currentSpeed + newLastIncrementSpeed;

         // If we arrive at a very small increment, it is close enough to return the current speed and assume it's accurate
         if (newLastIncrementSpeed < minimumIncrement) return currentSpeed;

         // Recurses with the larger speed. The step shrinks on every pass until it falls under
         // minimumIncrement (0.01 mph), which ends the search.
         calculatedMaxWindSpeed = MaxWindVelocityOfSingleSection(
                                                    sectionNode,
                                                    support,
                                                    calculationPrerequisiteTemp,
                                                    searchingSpeed,
                                                    newLastIncrementSpeed);
      }
      // The result comes from deeper recursion. It is zero only if some deeper call fell under
      // minSpeed.
      return calculatedMaxWindSpeed;
   }

   /// <summary>
   /// Load = projected area (grown by ice) × wind pressure × drag coefficient. The result is given
   /// in pounds-force.
   /// </summary>
   public virtual Force WindLoad(Section section, CalculationPrerequisites calculationPrerequisites)
   {
      ArgumentNullException.ThrowIfNull(section, nameof(section));

      var result = section.HorizontalProjectedArea(calculationPrerequisites.IceThickness) *
                                   WindPressure(calculationPrerequisites) *
                                   section.DragCoefficient;
      return result.ToUnit(ForceUnit.PoundForce);
   }

   /// <summary>
   /// Pressure in psf is 0.00256 × V² with V in mph. For example, 100 mph gives 25.6 psf.
   /// </summary>
   private Pressure WindPressure(CalculationPrerequisites calculationPrerequisites) =>
                              Pressure.FromPoundsForcePerSquareFoot(0.00256 * Math.Pow(calculationPrerequisites.WindSpeed.MilesPerHour, 2)).ToUnit(PressureUnit.PoundForcePerSquareFoot);
}
