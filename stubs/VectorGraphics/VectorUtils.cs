// Stands in for Unity's vector graphics package (Unity.VectorGraphics): VectorUtils turns the parsed shapes into triangles and a mesh.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Unity.VectorGraphics
{
    public static class VectorUtils
    {
        /// <summary>Curve sampling settings; the shapes read here have no curves to sample.</summary>
        public struct TessellationOptions
        {
            public float StepDistance;
            public float SamplingStepSize;
        }

        /// <summary>
        /// Triangles of one shape's fill or one shape's stroke. A fill keeps the shape's Fill and
        /// its colour; a stroke has no Fill (null) and the stroke colour.
        /// </summary>
        public class Geometry
        {
            public Vector2[] Vertices;
            public ushort[] Indices;
            public Color Color;
            public IFill Fill;
        }

        /// <summary>
        /// Each filled shape gives a geometry of its contours cut into triangles (ear clipping);
        /// each stroked shape then gives one of quads along its segments, stroke-width wide.
        /// </summary>
        public static List<Geometry> TessellateScene(Scene scene, TessellationOptions options)
        {
            List<Geometry> geoms = new List<Geometry>();
            foreach (Shape shape in scene.Shapes)
            {
                if (shape.Fill != null)
                {
                    List<Vector2> vertices = new List<Vector2>();
                    List<ushort> indices = new List<ushort>();
                    foreach (Vector2[] contour in shape.Contours.Where(c => c.Length >= 3))
                    {
                        foreach (int i in Triangulate(contour))
                        {
                            indices.Add((ushort)(vertices.Count + i));
                        }
                        vertices.AddRange(contour);
                    }
                    Color color = shape.Fill is SolidFill solid ? solid.Color : Color.white;
                    geoms.Add(new Geometry { Vertices = vertices.ToArray(), Indices = indices.ToArray(), Color = color, Fill = shape.Fill });
                }
                if (shape.Stroke != null)
                {
                    geoms.Add(StrokeGeometry(shape));
                }
            }
            return geoms;
        }

        static Geometry StrokeGeometry(Shape shape)
        {
            List<Vector2> vertices = new List<Vector2>();
            List<ushort> indices = new List<ushort>();
            float half = shape.Stroke.HalfThickness;
            foreach (Vector2[] contour in shape.Contours)
            {
                int segments = shape.Closed ? contour.Length : contour.Length - 1;
                for (int i = 0; i < segments; i++)
                {
                    Vector2 a = contour[i];
                    Vector2 b = contour[(i + 1) % contour.Length];
                    Vector2 dir = (b - a).normalized;
                    Vector2 side = new Vector2(-dir.y, dir.x) * half;
                    // Each quad runs half a width past both ends, so the corners close.
                    a -= dir * half;
                    b += dir * half;
                    ushort n = (ushort)vertices.Count;
                    vertices.AddRange(new[] { a + side, b + side, b - side, a - side });
                    indices.AddRange(new[] { n, (ushort)(n + 1), (ushort)(n + 2), n, (ushort)(n + 2), (ushort)(n + 3) });
                }
            }
            return new Geometry { Vertices = vertices.ToArray(), Indices = indices.ToArray(), Color = shape.Stroke.Color };
        }

        /// <summary>Ear clipping of a simple polygon; gives index triples into it.</summary>
        static List<int> Triangulate(Vector2[] polygon)
        {
            List<int> result = new List<int>();
            List<int> left = Enumerable.Range(0, polygon.Length).ToList();
            float area = 0;
            for (int i = 0; i < polygon.Length; i++)
            {
                area += Cross(polygon[i], polygon[(i + 1) % polygon.Length]);
            }
            if (area < 0)
            {
                left.Reverse();
            }
            while (left.Count > 3)
            {
                int ear = -1;
                for (int i = 0; i < left.Count && ear < 0; i++)
                {
                    Vector2 a = polygon[left[(i + left.Count - 1) % left.Count]];
                    Vector2 b = polygon[left[i]];
                    Vector2 c = polygon[left[(i + 1) % left.Count]];
                    if (Cross(b - a, c - b) > 0 && !left.Any(k => k != left[i] && polygon[k] != a && polygon[k] != c && Inside(polygon[k], a, b, c)))
                    {
                        ear = i;
                    }
                }
                // A polygon with no ear left (one that crosses itself) is finished as a fan.
                int cut = ear < 0 ? 1 : ear;
                result.AddRange(new[] { left[(cut + left.Count - 1) % left.Count], left[cut], left[(cut + 1) % left.Count] });
                left.RemoveAt(cut);
            }
            if (left.Count == 3)
            {
                result.AddRange(left);
            }
            return result;
        }

        static float Cross(Vector2 a, Vector2 b)
        {
            return a.x * b.y - a.y * b.x;
        }

        static bool Inside(Vector2 p, Vector2 a, Vector2 b, Vector2 c)
        {
            return Cross(b - a, p - a) >= 0 && Cross(c - b, p - b) >= 0 && Cross(a - c, p - c) >= 0;
        }

        /// <summary>
        /// Puts the geometries into the mesh, each vertex in its geometry's colour, scaled by
        /// 1 / svgPixelsPerUnit. The SVG's top-left is the mesh's origin and SVG y, which points
        /// down, becomes negative mesh y, so the picture lies right of and below the origin.
        /// </summary>
        public static void FillMesh(Mesh mesh, List<Geometry> geoms, float svgPixelsPerUnit)
        {
            List<Vector3> vertices = new List<Vector3>();
            List<Color> colors = new List<Color>();
            List<int> triangles = new List<int>();
            foreach (Geometry geom in geoms)
            {
                triangles.AddRange(geom.Indices.Select(i => vertices.Count + i));
                vertices.AddRange(geom.Vertices.Select(v => new Vector3(v.x / svgPixelsPerUnit, -v.y / svgPixelsPerUnit, 0)));
                colors.AddRange(Enumerable.Repeat(geom.Color, geom.Vertices.Length));
            }
            mesh.Clear();
            mesh.vertices = vertices.ToArray();
            mesh.colors = colors.ToArray();
            mesh.triangles = triangles.ToArray();
        }
    }
}
