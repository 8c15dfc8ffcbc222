// A cut point handed to the cap triangulation.
public class HullVertex : MIConvexHull.IVertex
{
    public double[] Position { get; set; }
}
