/*
 * Parsing runs in three steps. Tokenise splits the text, ParseNodes builds a tree of keyed nodes,
 * and CreateFromText walks Objects and Connections to make GameObjects, pass geometry to
 * AddGeometry and parent the results. Models and geometry are keyed by their first value, the
 * object ID that Connections refer to. Building each mesh is left to OBJCreator.AddMesh.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

// Builds a GameObject tree from ASCII FBX (7.x, the ';'-commented text form): one GameObject per
// Model, named without its "Model::" prefix, posed by its Lcl Translation/Rotation/Scaling (Euler
// degrees, taken in Unity's order) and parented as the Connections say; each Geometry's Vertices
// and PolygonVertexIndex (a negative index -i-1 ends a polygon) become the mesh of the model it
// connects to. Several top-level models get a common root named "Model".
public class FBXCreator
{
    /// <summary>
    /// Holds one key, its values in order and its brace-enclosed children; the root node has no
    /// name.
    /// </summary>
    class Node
    {
        public string Name;
        public List<string> Values = new List<string>();
        public List<Node> Children = new List<Node>();

        public Node Child(string N)
        {
            return Children.Find(C => C.Name == N);
        }

        // Array values are either inline or in a child "a" (7.x: "Vertices: *24 { a: ... }")
        public List<string> Array()
        {
            Node A = Child("a");
            return A != null ? A.Values : Values;
        }
    }

    public static GameObject CreateFromText(string S, bool AddColliders)
    {
        List<string> Tokens = Tokenise(S);
        // Pos is passed by ref so that nested ParseNodes calls advance one shared cursor.
        int Pos = 0;
        Node Doc = new Node();
        Doc.Children = ParseNodes(Tokens, ref Pos);

        Dictionary<string, GameObject> Models = new Dictionary<string, GameObject>();
        Dictionary<string, Node> Geometry = new Dictionary<string, Node>();
        // Without Objects, an empty node stands in and no models are made, so Top is empty and a
        // childless "Model" root is returned.
        Node Objects = Doc.Child("Objects") ?? new Node();
        foreach (Node N in Objects.Children)
        {
            if (N.Name == "Geometry" && N.Values.Count > 0)
            {
                Geometry[N.Values[0]] = N;
            }
            if (N.Name == "Model" && N.Values.Count > 1)
            {
                GameObject G = new GameObject();
                string Name = N.Values[1];
                G.name = Name.Contains("::") ? Name.Substring(Name.IndexOf("::") + 2) : Name;
                foreach (Node P in (N.Child("Properties70") ?? new Node()).Children)
                {
                    // Value 0 names the property, and only entries with at least seven values have
                    // their components read from positions 4 to 6.
                    if (P.Values.Count < 7)
                    {
                        continue;
                    }
                    Vector3 V = new Vector3(OBJCreator.F(P.Values[4]), OBJCreator.F(P.Values[5]), OBJCreator.F(P.Values[6]));
                    if (P.Values[0] == "Lcl Translation") G.transform.localPosition = V;
                    if (P.Values[0] == "Lcl Rotation") G.transform.localRotation = Quaternion.Euler(V);
                    if (P.Values[0] == "Lcl Scaling") G.transform.localScale = V;
                }
                // The GameObject is stored under the model ID in value 0; value 1 is the name
                // string.
                Models[N.Values[0]] = G;
            }
        }

        List<GameObject> Top = new List<GameObject>(Models.Values);
        foreach (Node C in (Doc.Child("Connections") ?? new Node()).Children)
        {
            // C: "OO", child, parent
            if (C.Name != "C" || C.Values.Count < 3 || !Models.ContainsKey(C.Values[2]))
            {
                continue;
            }
            // Only connections whose parent is a model are used, so a model linked to anything
            // else stays top-level.
            GameObject Parent = Models[C.Values[2]];
            if (Models.ContainsKey(C.Values[1]))
            {
                Models[C.Values[1]].transform.SetParent(Parent.transform, false);
                Top.Remove(Models[C.Values[1]]);
            }
            else if (Geometry.ContainsKey(C.Values[1]))
            {
                // A geometry connected to a model is built into that model's GameObject.
                AddGeometry(Parent, Geometry[C.Values[1]], AddColliders);
            }
        }

        // A single top-level model is returned as is; zero or several models get a new root.
        if (Top.Count == 1)
        {
            return Top[0];
        }
        GameObject Root = new GameObject();
        Root.name = "Model";
        foreach (GameObject G in Top)
        {
            G.transform.SetParent(Root.transform, false);
        }
        return Root;
    }

    static void AddGeometry(GameObject G, Node Geo, bool AddColliders)
    {
        List<Vector3> Verts = new List<Vector3>();
        // Values are read in triples; a trailing one or two are ignored, so 7 values give 2
        // vertices.
        List<string> V = (Geo.Child("Vertices") ?? new Node()).Array();
        for (int i = 0; i + 2 < V.Count; i += 3)
        {
            Verts.Add(new Vector3(OBJCreator.F(V[i]), OBJCreator.F(V[i + 1]), OBJCreator.F(V[i + 2])));
        }
        List<int> Tris = new List<int>();
        List<int> Poly = new List<int>();
        foreach (string I in (Geo.Child("PolygonVertexIndex") ?? new Node()).Array())
        {
            int Index = int.Parse(I, CultureInfo.InvariantCulture);
            // A polygon's closing index is stored as -i-1, so -3 decodes to vertex 2.
            Poly.Add(Index < 0 ? -Index - 1 : Index);
            if (Index < 0)
            {
                // Fan triangulation from the first corner: quad 0,1,2,3 gives triangles 0,1,2 and
                // 0,2,3.
                for (int k = 2; k < Poly.Count; k++)
                {
                    Tris.Add(Poly[0]);
                    Tris.Add(Poly[k - 1]);
                    Tris.Add(Poly[k]);
                }
                // Indices after the last negative one never close a polygon and are dropped.
                Poly.Clear();
            }
        }
        OBJCreator.AddMesh(G, Verts, Tris, AddColliders);
    }

    // Keys ("Name:"), quoted strings, bare values and braces; ';' comments and commas dropped
    static List<string> Tokenise(string S)
    {
        List<string> T = new List<string>();
        int i = 0;
        while (i < S.Length)
        {
            char C = S[i];
            // A comment runs to the end of the line; the newline is then skipped as whitespace.
            if (C == ';')
            {
                while (i < S.Length && S[i] != '\n') i++;
            }
            else if (char.IsWhiteSpace(C) || C == ',')
            {
                i++;
            }
            else if (C == '{' || C == '}')
            {
                T.Add(C.ToString());
                i++;
            }
            else if (C == '"')
            {
                int End = S.IndexOf('"', i + 1);
                if (End < 0) End = S.Length;
                // a leading quote marks a string value, so it cannot be taken for a key
                T.Add("\"" + S.Substring(i + 1, End - i - 1));
                i = End + 1;
            }
            else
            {
                StringBuilder B = new StringBuilder();
                // A bare token stops at whitespace, a comma, a brace, a quote or ';', so
                // "Vertices:" and "*24" each come out whole.
                while (i < S.Length && !char.IsWhiteSpace(S[i]) && ",{}\";".IndexOf(S[i]) < 0)
                {
                    B.Append(S[i++]);
                }
                T.Add(B.ToString());
            }
        }
        return T;
    }

    // Node := Key values* ('{' Node* '}')?
    static List<Node> ParseNodes(List<string> T, ref int Pos)
    {
        List<Node> Nodes = new List<Node>();
        // Stops at a closing brace without consuming it; the caller steps past it.
        while (Pos < T.Count && T[Pos] != "}")
        {
            string Key = T[Pos++];
            if (!Key.EndsWith(":") || Key.StartsWith("\""))
            {
                continue;
            }
            Node N = new Node();
            N.Name = Key.Substring(0, Key.Length - 1);
            // Values are collected until a brace or the next key; a quoted string ending in ':'
            // still counts as a value.
            while (Pos < T.Count && T[Pos] != "{" && T[Pos] != "}" && !(T[Pos].EndsWith(":") && !T[Pos].StartsWith("\"")))
            {
                string V = T[Pos++];
                // Array counts such as "*24" are dropped, leaving only the elements.
                if (!V.StartsWith("*"))
                {
                    N.Values.Add(V.StartsWith("\"") ? V.Substring(1) : V);
                }
            }
            if (Pos < T.Count && T[Pos] == "{")
            {
                Pos++;
                N.Children = ParseNodes(T, ref Pos);
                Pos++;
            }
            Nodes.Add(N);
        }
        return Nodes;
    }
}
