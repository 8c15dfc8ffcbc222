using System.Collections.Generic;
using UnityEngine;
using static Nodes;

// Builds the model parts a scene carries for the kinematic solvers, the mesh slicer, the tube links,
// the mouse light and the held object, with the fields wired as the scene would
public static class MechanismScene
{
    // All of them in one scene
    public static void Build()
    {
        Arm();
        Elbow();
        Crank();
        Pointer();
        Spring();
        Stroke();
        GameObject D = Door().gameObject;
        Var(D, "Mode", "100");
        Var(D, "Open", "50", 200);
        Slicer();
        Links(new Vector3(0, 1, 0), new Vector3(0, 1, 4), new Vector3(4, 1, 4));
        Light();
        Hold();
    }

    // The two-link arm: the boom's solver turns it so its hinge, 5 out, meets the stick's reach (3.9 + 0.1)
    // about the remote hinge at z 3 (the circles meet at y 4, z 3) and hands the angle to the stick;
    // the base also carries a bucket that holds its own angle and a platform kept level
    public static KinAngleSolver Arm()
    {
        KinAngleSolver K = new GameObject("Boom").AddComponent<KinAngleSolver>();
        float z = (25 - 3.9f * 3.9f + 9) / 6;
        K.HingePointLocal = Node("Local", new Vector3(0, Mathf.Sqrt(25 - z * z), z));
        K.HingePointRemote = Node("Remote", new Vector3(0, 0, 3));
        Transform Base = Node("Base", Vector3.zero);
        K.HingedObject = Node("Stick", Vector3.zero, Base);
        K.HingedObject.gameObject.AddComponent<HoldAbsoluteAngle>();
        Node("Bucket", Vector3.zero, Base).gameObject.AddComponent<HoldAbsoluteAngle>();
        Node("Platform", Vector3.zero, Base).gameObject.AddComponent<KinLevelOut>();
        K.DebugSphere = Node("Debug", Vector3.zero);
        return K;
    }

    // The elbow turns the forearm toward the hinge point on its radius-2 circle, (0, 1.2, 1.6),
    // which from the forearm lies 60 degrees off z
    public static KinElbowSolver Elbow()
    {
        KinElbowSolver E = new GameObject("Elbow").AddComponent<KinElbowSolver>();
        E.HingePointLocal = Node("Local", new Vector3(0, 0, 2));
        E.HingePointOther = Node("Other", new Vector3(0, 3, 4));
        E.OtherObject = Node("Forearm", new Vector3(0, 1.2f - Mathf.Sqrt(3) / 2, 1.1f));
        E.OtherObject.rotation = Quaternion.Euler(0, 90, 0);
        return E;
    }

    // The rod pinned 3 out and the crank at x 5 with its pin 4 out: radius 3 about the rod and 4 about
    // the crank meet at (1.8, 0, 2.4)
    public static KinJointSolver2 Crank()
    {
        KinJointSolver2 J = new GameObject("Rod").AddComponent<KinJointSolver2>();
        J.LocalPoint = Node("Pin", new Vector3(3, 0, 0), J.transform);
        J.RotatingPoint = Node("CrankPin", new Vector3(0, 0, 4), Node("Crank", new Vector3(5, 0, 0)));
        J.Link = new GameObject("Link");
        return J;
    }

    // A part turned a quarter off facing its goal
    public static KinPointTowards Pointer()
    {
        KinPointTowards P = new GameObject("Pointer").AddComponent<KinPointTowards>();
        P.Target = Node("Goal", new Vector3(0, 0, 4)).gameObject;
        P.Offset = new Vector3(0, 90, 0);
        return P;
    }

    // A spring 2 long stretched toward its anchor 4 above
    public static KinStretchTowards Spring()
    {
        KinStretchTowards S = new GameObject("Spring").AddComponent<KinStretchTowards>();
        S.transform.localScale = new Vector3(1, 2, 1);
        S.Axis = KinStretchTowards.StretchAxis.YAxis;
        S.Target = Node("Anchor", new Vector3(0, 4, 0)).gameObject;
        return S;
    }

    // A cylinder turned to face x whose rod strokes by its shared value "Stroke" (500 of 1000)
    public static KinStroke Stroke()
    {
        KinStroke K = new GameObject("Cylinder").AddComponent<KinStroke>();
        K.transform.rotation = Quaternion.Euler(0, 90, 0);
        K.PropName = "Stroke";
        K.Target = Node("Rod", new Vector3(0, 0, 1), K.transform).gameObject;
        Var(K.gameObject, "Stroke", "500", 1000);
        return K;
    }

    // A door playing its swing or slide clip by the shared value "Mode", posed by "Open"
    public static ConditionalAnimationSplitter Door()
    {
        GameObject G = new GameObject("Door");
        G.AddComponent<Animation>();
        ConditionalAnimationSplitter S = G.AddComponent<ConditionalAnimationSplitter>();
        S.AnimOne = new AnimationClip { name = "Swing" };
        S.AnimTwo = new AnimationClip { name = "Slide" };
        S.ConditionProperty = "Mode";
        S.AnimateProperty = "Open";
        return S;
    }

    // A shared value on g, as the model's behaviours give it
    public static SharedVariable Var(GameObject g, string name, string value, float max = 100)
    {
        SharedVariable V = g.AddComponent<SharedVariable>();
        V.Name = name;
        V.Value = value;
        V.Maximum = max;
        return V;
    }

    // A tank whose cube mesh the slicer cuts
    public static AOESlicer Slicer()
    {
        GameObject G = new GameObject("Tank");
        G.AddComponent<MeshFilter>().sharedMesh = Cube();
        return G.AddComponent<AOESlicer>();
    }

    // A pipe as a tube through the points, placed at the first
    public static CosmeticLinks Links(params Vector3[] points)
    {
        CosmeticLinks L = new GameObject("Pipe").AddComponent<CosmeticLinks>();
        L.transform.position = points[0];
        L.Points = new List<Vector3>(points);
        L.MaterialToUse = new Material { name = "Pipe" };
        return L;
    }

    // A lamp the mouse ray from the main camera moves onto what it hits on the default layer: a wall 10 ahead
    public static MouseLight Light()
    {
        GameObject Cam = new GameObject("Main Camera");
        Cam.AddComponent<Camera>();
        Cam.tag = "MainCamera";
        Node("Wall", new Vector3(0, 0, 10)).gameObject.AddComponent<BoxCollider>().size = new Vector3(4, 4, 2);
        MouseLight ML = new GameObject("Pointer").AddComponent<MouseLight>();
        ML.Target = new GameObject("Lamp").AddComponent<Light>();
        ML.Layers = 1;
        return ML;
    }

    // A torch held 1 above the hand
    public static HoldMouse Hold()
    {
        HoldMouse H = new GameObject("Hand").AddComponent<HoldMouse>();
        H.HoldInHand = new GameObject("Torch");
        H.Offset = new Vector3(0, 1, 0);
        return H;
    }

    // A unit cube on the origin with four vertices per face, faces listed +y, +z, -z, +x, -x, -y
    public static Mesh Cube()
    {
        var V = new List<Vector3>();
        var T = new List<int>();
        foreach (var (k, side) in new[] { (1, 0.5f), (2, 0.5f), (2, -0.5f), (0, 0.5f), (0, -0.5f), (1, -0.5f) })
        {
            int b = V.Count;
            foreach (var (a, c) in new[] { (-1, -1), (-1, 1), (1, 1), (1, -1) })
            {
                float[] p = new float[3];
                p[k] = side;
                p[(k + 1) % 3] = a * 0.5f;
                p[(k + 2) % 3] = c * 0.5f;
                V.Add(new Vector3(p[0], p[1], p[2]));
            }
            T.AddRange(new[] { b, b + 1, b + 2, b, b + 2, b + 3 });
        }
        Mesh M = new Mesh();
        M.SetVertices(V);
        M.SetTriangles(T, 0);
        return M;
    }
}
