// Stand-in for the classes of the ClipperLib polygon library that src/ClipperLib lacks (IntPoint,
// PolyNode, Clipper): the work is handed to the Clipper2 package from NuGet.
using System;
using System.Collections.Generic;
using Clipper2Lib;

namespace ClipperLib
{
    public struct IntPoint
    {
        public long X;
        public long Y;

        public IntPoint(long x, long y)
        {
            X = x;
            Y = y;
        }
    }

    /// <summary>A node of a polygon tree; src/ClipperLib's PolyTree derives from it.</summary>
    public class PolyNode
    {
        protected internal List<PolyNode> m_Childs = new List<PolyNode>();
    }

    public static class Clipper
    {
        /// <summary>Clipper's default miter limit: corners stick out at most twice the offset.</summary>
        private const double MiterLimit = 2.0;

        /// <summary>True when the polygon winds counter-clockwise (its signed area is not negative).</summary>
        public static bool Orientation(List<IntPoint> poly)
        {
            return Clipper2Lib.Clipper.IsPositive(ToPath(poly));
        }

        public static List<List<IntPoint>> OffsetPolygons(List<List<IntPoint>> polys, double delta)
        {
            return Offset(polys, delta, Clipper2Lib.JoinType.Square);
        }

        /// <summary>
        /// Grows (or shrinks, for a negative delta) closed polygons and merges the results.
        /// joinType is a ClipperLib.JoinType (jtSquare, jtRound, jtMiter): that enum lives in
        /// src/ClipperLib, which this assembly cannot see, so it is taken by its name.
        /// </summary>
        public static List<List<IntPoint>> OffsetPolygons(List<List<IntPoint>> polys, double delta, Enum joinType)
        {
            return Offset(polys, delta, Enum.Parse<Clipper2Lib.JoinType>(joinType.ToString().Substring(2)));
        }

        /// <summary>Drops the vertices lying within distance of the line through their neighbours.</summary>
        public static List<List<IntPoint>> CleanPolygons(List<List<IntPoint>> polys, double distance)
        {
            return FromPaths(Clipper2Lib.Clipper.SimplifyPaths(ToPaths(polys), distance, true));
        }

        private static List<List<IntPoint>> Offset(List<List<IntPoint>> polys, double delta, Clipper2Lib.JoinType joinType)
        {
            return FromPaths(Clipper2Lib.Clipper.InflatePaths(ToPaths(polys), delta, joinType, Clipper2Lib.EndType.Polygon, MiterLimit));
        }

        private static Path64 ToPath(List<IntPoint> poly)
        {
            var path = new Path64(poly.Count);
            foreach (IntPoint p in poly)
            {
                path.Add(new Point64(p.X, p.Y));
            }
            return path;
        }

        private static Paths64 ToPaths(List<List<IntPoint>> polys)
        {
            var paths = new Paths64(polys.Count);
            foreach (List<IntPoint> poly in polys)
            {
                paths.Add(ToPath(poly));
            }
            return paths;
        }

        private static List<List<IntPoint>> FromPaths(Paths64 paths)
        {
            var polys = new List<List<IntPoint>>(paths.Count);
            foreach (Path64 path in paths)
            {
                var poly = new List<IntPoint>(path.Count);
                foreach (Point64 p in path)
                {
                    poly.Add(new IntPoint(p.X, p.Y));
                }
                polys.Add(poly);
            }
            return polys;
        }
    }
}
