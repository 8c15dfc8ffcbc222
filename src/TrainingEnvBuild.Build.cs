using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// The start of the build: fetches the assets from the web API, creates each one from its model under Environment with
/// its tags and applies the bindings saved for the assets.
/// </summary>
public partial class TrainingEnvBuild : MonoBehaviour
{
    public class TextureDetail
    {
        public Color Colour;
    }

    // Asset BoundTo is bound onto part SubComponent ("a/b/c") of asset AssetID; BP null = all its properties
    public class BindingInstructions
    {
        public int AssetID;
        public string SubComponent = string.Empty;
        public int BoundTo;
        public List<BindingProperty> BP;
        public bool CopyIdentity;
    }

    public class BindingAssetDetail
    {
        public int ID;
        public string Name;
        public string ERN;
        public List<BindingAssetProperty> Properties;
    }

    // ModelProperty "" = show the property as a new variable
    public class BindingProperty
    {
        public int ARDIProperty;
        public string ModelProperty = string.Empty;
        public float Min;
        public float Max;
    }

    // Value "@key:initial" or "@a:b:c:initial" is live; Range is min,max
    public class BindingAssetProperty
    {
        public int ID;
        public string Value;
        public string Format;
        public Vector2 Range;
        public string Reference;
    }

    public class PropertyInfo
    {
        public int ID;
        public string Name;
        public string TypeName;
    }

    public GameObject Environment;
    public int LayerNumber = 8;
    public int UnfadedLayer = 12;
    public DynamicServerSource DSS;
    ARDIServer Srv;

    XmlDocument LoadingDoc;
    Vector3 Location;
    Quaternion Facing = Quaternion.identity;
    Vector3 Scaling = Vector3.one;
    Dictionary<int, List<TextureDetail>> TextureList = new Dictionary<int, List<TextureDetail>>();

    public List<int> ObjectsPresent = new List<int>();
    public List<ObjectIndex> Created = new List<ObjectIndex>();
    List<BindingAssetDetail> Assets = new List<BindingAssetDetail>();
    List<PropertyInfo> PropertyList = new List<PropertyInfo>();
    List<string> PropertiesPresent = new List<string>();

    IEnumerator Start()
    {
        Srv = DataCore.GetCore().GetComponent<ARDIServer>();
        if (DSS == null)
        {
            DSS = DataCore.GetCore().GetComponent<DynamicServerSource>();
        }
        string Api = "http://" + Srv.WebURL + "/api/";

        WWW W = new WWW(Api + "assets");
        yield return W;
        foreach (string S in W.text.Split('\n'))
        {
            if (S.Trim() != string.Empty)
            {
                ObjectsPresent.Add(int.Parse(S));
            }
        }

        List<BindingInstructions> Bindings = new List<BindingInstructions>();
        while (ObjectsPresent.Count > 0)
        {
            int ID = ObjectsPresent[0];
            int Pending = ObjectsPresent.Count;
            W = new WWW(Api + "assetdetails?id=" + ID);
            yield return W;

            LoadingDoc = null;
            Scaling = new Vector3(float.NaN, float.NaN, float.NaN);
            LoadObjectDetails(W.text);
            // LoadObjectDetails drops objects without a model or a location itself; details that fail to parse
            // (logged there) leave the scale, read last from the location, unset
            if (ObjectsPresent.Count < Pending)
            {
                continue;
            }
            ObjectsPresent.RemoveAt(0);
            if (LoadingDoc == null || float.IsNaN(Scaling.x) || LoadingDoc.GetElementsByTagName("modelid").Count == 0)
            {
                continue;
            }
            BindingAssetDetail Detail = ReadDetail(ID, LoadingDoc);
            Assets.Add(Detail);

            // the details saved for the asset (its model's if it has none)
            W = new WWW(Api + "vemodeldetails?id=" + ID);
            yield return W;
            if (!string.IsNullOrEmpty(W.error))
            {
                Debug.LogWarning("No Model For Object " + ID + ": " + W.error);
                continue;
            }
            XmlDocument Model = new XmlDocument();
            Model.LoadXml(W.text);
            ReadBinding(ID, Model, Bindings);

            XmlNodeList Geometry = Model.GetElementsByTagName("geometry");
            if (Geometry.Count == 0)
            {
                continue;
            }
            W = new WWW("http://" + Srv.WebURL + Geometry[0].InnerText);
            yield return W;
            if (!string.IsNullOrEmpty(W.error) || W.text == string.Empty)
            {
                Debug.LogWarning("Unable To Load Model For Object " + ID + ": " + W.error);
                continue;
            }
            GameObject G = W.text[0] == ';' ? FBXCreator.CreateFromText(W.text, false) : OBJCreator.CreateFromText(W.text, Detail.Name, false);
            G.name = Detail.Name;
            G.AddComponent<OriginalScaling>().OriginalScale = G.transform.localScale;
            G.transform.SetParent(Environment.transform, false);
            G.transform.localPosition = Location;
            G.transform.localRotation = Facing;
            G.transform.localScale = Scaling;
            Identity Id = G.AddComponent<Identity>();
            Id.ARDIID = ID;
            Id.Name = Detail.Name;
            Id.TagName = Detail.ERN;
            string Tags = Text(LoadingDoc, "tags");
            if (Tags != string.Empty)
            {
                G.AddComponent<Tagged>().Tags = Tags.Split(',');
            }
            Created.Add(new ObjectIndex(ID, G));
        }

        // the property catalogue the data core loaded
        foreach (ARDIServer.Prop AP in Srv.ARDIProperties)
        {
            PropertyList.Add(new PropertyInfo { ID = AP.ID, Name = AP.Name, TypeName = AP.Type });
        }
        foreach (BindingInstructions BI in Bindings)
        {
            ApplyBinding(BI);
        }
        Debug.Log("Environment Built: " + Created.Count + " Objects");
    }

    // The asset's name, ERN and the properties that carry an id (type, format, min, max; the text is the value)
    static BindingAssetDetail ReadDetail(int ID, XmlDocument D)
    {
        BindingAssetDetail B = new BindingAssetDetail();
        B.ID = ID;
        B.Name = Text(D, "name");
        B.ERN = Text(D, "ern");
        B.Properties = new List<BindingAssetProperty>();
        foreach (XmlElement E in D.GetElementsByTagName("property"))
        {
            if (!E.HasAttribute("id"))
            {
                continue;
            }
            BindingAssetProperty P = new BindingAssetProperty();
            P.ID = int.Parse(E.GetAttribute("id"));
            P.Value = E.InnerText;
            P.Format = E.GetAttribute("format");
            P.Range = new Vector2(float.Parse(E.GetAttribute("min")), float.Parse(E.GetAttribute("max")));
            if (E.HasAttribute("reference"))
            {
                P.Reference = E.GetAttribute("reference");
            }
            B.Properties.Add(P);
        }
        return B;
    }

    static string Text(XmlDocument D, string Tag)
    {
        XmlNodeList L = D.GetElementsByTagName(Tag);
        return L.Count > 0 ? L[0].InnerText : string.Empty;
    }

    // The asset's saved binding, as ModelTweakClicker writes it: one instruction per part and bound asset;
    // <identity> copies the asset's identity onto the part, each <property> binds one of its properties
    static void ReadBinding(int AssetID, XmlDocument Model, List<BindingInstructions> Bindings)
    {
        XmlNodeList NL = Model.GetElementsByTagName("binding");
        if (NL.Count == 0)
        {
            return;
        }
        foreach (XmlNode N in NL[0].ChildNodes)
        {
            XmlElement E = N as XmlElement;
            if (E == null || (E.Name != "identity" && E.Name != "property"))
            {
                continue;
            }
            string Path = E.GetAttribute("path");
            int BoundTo = int.Parse(E.GetAttribute("boundasset"));
            BindingInstructions BI = Bindings.Find(B => B.AssetID == AssetID && B.SubComponent == Path && B.BoundTo == BoundTo);
            if (BI == null)
            {
                BI = new BindingInstructions();
                BI.AssetID = AssetID;
                BI.SubComponent = Path;
                BI.BoundTo = BoundTo;
                Bindings.Add(BI);
            }
            if (E.Name == "identity")
            {
                BI.CopyIdentity = true;
            }
            else
            {
                if (BI.BP == null)
                {
                    BI.BP = new List<BindingProperty>();
                }
                BindingProperty BP = new BindingProperty();
                BP.ARDIProperty = int.Parse(E.GetAttribute("boundproperty"));
                BI.BP.Add(BP);
            }
        }
    }

    // The model tweak tool's walk: one child name per level from Base
    GameObject FollowPath(GameObject Base, int Depth, ref string[] Route)
    {
        return ModelTweakClicker.FollowPath(Base, Depth, ref Route);
    }

    // "RRGGBB" to a colour
    internal static Color HexToRGB(string hex)
    {
        return new Color(System.Convert.ToInt32(hex.Substring(0, 2), 16) / 255f, System.Convert.ToInt32(hex.Substring(2, 2), 16) / 255f, System.Convert.ToInt32(hex.Substring(4, 2), 16) / 255f);
    }
}
