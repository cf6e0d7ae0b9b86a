// Stand-in for the HelixToolkit.Wpf package (used by RalsaLio's Models/TubeVisual3D and this stand-in's visuals).
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf;

/// <summary>
/// Collects triangles and builds a MeshGeometry3D. Triangles are wound counter-clockwise seen
/// from their front side; normals are left to WPF, which derives them from the triangles.
/// </summary>
public class MeshBuilder
{
    private readonly List<Point3D> positions = [];
    private readonly List<int> indices = [];

    /// <summary>
    /// The flags ask for generated normals, texture coordinates and tangents; the callers ask for
    /// none of them, and this stand-in builds none.
    /// </summary>
    public MeshBuilder(bool generateNormals, bool generateTextureCoordinates, bool generateTangents)
    {
        if (generateNormals || generateTextureCoordinates || generateTangents)
        {
            throw new NotSupportedException("This stand-in MeshBuilder builds positions and triangles only.");
        }
    }

    /// <summary>
    /// Extrudes the 2-D outline (a polyline through the points in order) from p0 to p1. The
    /// outline's x runs along xAxis, its y along xAxis × (p1 - p0); a counter-clockwise outline
    /// gives walls facing outward.
    /// </summary>
    public void AddExtrudedSegments(IList<Point> points, Vector3D xAxis, Point3D p0, Point3D p1)
    {
        if ((p1 - p0).Length == 0)
        {
            return;
        }

        var (x, y) = Frame(xAxis, p1 - p0);
        for (int i = 0; i + 1 < points.Count; i++)
        {
            Point3D a0 = p0 + x * points[i].X + y * points[i].Y, a1 = p0 + x * points[i + 1].X + y * points[i + 1].Y;
            Point3D b0 = p1 + x * points[i].X + y * points[i].Y, b1 = p1 + x * points[i + 1].X + y * points[i + 1].Y;
            AddQuad(a0, b0, b1, a1);
        }
    }

    /// <summary>
    /// Adds the 2-D polygon (points in order, holes joined in by a bridge) in the plane through
    /// origin spanned by xAxis and yAxis, triangulated; its front faces xAxis × yAxis.
    /// </summary>
    public void AddPolygon(IList<Point> points, Vector3D xAxis, Vector3D yAxis, Point3D origin)
    {
        var triangles = TriangulateCached(points);
        int start = positions.Count;
        foreach (var p in points)
        {
            positions.Add(origin + xAxis * p.X + yAxis * p.Y);
        }

        indices.AddRange(triangles.Select(i => start + i));
    }

    /// <summary>A tube from p1 to p2 with closed ends; innerDiameter 0 gives a solid cylinder.</summary>
    public void AddPipe(Point3D p1, Point3D p2, double innerDiameter, double diameter, int thetaDiv)
    {
        double length = (p2 - p1).Length, ri = innerDiameter / 2, ro = diameter / 2;
        AddRevolved([new(0, ri), new(0, ro), new(length, ro), new(length, ri), new(0, ri)], p1, p2 - p1, thetaDiv);
    }

    /// <summary>An arrow from p1 to p2: a shaft of the diameter and a cone head twice as wide, headLength diameters long.</summary>
    public void AddArrow(Point3D p1, Point3D p2, double diameter, double headLength, int thetaDiv)
    {
        double length = (p2 - p1).Length, r = diameter / 2, head = Math.Min(headLength * diameter, length);
        AddRevolved([new(0, 0), new(0, r), new(length - head, r), new(length - head, 2 * r), new(length, 0)], p1, p2 - p1, thetaDiv);
    }

    /// <summary>
    /// Turns the profile (x along the axis from origin, y the radius) around the axis. A profile
    /// running along +x at a positive radius faces outward.
    /// </summary>
    public void AddRevolved(IList<Point> profile, Point3D origin, Vector3D axis, int thetaDiv)
    {
        if (axis.Length == 0 || thetaDiv < 3)
        {
            return;
        }

        axis.Normalize();
        var u = Vector3D.CrossProduct(axis, Math.Abs(axis.Z) < 0.9 ? new Vector3D(0, 0, 1) : new Vector3D(0, 1, 0));
        u.Normalize();
        var v = Vector3D.CrossProduct(axis, u);
        for (int s = 0; s + 1 < profile.Count; s++)
        {
            Point a = profile[s], b = profile[s + 1];
            for (int i = 0; i < thetaDiv; i++)
            {
                double t0 = 2 * Math.PI * i / thetaDiv, t1 = 2 * Math.PI * (i + 1) / thetaDiv;
                Vector3D r0 = u * Math.Cos(t0) + v * Math.Sin(t0), r1 = u * Math.Cos(t1) + v * Math.Sin(t1);
                AddQuad(origin + axis * a.X + r0 * a.Y, origin + axis * a.X + r1 * a.Y,
                        origin + axis * b.X + r1 * b.Y, origin + axis * b.X + r0 * b.Y);
            }
        }
    }

    /// <summary>Two triangles (a, b, c) and (a, c, d).</summary>
    public void AddQuad(Point3D a, Point3D b, Point3D c, Point3D d)
    {
        int i = positions.Count;
        positions.AddRange([a, b, c, d]);
        indices.AddRange([i, i + 1, i + 2, i, i + 2, i + 3]);
    }

    public MeshGeometry3D ToMesh(bool freeze = false)
    {
        var mesh = new MeshGeometry3D
        {
            Positions = new Point3DCollection(positions),
            TriangleIndices = new Int32Collection(indices)
        };
        if (freeze)
        {
            mesh.Freeze();
        }

        return mesh;
    }

    /// <summary>The outline's x and y axes for an extrusion along direction.</summary>
    private static (Vector3D X, Vector3D Y) Frame(Vector3D xAxis, Vector3D direction)
    {
        direction.Normalize();
        var x = xAxis - direction * Vector3D.DotProduct(xAxis, direction);
        if (x.Length < 1e-12)
        {
            // xAxis along the extrusion: any axis across it will do.
            x = Vector3D.CrossProduct(direction, Math.Abs(direction.Z) < 0.9 ? new Vector3D(0, 0, 1) : new Vector3D(0, 1, 0));
        }

        x.Normalize();
        var y = Vector3D.CrossProduct(x, direction);
        return (x, y);
    }

    /// <summary>
    /// The tube visuals rebuild their meshes on every property change and add each end outline
    /// four times, so the triangulations of recent outlines are kept.
    /// </summary>
    private static int[] TriangulateCached(IList<Point> points)
    {
        var key = string.Join(';', points.Select(p => FormattableString.Invariant($"{p.X:R},{p.Y:R}")));
        lock (triangulations)
        {
            if (triangulations.TryGetValue(key, out var cached))
            {
                return cached;
            }
        }

        var triangles = Triangulate(points).ToArray();
        lock (triangulations)
        {
            if (triangulations.Count >= 256)
            {
                triangulations.Clear();
            }

            triangulations[key] = triangles;
        }

        return triangles;
    }

    private static readonly Dictionary<string, int[]> triangulations = [];

    /// <summary>
    /// Ear clipping; returns index triples into points, counter-clockwise. Repeated points and
    /// zero-width bridges (outline, then hole the other way round) are allowed.
    /// </summary>
    private static List<int> Triangulate(IList<Point> outline)
    {
        var result = new List<int>();
        var points = outline.ToArray();
        if (points.Length < 3)
        {
            return result;
        }

        double minX = points.Min(p => p.X), maxX = points.Max(p => p.X), minY = points.Min(p => p.Y), maxY = points.Max(p => p.Y);
        double eps = 1e-9 * Math.Max(maxX - minX, maxY - minY);
        bool Same(int a, int b) => Math.Abs(points[a].X - points[b].X) <= eps && Math.Abs(points[a].Y - points[b].Y) <= eps;
        double Cross(int a, int b, int c) =>
            (points[b].X - points[a].X) * (points[c].Y - points[a].Y) - (points[b].Y - points[a].Y) * (points[c].X - points[a].X);

        var ring = new List<int>();
        for (int i = 0; i < points.Length; i++)
        {
            if (ring.Count == 0 || !Same(ring[^1], i))
            {
                ring.Add(i);
            }
        }

        while (ring.Count > 1 && Same(ring[^1], ring[0]))
        {
            ring.RemoveAt(ring.Count - 1);
        }

        double area = 0;
        for (int i = 0; i < ring.Count; i++)
        {
            Point p = points[ring[i]], q = points[ring[(i + 1) % ring.Count]];
            area += p.X * q.Y - q.X * p.Y;
        }

        if (area < 0)
        {
            ring.Reverse();
        }

        double tiny = eps * eps;
        bool IsEar(int prev, int at, int next)
        {
            if (Cross(prev, at, next) <= tiny)
            {
                return false;
            }

            foreach (int p in ring)
            {
                if (Cross(prev, at, p) >= -tiny && Cross(at, next, p) >= -tiny && Cross(next, prev, p) >= -tiny
                    && !Same(p, prev) && !Same(p, at) && !Same(p, next))
                {
                    return false;
                }
            }

            return true;
        }

        int j = 0;
        while (ring.Count > 3)
        {
            int n = ring.Count, found = -1;
            for (int k = 0; k < n && found < 0; k++)
            {
                int at = (j + k) % n;
                if (IsEar(ring[(at + n - 1) % n], ring[at], ring[(at + 1) % n]))
                {
                    found = at;
                }
            }

            if (found < 0)
            {
                // No clean ear left: drop a zero-area corner, else clip any convex one.
                for (int at = 0; at < n && found < 0; at++)
                {
                    if (Math.Abs(Cross(ring[(at + n - 1) % n], ring[at], ring[(at + 1) % n])) <= tiny)
                    {
                        ring.RemoveAt(at);
                        found = -2;
                    }
                }

                if (found == -2)
                {
                    continue;
                }

                found = Enumerable.Range(0, n).FirstOrDefault(at => Cross(ring[(at + n - 1) % n], ring[at], ring[(at + 1) % n]) > tiny, -1);
                if (found < 0)
                {
                    break;
                }
            }

            result.AddRange([ring[(found + n - 1) % n], ring[found], ring[(found + 1) % n]]);
            ring.RemoveAt(found);
            // Going on two corners further keeps the ears small (and rarely blocked).
            j = (found + 1) % ring.Count;
        }

        if (ring.Count == 3 && Cross(ring[0], ring[1], ring[2]) > tiny)
        {
            result.AddRange(ring);
        }

        return result;
    }
}
