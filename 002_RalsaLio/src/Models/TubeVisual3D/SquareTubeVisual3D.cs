/*
 * Builds the mesh of a hollow square tube with side X and wall Thickness between Point1 and
 * Point2, as two GeometryModel3D children of one Model3DGroup. It follows the same steps as the
 * rectangular tube, but takes one half-size from X for both directions, so Y is never read.
 * FullTube extrudes an outer and an inner square profile and caps each end with a square frame.
 * CutawayTube keeps only the wall half on the profile's x ≥ 0 side. Each rebuild comes through the
 * base class when a property changes, starts from fresh HelixToolkit MeshBuilders and swaps both
 * models' geometry and material.
 */
using System.Windows;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;

namespace RalsaLio.Models.TubeVisual3D;

/// <summary>
/// Draws a square tube.
/// </summary>
public class SquareTubeVisual3D : TubeVisual3DBase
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
    /// Initializes a new instance of the <see cref="SquareTubeVisual3D" /> class.
    /// </summary>
    public SquareTubeVisual3D()
    {
        // Gives the models a first mesh built from the default property values before anything is
        // set.
        this.AppearanceChanged();
        var group = new Model3DGroup();
        group.Children.Add(this.tubeOuterModel);
        group.Children.Add(this.tubeInnerModel);
        // Later rebuilds swap only the children's Geometry and Material, so this group is assigned
        // once.
        this.Visual3DModel = group;
    }

    /// <summary>
    /// Updates the full model.
    /// </summary>
    protected override void FullTube()
    {
        var meshOuterBuilder = new MeshBuilder(false, false, false);
        var meshInnerBuilder = new MeshBuilder(false, false, false);

        // One half-size serves both directions: for X = 0.3 and Thickness = 0.05 the outer corners
        // are (±0.15, ±0.15) and the inner ones (±0.1, ±0.1).
        double radius = X / 2;

        //vector 0: top, 1: left, 2: bottom, 3: right
        Point[] outer = [
            new (radius, radius),
            new (-radius, radius),
            new (-radius, -radius),
            new (radius, -radius),

            new (radius, radius),
            new (radius, radius),
            new (radius, -radius),
            new (-radius, -radius),
            new (-radius, radius),

            new (radius, radius)];

        // Like outer, the corners go counterclockwise back to the start, then clockwise and closed
        // again, inset by Thickness on every side; Thickness must stay below X/2 for this square
        // to lie inside the outer one.
        Point[] inner = [
            new (radius - Thickness, radius - Thickness),
            new (-radius + Thickness, radius - Thickness),
            new (-radius + Thickness, -radius + Thickness),
            new (radius - Thickness, -radius + Thickness),
            new (radius - Thickness, radius - Thickness),
            new (radius - Thickness, radius - Thickness),
            new (radius - Thickness, -radius + Thickness),
            new (-radius + Thickness, -radius + Thickness),
            new (-radius + Thickness, radius - Thickness),
            new (radius - Thickness, radius - Thickness)];

        // Both profiles are extruded along Point1 to Point2 with (0, -1, 0) as the profile's x
        // direction, the outer and inner walls into separate builders.
        meshOuterBuilder.AddExtrudedSegments(outer,
            new Vector3D(0, -1, 0),
            this.Point1,
            this.Point2);
        meshInnerBuilder.AddExtrudedSegments(inner,
            new Vector3D(0, -1, 0),
            this.Point1,
            this.Point2);

        // The outer square counterclockwise, a step to an inner corner, then the inner square
        // clockwise: a frame polygon with the bore left open.
        Point[] innerTop = [
            new (radius, radius), 
            new (-radius, radius),
            new (-radius, -radius),
            new (radius, -radius),
            new (radius, radius),
            new (radius - Thickness, radius - Thickness),
            new (radius - Thickness, -radius + Thickness),
            new (-radius + Thickness, -radius + Thickness),
            new (-radius + Thickness, radius - Thickness),
            new (radius - Thickness, radius - Thickness)];
        // The frame goes on each end twice, with x along (0, -1, 0) and then (0, 1, 0); the
        // mirrored axis reverses the winding, so one copy faces each way.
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

        // ToMesh(true) freezes each mesh, so it is replaced, not edited, on the next rebuild.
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

        // With X = 0.3 and Thickness = 0.05 the C-shaped half runs (0.15, 0.15), (0, 0.15), (0,
        // 0.1), (0.1, 0.1), (0.1, -0.1), (0, -0.1), (0, -0.15), (0.15, -0.15), back to (0.15,
        // 0.15), and repeats that point.
        double radius = X / 2;

        //vector 0: top, 1: left, 2: bottom, 3: right
        Point[] outer = [
            new (radius, radius),
            new (0, radius),
            new (0, radius - Thickness),
            new (radius - Thickness, radius - Thickness),
            new (radius - Thickness, -radius + Thickness),
            new (0, -radius + Thickness),
            new (0, -radius),
            new (radius, -radius),
            new (radius, radius),
            new (radius, radius)];

        // The same C outline from the same corner, walked the other way, down the outer edge
        // first.
        Point[] inner = [
            new (radius, radius),
            new (radius, -radius),
            new (0, -radius),
            new (0, -radius + Thickness),
            new (radius - Thickness, -radius + Thickness),
            new (radius - Thickness, radius - Thickness),
            new (0, radius - Thickness),
            new (0, radius),
            new (radius, radius),
            new (radius, radius)];

        // Each builder extrudes its own walking direction of the one C outline.
        meshOuterBuilder.AddExtrudedSegments(outer,
            new Vector3D(0, -1, 0),
            this.Point1,
            this.Point2);
        meshInnerBuilder.AddExtrudedSegments(inner,
            new Vector3D(0, -1, 0),
            this.Point1,
            this.Point2);

        // Both builders cap each end with the outer C outline using opposite y axes (0, 0, 1) and
        // (0, 0, -1); which builder gets which sign swaps between Point2 and Point1.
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
