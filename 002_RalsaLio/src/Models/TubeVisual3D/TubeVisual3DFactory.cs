/*
 * Turns a Section into one of the tube visuals, choosing the class from the tube's shape name. It
 * copies the brush, thickness, dimensions, end points and cutaway flag into the new visual. The
 * tube runs along X from the start of the section interval to its end. With isElement the points
 * are shifted and can be mirrored, and the whole visual is turned by a rotation about Z.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using FenneMex.Models;
using Ardalis.SmartEnum;

namespace RalsaLio.Models.TubeVisual3D;

public static class TubeVisual3DFactory
{
    public static UIElement3D Create(
        Section section,
        Brush brush,
        bool isElement = false,
        bool mirrored = false,
        double location = 0,
        double translateZ = 0,
        bool isCutAway = false)
    {
        // A null section throws ArgumentNullException before any of its members are read.
        ArgumentNullException.ThrowIfNull(section);

        // Angle 0 leaves sections that are not elements unrotated.
        var rotate = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 0, 0), 0));

        // An interval from 2 to 5 gives Point1 (2, 0, 0) and Point2 (5, 0, 0).
        var point1 = new Point3D(section.Interval.Start.Value, 0, 0);
        var point2 = new Point3D(section.Interval.End.Value, 0, 0);

        // Reorient elements
        if (isElement)
        {
            // Elements are turned 270° about Z; location and translateZ go into the points before
            // that rotation, so they are offsets along the tube's local axes.
            rotate = new RotateTransform3D(new AxisAngleRotation3D(new Vector3D(0, 0, 1), 270));

            point1.Y = location;
            point2.Y = location;

            point1.Z = translateZ;
            point2.Z = translateZ;

            if (mirrored)
            {
                // Mirroring negates only X: the interval from 2 to 5 becomes -2 to -5, the same
                // 3-unit length on the other side of the origin.
                point1.X *= -1;
                point2.X *= -1;
            }
        }

        // Matches Shape.Name against the Shape member names; any other name throws
        // ArgumentException. Every branch gets the same values, including Y, which the round and
        // square tubes ignore. Each assignment sets a dependency property whose callback rebuilds
        // the mesh. Cutaway comes last, so when isCutAway is true, only the final rebuild draws
        // the cutaway.
        return section.Tube.Shape.Name switch
        {
            nameof(Shape.Round) =>
                new RoundTubeVisual3D()
                {
                    FillBrush = brush,
                    Thickness = section.Tube.Thickness.Value,
                    X = section.Tube.DimensionX.Value,
                    Y = section.Tube.DimensionY.Value,
                    Point1 = point1,
                    Point2 = point2,
                    Transform = rotate,
                    Cutaway = isCutAway
                },
            nameof(Shape.Rectangle) =>
                new RectangleTubeVisual3D()
                {
                    FillBrush = brush,
                    Thickness = section.Tube.Thickness.Value,
                    X = section.Tube.DimensionX.Value,
                    Y = section.Tube.DimensionY.Value,
                    Point1 = point1,
                    Point2 = point2,
                    Transform = rotate,
                    Cutaway = isCutAway
                },
            nameof(Shape.Square) =>
                new SquareTubeVisual3D()
                {
                    FillBrush = brush,
                    Thickness = section.Tube.Thickness.Value,
                    X = section.Tube.DimensionX.Value,
                    Y = section.Tube.DimensionY.Value,
                    Point1 = point1,
                    Point2 = point2,
                    Transform = rotate,
                    Cutaway = isCutAway
                },
            nameof(Shape.Ellipse) =>
                new EllipseTubeVisual3D()
                {
                    FillBrush = brush,
                    Thickness = section.Tube.Thickness.Value,
                    X = section.Tube.DimensionX.Value,
                    Y = section.Tube.DimensionY.Value,
                    Point1 = point1,
                    Point2 = point2,
                    Transform = rotate,
                    Cutaway = isCutAway
                },
            _ => throw new ArgumentException($"{section.Tube.Shape.Name} is not a valid Shape"),
        };
    }
}
