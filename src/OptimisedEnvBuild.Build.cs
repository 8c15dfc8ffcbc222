using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// Scene_BuildOptimisedVer: indexes the scene's assets, fetches the relationship data from the web API, then gives each
/// asset one box collider, strips the binding behaviours, keeps rigidbodies only on moving parts and links the relationships.
/// </summary>
public partial class OptimisedEnvBuild : MonoBehaviour
{
    // A relation between two assets (type 0 = none)
    public class RelInfo
    {
        public int from;
        public int to;
        public int type;
    }

    // A relationship type
    public class RelationInfo
    {
        public int ID;
        public string Name;
    }

    // Sign of ARDI y against the scene's z
    public static bool InvertY;
    // The asset the build is centred on
    public int AroundAsset;
    public int UnfadedLayer = 12;

    List<ObjectIndex> Created = new List<ObjectIndex>();
    Dictionary<int, GameObject> IDMapping = new Dictionary<int, GameObject>();
    List<RelInfo> Relations = new List<RelInfo>();
    List<RelationInfo> Relationships = new List<RelationInfo>();

    public void Scene_BuildOptimisedVer()
    {
        Created.Clear();
        IDMapping.Clear();
        foreach (Identity Id in FindObjectsOfType<Identity>())
        {
            // Redirected identities belong to the asset above them
            if (Id.Redirect != null)
            {
                continue;
            }
            Created.Add(new ObjectIndex(Id.ARDIID, Id.gameObject));
            if (!Id.Secondary || !IDMapping.ContainsKey(Id.ARDIID))
            {
                IDMapping[Id.ARDIID] = Id.gameObject;
            }
        }

        ARDIServer Srv = DataCore.GetCore().GetComponent<ARDIServer>();
        Srv.CallAPI("relationships", delegate (string Types)
        {
            Relationships.Clear();
            foreach (XmlElement E in ARDIServer.Catalogue(Types, "relationship"))
            {
                RelationInfo RI = new RelationInfo();
                RI.ID = int.Parse(E.GetAttribute("id"));
                RI.Name = E.GetAttribute("name");
                Relationships.Add(RI);
            }
            Srv.CallAPI("relations", delegate (string Links)
            {
                foreach (XmlElement E in ARDIServer.Catalogue(Links, "relation"))
                {
                    RelInfo R = new RelInfo();
                    R.from = int.Parse(E.GetAttribute("from"));
                    R.to = int.Parse(E.GetAttribute("to"));
                    R.type = int.Parse(E.GetAttribute("type"));
                    Relations.Add(R);
                }
                Optimise();
            });
        });
    }

    void Optimise()
    {
        foreach (ObjectIndex A in Created)
        {
            AddBaseCollider(A.G);
            StripSuspectBehaviours(A.G);
        }
        OptimiseRigidBodies();
        AddRelationshipsToAssets();
        Debug.Log("Optimised " + Created.Count + " Assets");
    }

    // "x,y,z" to a vector
    public static Vector3 StrToVector(string S)
    {
        return ScriptStep.ParseVector3(S);
    }

    // Where relationship Rel attaches to G: G itself (the callers keep no anchor)
    GameObject GetAnchor(GameObject G, bool Forwards, string Rel)
    {
        return G;
    }
}
