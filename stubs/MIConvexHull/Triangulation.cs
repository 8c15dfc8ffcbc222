// Stand-in for the MIConvexHull library: the Delaunay triangulation AOESlicer calls, for 2D points.
// The triangulation itself is NetTopologySuite's.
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

    /// <summary>
    /// MIConvexHull's cells also carry an Adjacency array of neighbouring cells, which this stub
    /// leaves out.
    /// </summary>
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

        /// <summary>
        /// This stub never reads config; MIConvexHull uses its settings, such as the point
        /// translation and plane distance tolerance, when it computes.
        /// </summary>
        public static DelaunayTriangulation<TVertex, TCell> Create(IList<TVertex> data, TriangulationComputationConfig config)
        {
            List<TCell> cells = new List<TCell>();
            DelaunayTriangulation<TVertex, TCell> result = new DelaunayTriangulation<TVertex, TCell>();
            result.Cells = cells;
            if (data.Count < 3)
                return result;

            // The triangulation's dimension is that of the points: 2D points give triangles here;
            // others would give cells of more vertices, which this stand-in does not compute.
            if (data[0].Position.Length != 2)
                throw new NotSupportedException("the stand-in triangulates 2D points only");

            Dictionary<Coordinate, TVertex> byCoordinate = new Dictionary<Coordinate, TVertex>();
            List<Coordinate> coords = new List<Coordinate>();
            foreach (TVertex p in data)
            {
                Coordinate c = new Coordinate(p.Position[0], p.Position[1]);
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
    }
}
