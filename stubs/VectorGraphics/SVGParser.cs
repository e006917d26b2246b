// Stands in for Unity's vector graphics package (Unity.VectorGraphics): SVGParser.ImportSVG reads the plain shapes the shipped pictures use.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using UnityEngine;

namespace Unity.VectorGraphics
{
    public interface IFill
    {
    }

    public class SolidFill : IFill
    {
        public Color Color;
    }

    public class Stroke
    {
        public Color Color;
        public float HalfThickness;
    }

    /// <summary>One SVG element: its closed or open outlines, with its fill and stroke (either may be null).</summary>
    public class Shape
    {
        public List<Vector2[]> Contours = new List<Vector2[]>();
        public bool Closed = true;
        public IFill Fill;
        public Stroke Stroke;
    }

    public class Scene
    {
        public List<Shape> Shapes = new List<Shape>();
    }

    public struct SceneInfo
    {
        public Scene Scene;
    }

    /// <summary>
    /// Reads &lt;rect&gt;, &lt;polygon&gt;, &lt;polyline&gt; and &lt;path&gt; (M, L, H, V, Z, absolute or
    /// relative) with their fill, stroke and stroke-width (attributes, inherited from groups).
    /// Coordinates stay in SVG units, y pointing down; transforms and curves are not read.
    /// </summary>
    public static class SVGParser
    {
        /// <summary>
        /// The dpi, pixelsPerUnit, window size and clipViewport arguments are all ignored, so the
        /// scene always comes out in raw SVG units; the package uses them.
        /// </summary>
        public static SceneInfo ImportSVG(TextReader textReader, float dpi = 0, float pixelsPerUnit = 1, int windowWidth = 0, int windowHeight = 0, bool clipViewport = false)
        {
            Scene scene = new Scene();
            foreach (XElement e in XDocument.Load(textReader).Descendants())
            {
                Shape shape = new Shape();
                switch (e.Name.LocalName)
                {
                    case "rect":
                        float x = Num(e, "x"), y = Num(e, "y"), w = Num(e, "width"), h = Num(e, "height");
                        shape.Contours.Add(new[] { new Vector2(x, y), new Vector2(x + w, y), new Vector2(x + w, y + h), new Vector2(x, y + h) });
                        break;
                    case "polygon":
                    case "polyline":
                        float[] n = Numbers((string)e.Attribute("points"));
                        shape.Contours.Add(Enumerable.Range(0, n.Length / 2).Select(i => new Vector2(n[2 * i], n[2 * i + 1])).ToArray());
                        shape.Closed = e.Name.LocalName == "polygon";
                        break;
                    case "path":
                        ReadPath((string)e.Attribute("d"), shape);
                        break;
                    default:
                        continue;
                }
                // Only the fill, stroke and stroke-width attributes are read. A style attribute,
                // fill-opacity, stroke-opacity and opacity have no effect here, while the package
                // reads them.
                string fill = Inherited(e, "fill") ?? "black";
                if (fill != "none")
                {
                    shape.Fill = new SolidFill { Color = ParseColor(fill) };
                }
                string stroke = Inherited(e, "stroke") ?? "none";
                if (stroke != "none")
                {
                    string width = Inherited(e, "stroke-width");
                    shape.Stroke = new Stroke { Color = ParseColor(stroke), HalfThickness = (width == null ? 1 : Parse(width)) / 2 };
                }
                scene.Shapes.Add(shape);
            }
            return new SceneInfo { Scene = scene };
        }

        /// <summary>
        /// A path of straight lines: each M starts a contour; the path counts as closed once a Z
        /// closes one.
        /// </summary>
        static void ReadPath(string d, Shape shape)
        {
            // Curve and arc letters such as C, Q and A are not matched, so their numbers carry on
            // the previous command as straight points; the package draws the curves.
            List<string> tokens = Regex.Matches(d ?? "", @"[MmLlHhVvZz]|-?(\d+\.?\d*|\.\d+)([eE][-+]?\d+)?").Select(m => m.Value).ToList();
            List<Vector2> contour = null;
            Vector2 pen = Vector2.zero;
            Vector2 start = Vector2.zero;
            char command = 'M';
            shape.Closed = false;
            for (int k = 0; k < tokens.Count;)
            {
                if (char.IsLetter(tokens[k][0]))
                {
                    command = tokens[k++][0];
                    if (char.ToUpper(command) == 'Z')
                    {
                        shape.Closed = true;
                        pen = start;
                        contour = null;
                    }
                    continue;
                }
                Vector2 origin = char.IsLower(command) ? pen : Vector2.zero;
                char c = char.ToUpper(command);
                if (c == 'H')
                {
                    pen = new Vector2(origin.x + Parse(tokens[k++]), pen.y);
                }
                else if (c == 'V')
                {
                    pen = new Vector2(pen.x, origin.y + Parse(tokens[k++]));
                }
                else
                {
                    pen = origin + new Vector2(Parse(tokens[k]), Parse(tokens[k + 1]));
                    k += 2;
                }
                if (c == 'M')
                {
                    contour = new List<Vector2>();
                    shape.Contours.Add(null);
                    start = pen;
                    // Further pairs after a moveto are linetos.
                    command = char.IsLower(command) ? 'l' : 'L';
                }
                else if (contour == null)
                {
                    // Drawing on after Z starts a new contour at the closed one's start.
                    contour = new List<Vector2> { start };
                    shape.Contours.Add(null);
                }
                contour.Add(pen);
                shape.Contours[shape.Contours.Count - 1] = contour.ToArray();
            }
        }

        static string Inherited(XElement e, string name)
        {
            for (; e != null; e = e.Parent)
            {
                string value = (string)e.Attribute(name);
                if (value != null)
                {
                    return value.Trim();
                }
            }
            return null;
        }

        static float Num(XElement e, string name)
        {
            string value = (string)e.Attribute(name);
            return value == null ? 0 : Parse(value);
        }

        static float Parse(string s)
        {
            return float.Parse(s.Trim().Replace("px", ""), CultureInfo.InvariantCulture);
        }

        static float[] Numbers(string s)
        {
            return (s ?? "").Split(new[] { ' ', ',', '\t', '\n', '\r' }, System.StringSplitOptions.RemoveEmptyEntries).Select(Parse).ToArray();
        }

        /// <summary>#rgb, #rrggbb, or the names black and white.</summary>
        static Color ParseColor(string s)
        {
            // Any colour name other than black or white, and any rgb() value, fails in int.Parse
            // with a FormatException here, whereas the package knows the SVG colour names.
            if (s == "black")
            {
                return Color.black;
            }
            if (s == "white")
            {
                return Color.white;
            }
            string hex = s.TrimStart('#');
            if (hex.Length == 3)
            {
                hex = new string(hex.SelectMany(c => new[] { c, c }).ToArray());
            }
            int v = int.Parse(hex, NumberStyles.HexNumber);
            return new Color32((byte)(v >> 16), (byte)(v >> 8), (byte)v, 255);
        }
    }
}
