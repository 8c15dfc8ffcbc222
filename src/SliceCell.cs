// A triangle of the cap triangulation; Verticies holds its indices into the sliced mesh.
public class SliceCell : MIConvexHull.TriangulationCell<HullVertex, SliceCell>
{
    public int[] Verticies;
}
