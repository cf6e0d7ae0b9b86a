/*
 * Builds a Tube from a shape chosen by its Name. For Square and Round, dimensionX is passed for
 * both dimensions and the dimensionY argument is ignored. Rectangle and Ellipse use both
 * dimensions. A null shape or material throws ArgumentNullException, and any other shape name
 * throws ArgumentException.
 */
using System;

using UnitsNet;
using UnitsNet.Units;

namespace FenneMex.Models {
    public static class TubeFactory {
        public static Tube Create(Shape shape, Material material, Length dimensionX, Length dimensionY, Length thickness) {
            ArgumentNullException.ThrowIfNull(shape, "shape");
            ArgumentNullException.ThrowIfNull(material, "material");
            return shape.Name switch {
                nameof(Shape.Square) => new Tube(Shape.Square, material, dimensionX, dimensionX, thickness),
                nameof(Shape.Rectangle) => new Tube(Shape.Rectangle, material, dimensionX, dimensionY, thickness),
                nameof(Shape.Ellipse) => new Tube(Shape.Ellipse, material, dimensionX, dimensionY, thickness),
                nameof(Shape.Round) => new Tube(Shape.Round, material, dimensionX, dimensionX, thickness),
                _ => throw new ArgumentException($"{shape} is not a valid Shape"),
            };
        }
    }
}
