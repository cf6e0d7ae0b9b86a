/*
 * Builds the mesh of a hollow rectangular tube, X wide and Y high with walls Thickness thick,
 * running from Point1 to Point2. The mesh is held as two GeometryModel3D children of one
 * Model3DGroup. The base class calls FullTube or CutawayTube whenever a property changes. Each run
 * makes fresh HelixToolkit MeshBuilders, fills them with extruded wall profiles and end-cap
 * polygons, and replaces the geometry and material on both models. The cutaway keeps only the wall
 * half on the profile's x ≥ 0 side, so the cavity shows along the cut.
 */
using System.Windows;
using System.Windows.Media.Media3D;
using HelixToolkit.Wpf;

namespace RalsaLio.Models.TubeVisual3D;

/// <summary>
/// Draws a rectangular tube.
/// </summary>
public class RectangleTubeVisual3D : TubeVisual3DBase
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
    /// Initializes a new instance of the <see cref="RectangleTubeVisual3D" /> class.
    /// </summary>
    public RectangleTubeVisual3D()
    {
        // No property has been set yet, so this first mesh uses the default values; the field
        // initializers have already created both models, so they can take geometry here.
        this.AppearanceChanged();
        var group = new Model3DGroup();
        group.Children.Add(this.tubeOuterModel);
        group.Children.Add(this.tubeInnerModel);
        // The group stays as Visual3DModel for the object's lifetime; rebuilds only swap Geometry
        // and Material on its two children.
        this.Visual3DModel = group;
    }

    /// <summary>
    /// Updates the full model.
    /// </summary>
    protected override void FullTube()
    {
        var meshOuterBuilder = new MeshBuilder(false, false, false);
        var meshInnerBuilder = new MeshBuilder(false, false, false);

        // Half-sizes centre the profile on the tube axis: for X = 0.4, Y = 0.2 and Thickness =
        // 0.05 the outer corners are (±0.2, ±0.1) and the inner ones (±0.15, ±0.05).
        double radiusx = X / 2;
        double radiusy = Y / 2;

        //vector 0: top, 1: left, 2: bottom, 3: right
        Point[] outer = [
            new (radiusx, radiusy),
            new (-radiusx, radiusy),
            new (-radiusx, -radiusy),
            new (radiusx, -radiusy),

            new (radiusx, radiusy),
            new (radiusx, radiusy),
            new (radiusx, -radiusy),
            new (-radiusx, -radiusy),
            new (-radiusx, radiusy),

            new (radiusx, radiusy)];

        // Like outer, this lists the four corners counterclockwise back to the start, then
        // clockwise and closed again, inset by Thickness on every side; Thickness must stay below
        // both half-sizes for it to lie inside the outer outline.
        Point[] inner = [
            new(radiusx - Thickness, radiusy - Thickness),
            new(-radiusx + Thickness, radiusy - Thickness),
            new(-radiusx + Thickness, -radiusy + Thickness),
            new(radiusx - Thickness, -radiusy + Thickness),
            new(radiusx - Thickness, radiusy - Thickness),
            new(radiusx - Thickness, radiusy - Thickness),
            new(radiusx - Thickness, -radiusy + Thickness),
            new(-radiusx + Thickness, -radiusy + Thickness),
            new(-radiusx + Thickness, radiusy - Thickness),
            new(radiusx - Thickness, radiusy - Thickness)
            ];

        // Each profile is extruded along the line from Point1 to Point2, with (0, -1, 0) as the
        // profile's x direction; the outer and inner walls go to separate builders and so to
        // separate models.
        meshOuterBuilder.AddExtrudedSegments(
            outer,
            new Vector3D(0, -1, 0),
            this.Point1,
            this.Point2);
        meshInnerBuilder.AddExtrudedSegments(
            inner,
            new Vector3D(0, -1, 0),
            this.Point1,
            this.Point2);

        // Cap outline: the outer rectangle counterclockwise, then a step to an inner corner and
        // the inner rectangle clockwise, so the polygon is a frame with the cavity left open.
        Point[] innerTop = [
            new (radiusx, radiusy), 
            new (-radiusx, radiusy),
            new (-radiusx, -radiusy),
            new (radiusx, -radiusy),
            new (radiusx, radiusy),
            new (radiusx - Thickness, radiusy - Thickness),
            new (radiusx - Thickness, -radiusy + Thickness),
            new (-radiusx + Thickness, -radiusy + Thickness),
            new (-radiusx + Thickness, radiusy - Thickness),
            new (radiusx - Thickness, radiusy - Thickness)];
        // Each end gets the cap twice, with x along (0, -1, 0) and then (0, 1, 0); mirroring one
        // axis reverses the winding, so one copy faces each way.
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

        // ToMesh(true) freezes the mesh, so it cannot be edited afterwards and the next rebuild
        // replaces it.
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

        double radiusx = X / 2;
        // The outer list traces the kept half as a C shape; with X = 0.4, Y = 0.2 and Thickness =
        // 0.05 it runs (0.2, 0.1), (0, 0.1), (0, 0.05), (0.15, 0.05), (0.15, -0.05), (0, -0.05),
        // (0, -0.1), (0.2, -0.1), back to (0.2, 0.1), and repeats that point.
        double radiusy = Y / 2;

        //vector 0: top, 1: left, 2: bottom, 3: right
        Point[] outer = [
            new (radiusx, radiusy),
            new (0, radiusy),
            new (0, radiusy - Thickness),
            new (radiusx - Thickness, radiusy - Thickness),
            new (radiusx - Thickness, -radiusy + Thickness),
            new (0, -radiusy + Thickness),
            new (0, -radiusy),
            new (radiusx, -radiusy),
            new (radiusx, radiusy),
            new (radiusx, radiusy)];

        // The same C outline from the same corner, walked the other way, down the outside edge
        // first.
        Point[] inner = [
            new (radiusx, radiusy),
            new (radiusx, -radiusy),
            new (0, -radiusy),
            new (0, -radiusy + Thickness),
            new (radiusx - Thickness, -radiusy + Thickness),
            new (radiusx - Thickness, radiusy - Thickness),
            new (0, radiusy - Thickness),
            new (0, radiusy),
            new (radiusx, radiusy),
            new (radiusx, radiusy)];

        meshOuterBuilder.AddExtrudedSegments(outer,
            new Vector3D(0, -1, 0),
            this.Point1,
            this.Point2);
        meshInnerBuilder.AddExtrudedSegments(inner,
            new Vector3D(0, -1, 0),
            this.Point1,
            this.Point2);

        // Both builders cap each end with the outer C outline, using opposite y axes (0, 0, 1) and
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
