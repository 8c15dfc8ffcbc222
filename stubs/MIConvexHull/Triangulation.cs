// Stand-in for the MIConvexHull library: the Delaunay triangulation AOESlicer calls, for points
// that lie on one plane. The 2D triangulation itself is NetTopologySuite's.
using System;
using System.Collections.Generic;
using NetTopologySuite.Geometries;
using NetTopologySuite.Triangulate;

namespace MIConvexHull
{
    public interface IVertex
    {
        double[] Position { get; }
    }

    public abstract class TriangulationCell<TVertex, TCell> where TVertex : IVertex where TCell : TriangulationCell<TVertex, TCell>
    {
        public TVertex[] Vertices { get; set; }
    }

    public class TriangulationComputationConfig
    {
    }

    public class DelaunayTriangulation<TVertex, TCell> where TVertex : IVertex where TCell : TriangulationCell<TVertex, TCell>, new()
    {
        public IEnumerable<TCell> Cells { get; set; }

        public static DelaunayTriangulation<TVertex, TCell> Create(IList<TVertex> data, TriangulationComputationConfig config)
        {
            List<TCell> cells = new List<TCell>();
            DelaunayTriangulation<TVertex, TCell> result = new DelaunayTriangulation<TVertex, TCell>();
            result.Cells = cells;
            if (data.Count < 3)
                return result;

            // Two axes spanning the points' plane: from the first point to the farthest one, and
            // the direction of the point farthest from that line.
            double[] o = data[0].Position;
            double[] u = Farthest(data, o, null);
            if (Length(u) == 0)
                return result;
            u = Scale(u, 1 / Length(u));
            double[] v = Farthest(data, o, u);
            if (Length(v) < 1e-9)
                return result;
            v = Scale(v, 1 / Length(v));

            Dictionary<Coordinate, TVertex> byCoordinate = new Dictionary<Coordinate, TVertex>();
            List<Coordinate> coords = new List<Coordinate>();
            foreach (TVertex p in data)
            {
                double[] d = Sub(p.Position, o);
                Coordinate c = new Coordinate(Dot(d, u), Dot(d, v));
                if (byCoordinate.ContainsKey(c))
                    continue;
                byCoordinate[c] = p;
                coords.Add(c);
            }

            DelaunayTriangulationBuilder builder = new DelaunayTriangulationBuilder();
            builder.SetSites(coords);
            Geometry triangles = builder.GetTriangles(new GeometryFactory());
            for (int i = 0; i < triangles.NumGeometries; i++)
            {
                Coordinate[] ring = triangles.GetGeometryN(i).Coordinates;
                TCell cell = new TCell();
                cell.Vertices = new TVertex[] { byCoordinate[ring[0]], byCoordinate[ring[1]], byCoordinate[ring[2]] };
                cells.Add(cell);
            }
            return result;
        }

        // The offset from o to the point farthest from o (or, given an axis, farthest from the
        // line through o along it), with the component along the axis removed.
        static double[] Farthest(IList<TVertex> data, double[] o, double[] axis)
        {
            double[] best = new double[3];
            foreach (TVertex p in data)
            {
                double[] d = Sub(p.Position, o);
                if (axis != null)
                    d = Sub(d, Scale(axis, Dot(d, axis)));
                if (Length(d) > Length(best))
                    best = d;
            }
            return best;
        }

        static double[] Sub(double[] a, double[] b) { return new double[] { a[0] - b[0], a[1] - b[1], a[2] - b[2] }; }
        static double[] Scale(double[] a, double s) { return new double[] { a[0] * s, a[1] * s, a[2] * s }; }
        static double Dot(double[] a, double[] b) { return a[0] * b[0] + a[1] * b[1] + a[2] * b[2]; }
        static double Length(double[] a) { return Math.Sqrt(Dot(a, a)); }
    }
}
