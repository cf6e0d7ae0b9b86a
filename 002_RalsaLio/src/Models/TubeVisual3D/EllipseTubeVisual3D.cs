/*
 * Builds the mesh of an elliptical tube running from Point1 to Point2, either whole or cut
 * lengthwise in half, using X, Y and Thickness from the base class. FullTube and CutawayTube trace
 * a 2D profile of outer and inner ellipse points. Each then extrudes that profile along the tube
 * with HelixToolkit's MeshBuilder, caps both ends, and stores the frozen meshes and materials in
 * the two GeometryModel3D fields. Those fields are created once and grouped by the constructor, so
 * a rebuild only swaps their Geometry and Material.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;

namespace RalsaLio.Models.TubeVisual3D;

/// <summary>
/// Draws an elliptical tube: X and Y are the outer diameters across and up, with the wall
/// Thickness taken off each semi-axis.
/// </summary>
public class EllipseTubeVisual3D : TubeVisual3DBase
{
    /// <summary>
    /// The tube outer model.
    /// </summary>
    private readonly GeometryModel3D tubeOuterModel = new();

    /// <summary>
    /// The tube inner model.
    /// </summary>
    private readonly GeometryModel3D tubeInnerModel = new();

    /// <summary>
    /// Initializes a new instance of the <see cref="EllipseTubeVisual3D" /> class.
    /// </summary>
    public EllipseTubeVisual3D()
    {
        this.AppearanceChanged();
        // The group holds the field instances themselves, so Geometry or Material set on them
        // later by FullTube or CutawayTube shows without rebuilding the group.
        var group = new Model3DGroup();
        group.Children.Add(this.tubeOuterModel);
        group.Children.Add(this.tubeInnerModel);
        this.Visual3DModel = group;
    }

    /// <summary>
    /// Updates the full model.
    /// </summary>
    protected override void FullTube()
    {
        var meshOuterBuilder = new MeshBuilder(false, false, false);
        var meshInnerBuilder = new MeshBuilder(false, false, false);

        var outer = new List<Point>();
        var inner = new List<Point>();

        // the outer profile
        int n = 63;
        double angle = 0;
        // With n = 63 the step is 2π/63 ≈ 0.0997 rad, and the loop runs i = 0..63, giving 64
        // points whose last sits at angle 2π, back on the first, closing the ring.
        double da = Math.PI * 2 / n;

        // Example: X = 10, Y = 6, Thickness = 1 gives outer semi-axes 5 and 3 and inner semi-axes
        // 4 and 2.
        double radiusx = X / 2;
        double radiusy = Y / 2;
        // Thickness ≥ a semi-axis gives zero or a negative inner semi-axis, and the hole
        // disappears or flips.
        double radiusxInner = radiusx - Thickness;
        double radiusyInner = radiusy - Thickness;

        for (int i = 0; i <= n; i++)
        {
            outer.Add(new Point(radiusx * Math.Cos(angle), radiusy * Math.Sin(angle)));
            inner.Add(new Point(radiusxInner * Math.Cos(angle), radiusyInner * Math.Sin(angle)));
            angle += da;
        }

        // The outer ring runs counter-clockwise; reversing the inner ring makes it run clockwise,
        // so the inner wall is extruded in the opposite direction.
        inner.Reverse();

        meshOuterBuilder.AddExtrudedSegments(outer,
            new Vector3D(0, -1, 0),
            this.Point1,
            this.Point2);
        meshInnerBuilder.AddExtrudedSegments(inner,
            new Vector3D(0, -1, 0),
            this.Point1,
            this.Point2);

        // closing the top and bottom
        var innerTop = new List<Point>();
        // Each cap outline is the outer ring followed by the reversed inner ring; it is added at
        // each end twice, with the profile X axis -Y and then +Y, giving both mirrored
        // orientations.
        innerTop.AddRange(outer);
        innerTop.AddRange(inner);
        meshOuterBuilder.AddPolygon(
            innerTop, 
            new Vector3D(0, -1, 0), 
            new Vector3D(0, 0, 1),
            this.Point1);
        meshOuterBuilder.AddPolygon(
            innerTop,
            new Vector3D(0, -1, 0), 
            new Vector3D(0, 0, 1),
            this.Point2);
        meshOuterBuilder.AddPolygon(
            innerTop, 
            new Vector3D(0, 1, 0), 
            new Vector3D(0, 0, 1),
            this.Point1);
        meshOuterBuilder.AddPolygon(
            innerTop,
            new Vector3D(0, 1, 0), 
            new Vector3D(0, 0, 1),
            this.Point2);

        this.tubeOuterModel.Geometry = meshOuterBuilder.ToMesh(true);
        this.tubeInnerModel.Geometry = meshInnerBuilder.ToMesh(true);

        this.tubeOuterModel.Material = MaterialHelper.CreateMaterial(
                                                 this.FillBrush,
                                                 100,
                                                 10);
        this.tubeInnerModel.Material = MaterialHelper.CreateMaterial(
                                                 this.FillBrush,
                                                 100,
                                                 10);
    }

    /// <summary>
    /// Updates a cut away version of the model.
    /// </summary>
    protected override void CutawayTube()
    {
        var meshOuterBuilder = new MeshBuilder(false, false, false);
        var meshInnerBuilder = new MeshBuilder(false, false, false);

        var outer = new List<Point>();
        var inner = new List<Point>();

        // the outer profile
        int n = 64;
        double angle = 0;
        double da = Math.PI * 2 / n;

        double radiusx = X / 2;
        double radiusy = Y / 2;
        double radiusxInner = radiusx - Thickness;
        double radiusyInner = radiusy - Thickness;

        // With n = 64 the loop runs i = 0..32, covering 0 to π in 33 points: x stays non-negative
        // and y runs from +ry to -ry, a half ellipse. With X = 10, Y = 6 the outer half goes (0,3)
        // → (5,0) at i = 16 → (0,-3).
        for (int i = 0; i <= n / 2; i++)
        {
            outer.Add(new Point(Math.Abs(radiusx * Math.Sin(angle)), radiusy * Math.Cos(angle)));
            inner.Add(new Point(Math.Abs(radiusxInner * Math.Sin(angle)), radiusyInner * Math.Cos(angle)));
            angle += da;
        }

        // The outline's start, (0, ry), is kept before joining so it can be closed back to it.
        var first = outer[0];

        inner.Reverse();
        // The joined outline runs down the outer half and back up the inner one, 33 + 33 points,
        // then 68 with the two copies of the start.
        outer.AddRange(inner);
        outer.Add(first);
        outer.Add(first);

        meshInnerBuilder.AddExtrudedSegments(outer,
            new Vector3D(0, -1, 0),
            this.Point1,
            this.Point2);

        // The inner builder extruded the outline in this order and the outer builder gets it
        // reversed; every cap below uses the reversed order.
        outer.Reverse();

        meshOuterBuilder.AddExtrudedSegments(outer,
            new Vector3D(0, -1, 0),
            this.Point1,
            this.Point2);

        // Each end gets one cap per builder with opposite normals: outer builder +Z at Point2 and
        // -Z at Point1, inner builder the reverse.
        meshOuterBuilder.AddPolygon(
            outer, 
            new Vector3D(0, -1, 0), 
            new Vector3D(0, 0, 1),
            this.Point2);

        meshInnerBuilder.AddPolygon(
            outer,
            new Vector3D(0, -1, 0),
            new Vector3D(0, 0, -1),
            this.Point2);

        meshOuterBuilder.AddPolygon(
            outer,
            new Vector3D(0, -1, 0), 
            new Vector3D(0, 0, -1),
            this.Point1);

        meshInnerBuilder.AddPolygon(
            outer,
            new Vector3D(0, -1, 0),
            new Vector3D(0, 0, 1),
            this.Point1);

        this.tubeOuterModel.Geometry = meshOuterBuilder.ToMesh(true);
        this.tubeInnerModel.Geometry = meshInnerBuilder.ToMesh(true);

        this.tubeOuterModel.Material = MaterialHelper.CreateMaterial(
                                                 this.FillBrush,
                                                 100,
                                                 10);
        this.tubeInnerModel.Material = MaterialHelper.CreateMaterial(
                                                 this.FillBrush,
                                                 100,
                                                 10);
    }
}
