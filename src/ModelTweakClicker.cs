/*
 * Drives a Unity scene for tagging a 3D model. It loads an XML description from a local file or
 * over HTTP, builds the model from text geometry or from a textured placeholder quad, lets the
 * user click parts to bind them to assets, property variables and scripted effects, and posts the
 * result back as XML. Loading has two halves that can finish in either order, the parsed document
 * and the built model. The XMLLoaded and ModelLoaded flags form the join: whichever half sees both
 * set runs ProcessModel, LoadBindings and Apply. State is shared through Assets, PartBindings,
 * Variables, the Behaviours catalogue, the parsed Doc and the static Model3D, and Apply rebuilds
 * every runtime effect from scratch after undoing the previous ones.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Xml;
using System.Text;
using System.Reflection;
using System.Security;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// A single scene component holds the whole editor: loading, picking, the three UI panels (property
/// list, asset panel, action panel) and saving. Most handlers find the selected part's binding by
/// comparing PartBinding.ModelPart with ActiveSelection rather than keeping a direct reference.
/// </summary>
public class ModelTweakClicker : MonoBehaviour
{

    /// <summary>
    /// Id of the model's own asset. It is sent as the query and form id, and LoadAssetMetadata
    /// moves the asset with this id to Assets[0]. Start replaces it with the scene loader's
    /// FocusAsset whenever that loader supplies a server URL.
    /// </summary>
    public int BaseID = 237;

    /// <summary>
    /// A first character other than 'h' makes Load and LoadM treat this as a local file path and
    /// the geometry value as a file path. Otherwise it is the URL prefix that API paths, geometry
    /// paths and skin paths are appended to.
    /// </summary>
    public string ServerName = "http://localhost";

    public string AuthCode = string.Empty;

    /// <summary>
    /// Time.time at which the current camera glide began, or -1 when no glide is running. Update
    /// eases the camera from StartingPos to EndPos over one second from this moment.
    /// </summary>
    float CameraMovementTiming = -1f;
    /// <summary>
    /// Same scheme as CameraMovementTiming, for the selection colour fade on ColorFadeRenderer.
    /// </summary>
    float ColorFadeTiming = -1f;

    /// <summary>
    /// After LoadAssetMetadata this list is sorted by name, with the BaseID asset at index 0.
    /// Dropdown index n in the name dropdown stands for Assets[n - 1], because index 0 is "No
    /// Name".
    /// </summary>
    public List<Asset> Assets = new List<Asset>();
    /// <summary>
    /// Catalogue of effect templates filled by InitScriptedBehaviours. Per-part instances in
    /// PartBinding.Behavours are matched to a template by their XML string, which supplies the
    /// editor kinds, labels and defaults.
    /// </summary>
    public List<ScriptedBehaviour> Behaviours = new List<ScriptedBehaviour>();
    /// <summary>
    /// ProcessModel fills this with one binding per Renderer in the model, plus one marked First
    /// for Model3D when the root has no renderer.
    /// </summary>
    public List<PartBinding> PartBindings = new List<PartBinding>();

    /// <summary>
    /// ParseModel assigns this to every mesh renderer of a parsed model. PrepModel and the
    /// selection code then set its "_Paint" colour per renderer instance.
    /// </summary>
    public Material AssetMaterial;
    /// <summary>
    /// Used only for the placeholder quad built when the geometry value is "-1".
    /// </summary>
    public Material HolographicMaterial;
    /// <summary>
    /// Part picked by the last click, or null. It decides which binding the property list, action
    /// panel and edit callbacks act on.
    /// </summary>
    GameObject ActiveSelection;

    public GameObject DeselectButton;
    Transform OriginalCameraBase;
    /// <summary>
    /// Start and end points of the camera glide started by FocusOn or KillFocus.
    /// </summary>
    Vector3 StartingPos;
    Vector3 EndPos;

    /// <summary>
    /// Renderer whose "_Paint" colour Update fades from InitialColor to FinalColor.
    /// </summary>
    MeshRenderer ColorFadeRenderer;
    Color InitialColor;
    Color FinalColor;

    /// <summary>
    /// The parsed description is kept after LoadAll returns because the model may finish loading
    /// later. FinishProcessingXML, ProcessModel and PrepModel query its metadata, binding and
    /// behaviours elements when their turn comes.
    /// </summary>
    XmlDocument Doc = new XmlDocument();

    /// <summary>
    /// Root of the loaded model. Part paths are written relative to it by GetPathFromObject, and
    /// read back from it by FollowPath.
    /// </summary>
    public static GameObject Model3D;

    public GameObject AssetPanel;
    /// <summary>
    /// Options are rebuilt by LoadPropertyAdjustmentList as "No Name" followed by each asset name
    /// in Assets order. SetPartAsset relies on that offset of one.
    /// </summary>
    public Dropdown AssetNameDropdown;

    /// <summary>
    /// Links one renderer's GameObject to an optional asset, the SharedVariables shown on it and
    /// the effect instances attached to it. It also keeps the part's rest transform so effects can
    /// be undone.
    /// </summary>
    public class PartBinding
    {
        public GameObject ModelPart;
        public Asset BoundTo;

        /// <summary>
        /// Captured from the local transform in ProcessModel. Unapply writes these back before
        /// every Apply, so effects that move, turn or scale a part always start from this pose.
        /// </summary>
        public Vector3 InitialScale;
        public Vector3 InitialPos;
        public Quaternion InitialRot;

        /// <summary>
        /// Marks the binding whose ModelPart is Model3D itself. Save omits appliesto for its
        /// effects, and LoadBehaviours sends any element without appliesto back to this binding.
        /// </summary>
        public bool First;

        /// <summary>
        /// Holds the same SharedVariable objects as Asset.Property.Var. Save recovers the asset and
        /// property ids by reference comparison, so a copy of a variable would not be found.
        /// </summary>
        public List<SharedVariable> Properties = new List<SharedVariable>();
        /// <summary>
        /// Effect instances on this part. Each carries a UID from MaxUID, so several instances of
        /// one effect on one part can be told apart.
        /// </summary>
        public List<ScriptedBehaviour> Behavours = new List<ScriptedBehaviour>();

        /// <summary>
        /// Builds the path of MP relative to Model3D by recursing up through parents. Model3D
        /// yields an empty string, a direct child yields its own name, and deeper parts are joined
        /// with '/'. For example Model3D &gt; "Body" &gt; "Wheel" gives "Body/Wheel". MP must be
        /// Model3D or one of its descendants, because the recursion stops only at Model3D.
        /// </summary>
        private string GetPathFromObject(Transform MP)
        {
            if (Model3D.transform == MP)
            {
                return string.Empty;
            }
            else
            {
                string Pre = GetPathFromObject(MP.parent);
                // An empty prefix means the parent is the root, so the name is returned without a
                // leading '/'.
                if (Pre == string.Empty)
                {
                    return MP.name;
                }
                return Pre + "/" + MP.name;
            }
        }

        public string GetPath()
        {
            return GetPathFromObject(ModelPart.transform);
        }
    }

    /// <summary>
    /// Sorting uses the culture-aware string.CompareTo on Name, so Assets.Sort orders assets
    /// alphabetically by their display name.
    /// </summary>
    public class Asset : System.IComparable<Asset>
    {
        public int ID;
        public string Name;
        public List<Property> Properties = new List<Property>();

        public int CompareTo(Asset other)
        {
            return Name.CompareTo(other.Name);
        }

        /// <summary>
        /// One measurable quantity of an asset, read from a property element. Its Var is the
        /// SharedVariable that the UI controls and the bindings share.
        /// </summary>
        public class Property
        {
            /// <summary>
            /// LoadAssetMetadata maps MEASUREMENT to analogue, STATUS and STATE to digital, and
            /// ENUM to enumeration. Any other type leaves the enum at its default first member,
            /// analogue.
            /// </summary>
            public enum StyleOption { analogue, digital, text, enumeration };
            public int ID;
            public string Name;
            public StyleOption Style;

            /// <summary>
            /// Kept as strings because their meaning depends on Style. For analogue and enumeration
            /// properties they are parsed as float limits. For digital properties they are the
            /// labels for 0 and 1, shown as ZeroText and OneText and embedded in the variable's
            /// Format.
            /// </summary>
            public string Min;
            public string Max;

            /// <summary>
            /// Set only for ENUM. It is a '^'-separated list of "key=label" entries, where a key
            /// may be a range such as "1-3". For example "0=Off^1-3=Running" gives the keys 0, 1, 2
            /// and 3.
            /// </summary>
            public string Options;

            /// <summary>
            /// Filled from the optional origin attribute. A missing or unparsable attribute makes
            /// it the owning asset's id.
            /// </summary>
            public int Origin;

            /// <summary>
            /// Null until the first LoadPropertyAdjustmentList pass creates a SharedVariable for
            /// every property. LoadBindings, ProcessModel and Save read it afterwards.
            /// </summary>
            public SharedVariable Var;
        }

    }

    /// <summary>
    /// The same class serves as a catalogue template (Name, XML, and properties with Kind, Name and
    /// Options) and as a per-part instance (XML, UID, Enabled, and properties carrying only Node
    /// and Value).
    /// </summary>
    public class ScriptedBehaviour
    {
        public string Name;
        /// <summary>
        /// Written by Save as the element name of the instance. Apply also passes it to
        /// Type.GetType as the effect's type name.
        /// </summary>
        public string XML;
        /// <summary>
        /// "1" means always on and "0" means off; both Save and Apply skip "0". Any other value is
        /// a condition on an asset property id, in the form "[id]", "[!id]" or "[id|value]", as
        /// parsed in LoadBPanel and TranslateProperties.
        /// </summary>
        public string Enabled = "1";

        /// <summary>
        /// Set by LoadBPanel on the catalogue template to the card's "Linktext" label.
        /// </summary>
        public Text EnableControl;

        public List<Property> Properties = new List<Property>();

        /// <summary>
        /// Drawn from MaxUID when the instance is created. The delete and edit callbacks capture it
        /// to find this exact instance again.
        /// </summary>
        public int UID;

        public class Property
        {
            public string Name;
            public string Node;
            /// <summary>
            /// Chooses which editor prefab LoadBPanel instantiates, and how the stored string is
            /// split for it.
            /// </summary>
            public enum Kinds { value, boolean, selection, vector3, colour };
            public Kinds Kind;

            /// <summary>
            /// Encoding per kind: value is free text; vector3 is "x,y,z"; colour is "r,g,b,a";
            /// boolean is "1" or "0". A value bound to an asset property reads "[id]".
            /// </summary>
            public string Value;
            /// <summary>
            /// For the selection kind it is a '|'-separated list of entries, each either "label" or
            /// "key:label". LoadBPanel shows the label part.
            /// </summary>
            public string Options;

            /// <summary>
            /// The editor created by LoadBPanel for value and selection kinds. BindAnalogue reads
            /// the InputField from it.
            /// </summary>
            public GameObject Control;

            /// <summary>
            /// Set to the assigned property id by AddNewInstance during an analogue assignment.
            /// </summary>
            public string BoundTo;
        }
    }

    /// <summary>
    /// Serialises bindings and enabled effects into the format that LoadBindings and LoadBehaviours
    /// read. Part paths come from GetPath, so loading must resolve the same hierarchy. Paths and
    /// values are XML-escaped, so quotes or '&lt;' in them read back as they were.
    /// </summary>
    public void Save()
    {
        // Two top-level elements, binding and then behaviours, are written one after the other
        // with no enclosing element.
        StringBuilder SB = new StringBuilder();
        SB.Append("<binding>\r\n");
        foreach (PartBinding PB in PartBindings)
        {
            // A part with no asset writes no identity element, but it can still write property
            // elements below.
            if (PB.BoundTo != null)
            {
                SB.Append("  <identity path=\"" + SecurityElement.Escape(PB.GetPath()) + "\" boundasset=\"" + PB.BoundTo.ID + "\">\r\n");
                SB.Append("  </identity>\r\n");
            }
            // Each variable on the part is traced back to its ids by scanning every asset's
            // properties for the one whose Var is that same object. A variable held by no property
            // writes nothing.
            foreach (SharedVariable S in PB.Properties)
            {
                foreach (Asset A in Assets)
                {
                    foreach (Asset.Property P in A.Properties)
                    {
                        if (P.Var == S)
                        {
                            SB.Append("  <property path=\"" + SecurityElement.Escape(PB.GetPath()) + "\" boundasset=\"" + A.ID + "\" boundproperty=\"" + P.ID + "\"/>\r\n");
                        }
                    }
                }
            }
        }
        SB.Append("</binding>\r\n");

        SB.Append("<behaviours>\r\n");

        foreach (PartBinding PB in PartBindings)
        {
            foreach (ScriptedBehaviour SB2 in PB.Behavours)
            {
                // Instances switched off with "0" are not written, so they are gone after a save
                // and reload.
                if (SB2.Enabled == "0")
                {
                    continue;
                }
                // The instance's XML string becomes the element name and each property becomes an
                // attribute named by its Node. For example a Spin instance on a child part gives
                // <DynamicSpin speed="5" axis="0,0,1" invert="0" appliesto="Body/Wheel"/>.
                SB.Append("   <" + SB2.XML + " ");
                foreach (ScriptedBehaviour.Property P in SB2.Properties)
                {
                    SB.Append(P.Node + "=\"" + SecurityElement.Escape(P.Value) + "\" ");
                }
                // "1" is the default that LoadBehaviours assumes when enabled is absent, so only
                // other states are written.
                if (SB2.Enabled != "1")
                {
                    SB.Append("enabled=\"" + SB2.Enabled + "\"");
                }
                // Effects on the root binding omit appliesto, and LoadBehaviours assigns such
                // elements to the First binding.
                if (!PB.First)
                {
                    SB.Append(" appliesto=\"" + SecurityElement.Escape(PB.GetPath()) + "\"");
                }
                SB.Append("/>\r\n");
            }
        }
        SB.Append("</behaviours>");
        // The upload runs as a coroutine, so Save returns before the reply arrives. The scene
        // closes later, and only when the upload succeeds.
        StartCoroutine(SaveInformation(SB.ToString()));
    }


    /// <summary>
    /// Closing is left to SaveInformation, which calls Close only after a reply without error.
    /// </summary>
    public void SaveAndClose()
    {
        Save();
    }
    /// <summary>
    /// Returns to build scene 0, discarding this scene's unsaved state.
    /// </summary>
    public void Close()
    {
        Application.LoadLevel(0);
    }

    /// <summary>
    /// Posts the XML as the "content" field and BaseID as "id" to the model-details endpoint under
    /// ServerName. A non-empty error is logged and the scene stays open for another attempt.
    /// Success logs the reply and leaves the scene.
    /// </summary>
    IEnumerator SaveInformation(string XML)
    {
        WWWForm Frm = new WWWForm();
        Frm.AddField("content", XML);
        Frm.AddField("id", BaseID);

        WWW w = new WWW(ServerName + "/api/vemodeldetails", Frm);
        yield return w;
        if (!string.IsNullOrEmpty(w.error))
        {
            Debug.LogError("Failed To Submit Updates: " + w.error);
        }
        else
        {
            Debug.Log("Submitted: " + w.text);
            Close();
        }
    }

    /// <summary>
    /// Appends one Asset per asset child, with one Property per property child. Existing entries
    /// are not cleared, so LoadNewAsset clears Assets first. The id, name, min, max and type
    /// attributes are required: a missing one makes Attributes[...] null and the .Value access
    /// throws.
    /// </summary>
    public void LoadAssetMetadata(XmlNode Nd)
    {
        foreach (XmlNode Node in Nd.ChildNodes)
        {
            if (Node.Name == "asset")
            {
                int ID = int.Parse(Node.Attributes["id"].Value);
                string Name = Node.Attributes["name"].Value;
                Asset NewAsset = new Asset();
                NewAsset.Name = Name;
                NewAsset.ID = ID;

                foreach (XmlNode Node2 in Node.ChildNodes)
                {
                    if (Node2.Name == "property")
                    {
                        Asset.Property NewProp = new Asset.Property();
                        NewProp.ID = int.Parse(Node2.Attributes["id"].Value);
                        NewProp.Name = Node2.Attributes["name"].Value;
                        NewProp.Min = Node2.Attributes["min"].Value;
                        NewProp.Max = Node2.Attributes["max"].Value;
                        // The try covers both a missing origin attribute (a null reference) and a
                        // non-numeric one (FormatException).
                        try
                        {
                            NewProp.Origin = int.Parse(Node2.Attributes["origin"].Value);
                        }
                        catch
                        {
                            NewProp.Origin = ID;
                        }
                        string Type = Node2.Attributes["type"].Value;
                        // An unknown type leaves Style at analogue and Options at null.
                        switch (Type)
                        {
                            case "MEASUREMENT":
                                {
                                    NewProp.Style = Asset.Property.StyleOption.analogue;
                                    break;
                                }
                            case "STATUS":
                            case "STATE":
                                {
                                    NewProp.Style = Asset.Property.StyleOption.digital;
                                    break;
                                }
                            case "ENUM":
                                {
                                    NewProp.Style = Asset.Property.StyleOption.enumeration;
                                    // ENUM properties need an enum attribute holding the
                                    // '^'-separated option list.
                                    NewProp.Options = Node2.Attributes["enum"].Value;
                                    break;
                                }
                        }

                        NewAsset.Properties.Add(NewProp);

                    }
                }

                Assets.Add(NewAsset);
            }
        }
        // Sorts by name and then moves the base asset to the front. Assets[0] is then the model's
        // own asset, which ProcessModel binds to a single-part model and the First binding uses.
        Assets.Sort();
        Asset Found = null;
        // The scan does not stop at a match, so if several assets share BaseID the last one in
        // sorted order is moved.
        foreach (Asset A in Assets)
        {
            if (A.ID == BaseID)
            {
                Found = A;
            }
        }
        Assets.Remove(Found);
        Assets.Insert(0, Found);

    }

    /// <summary>
    /// Pairs a lookup key with a built-in texture. A placeholder skin written as "#key" selects the
    /// texture by this key.
    /// </summary>
    [System.Serializable]
    public class ImageLookup
    {
        public string Lookup;
        public Texture2D Image;
    }

    public List<ImageLookup> Images = new List<ImageLookup>();


    /// <summary>
    /// Resolves a split part path from Base, one segment per level, with Depth indexing Route.
    /// Every child whose name matches the current segment is tried in turn, so a duplicate sibling
    /// name falls through to the next sibling when the deeper path fails. For example "Body/Wheel"
    /// finds the child Body, then its child Wheel, and returns Wheel.
    /// </summary>
    internal static GameObject FollowPath(GameObject Base, int Depth, ref string[] Route)
    {
        // A blank segment returns the current object. An empty path from GetPath therefore
        // resolves to Model3D, and "Body/" resolves to Body.
        if (Route[Depth].Trim() == string.Empty)
        {
            return Base;
        }
        for (int i = 0; i < Base.transform.childCount; i++)
        {
            if (Base.transform.GetChild(i).name == Route[Depth])
            {
                // The last segment has matched, so this child is the answer.
                if (Depth + 1 >= Route.Length)
                {
                    return Base.transform.GetChild(i).gameObject;
                }
                else
                {
                    GameObject Found = FollowPath(Base.transform.GetChild(i).gameObject, Depth + 1, ref Route);
                    if (Found != null)
                    {
                        return Found;
                    }
                }
            }
        }

        // Fallback, at the top level only: when no direct child carries the first segment's name,
        // the whole tree is searched depth-first for an object with that name, Base included. If a
        // first-level child matched but a deeper segment failed, null is returned without this
        // search.
        if (Depth == 0 && Base.transform.Find(Route[0]) == null)
        {
            return SearchForName(Base, Route[0]);
        }
        return null;
    }

    /// <summary>
    /// Pre-order depth-first search. Base is checked before its children, and the first match in
    /// child order is returned.
    /// </summary>
    private static GameObject SearchForName(GameObject Base, string Name)
    {
        if (Base.name == Name)
        {
            return Base;
        }
        else
        {
            for (int i = 0; i < Base.transform.childCount; i++)
            {
                GameObject Found = SearchForName(Base.transform.GetChild(i).gameObject, Name);
                if (Found != null)
                {
                    return Found;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Reapplies saved identity and property entries to the bindings that ProcessModel has already
    /// built. It reads P.Var, so LoadPropertyAdjustmentList must have created the variables first,
    /// as FinishProcessingXML does.
    /// </summary>
    public void LoadBindings(XmlNode Nd)
    {
        if (Nd == null)
        {
            return;
        }
        foreach (XmlNode Node in Nd.ChildNodes)
        {
            if (Node.Name == "identity")
            {
                int BoundAsset = int.Parse(Node.Attributes["boundasset"].Value);
                string Path = Node.Attributes["path"].Value;
                // Splitting on '/' reverses GetPath. For example "Body/Wheel" becomes ["Body",
                // "Wheel"] for FollowPath.
                string[] Nodes = Path.Split(new char[] { '/' });
                GameObject Part = FollowPath(Model3D, 0, ref Nodes);
                // A path that resolves to nothing, or to a part with no binding, skips the entry
                // without an error.
                if (Part != null)
                {
                    foreach (PartBinding PB in PartBindings)
                    {
                        // Only the first binding for the part is updated, and the asset search
                        // stops at the first id match.
                        if (PB.ModelPart == Part)
                        {
                            foreach (Asset A in Assets)
                            {
                                if (A.ID == BoundAsset)
                                {
                                    PB.BoundTo = A;
                                    break;
                                }
                            }
                            break;
                        }
                    }
                }
            }
            if (Node.Name == "property")
            {
                int BoundAsset = int.Parse(Node.Attributes["boundasset"].Value);
                int BoundProperty = int.Parse(Node.Attributes["boundproperty"].Value);
                string Path = Node.Attributes["path"].Value;
                string[] Nodes = Path.Split(new char[] { '/' });
                GameObject Part = FollowPath(Model3D, 0, ref Nodes);
                if (Part != null)
                {
                    foreach (PartBinding PB in PartBindings)
                    {
                        if (PB.ModelPart == Part)
                        {
                            foreach (Asset A in Assets)
                            {
                                if (A.ID == BoundAsset)
                                {
                                    foreach (Asset.Property P in A.Properties)
                                    {
                                        if (P.ID == BoundProperty)
                                        {
                                            // Unlike AddProperty, no duplicate check is made. A
                                            // variable listed twice, or already added by
                                            // ProcessModel for a single-part model, appears twice
                                            // on the part.
                                            PB.Properties.Add(P.Var);
                                            break;
                                        }
                                    }
                                }
                            }
                            break;
                        }
                    }
                }
            }
        }
    }

    public void LoadBehaviours(XmlNode Nd)
    {
        if (Nd == null)
        {
            return;
        }
        foreach (XmlNode Node in Nd.ChildNodes)
        {
            PartBinding Boundto = null;
            // Elements without appliesto belong to the root binding. The others are routed by path
            // through FollowPath.
            XmlNode AppliesTo = Node.Attributes.GetNamedItem("appliesto");
            if (AppliesTo == null)
            {
                foreach (PartBinding PN in PartBindings)
                {
                    if (PN.First)
                    {
                        Boundto = PN;
                        break;
                    }
                }
            }
            else
            {
                // A path that resolves to nothing leaves Boundto null, so the element is dropped.
                string[] Nodes = Node.Attributes["appliesto"].Value.Split(new char[] { '/' });
                GameObject Part = FollowPath(Model3D, 0, ref Nodes);
                foreach (PartBinding PN in PartBindings)
                {
                    if (PN.ModelPart == Part)
                    {
                        Boundto = PN;
                        break;
                    }
                }
            }

            if (Boundto != null)
            {
                ScriptedBehaviour SB = new ScriptedBehaviour();
                SB.XML = Node.Name;
                // UIDs come from MaxUID, which only grows and is not reset by LoadNewAsset, so
                // they stay distinct across reloads.
                SB.UID = MaxUID;
                MaxUID += 1;
                // Every attribute except enabled and appliesto becomes a property with only Node
                // and Value set. Labels and kinds come later from the catalogue template with the
                // same XML, matched in LoadBPanel. Attributes the template does not know are kept
                // and saved back.
                for (int i = 0; i < Node.Attributes.Count; i++)
                {
                    if (Node.Attributes[i].Name == "enabled")
                    {
                        SB.Enabled = Node.Attributes[i].Value;
                        continue;
                    }
                    if (Node.Attributes[i].Name == "appliesto")
                    {
                        continue;
                    }
                    ScriptedBehaviour.Property P = new ScriptedBehaviour.Property();
                    P.Node = Node.Attributes[i].Name;
                    P.Value = Node.Attributes[i].Value;
                    SB.Properties.Add(P);
                }
                Boundto.Behavours.Add(SB);

            }
        }
    }

    public void Load()
    {
        // Makes sure the catalogue exists even when Load is reached without Start having filled
        // it.
        if(Behaviours.Count == 0)
        {
            InitScriptedBehaviours();
        }

        Debug.Log("Loading Resource: " + ServerName);
        // Start calls Load only with a non-empty ServerName. An empty string would throw on the
        // index here.
        if (ServerName[0] != 'h')
        {
            /* Streaming from file/memory rather than via HTTP */
            Debug.Log("Opening FILE source...");
            // The whole file is read synchronously, so in this branch LoadAll, and with it LoadM,
            // runs before Load returns.
            StreamReader SR = File.OpenText(ServerName);
            string Contents = SR.ReadToEnd();
            SR.Close();

            LoadAll(Contents);
        }
        else
        {
            Debug.Log("Opening HTTP Source");
            StartCoroutine(FetchXML());
        }
    }

    /// <summary>
    /// Requests the description for BaseID and parses whatever body arrives. No request error is
    /// checked here, and LoadAll logs and stops when the text does not parse.
    /// </summary>
    private IEnumerator FetchXML()
    {
        Debug.Log("Loading " + ServerName + "/api/vemodeldetails?id=" + BaseID);
        WWW Request = new WWW(ServerName + "/api/vemodeldetails?id=" + BaseID);
        yield return Request;

        Debug.Log(Request.text);

        LoadAll(Request.text);
    }

    /// <summary>
    /// Parses the document and starts loading the geometry it names. The outer catch never sees a
    /// parse error, because the inner one logs it and stops the load.
    /// </summary>
    private void LoadAll(string S)
    {
        try
        {
            try
            {
                // A null resolver stops the document from fetching external DTDs or entities while
                // it loads.
                Doc.XmlResolver = null;
                Doc.LoadXml(S);
            }
            catch (Exception E)
            {
                Debug.LogError("Error Parsing Asset XML: " + E.Message);
                return;
            }
        }
        catch (Exception E)
        {
            Debug.LogError("Unable To Load Saved Details: " + E.Message);
            return;
        }

        // The document must contain a model element, since only the first one is read and NL[0] is
        // used without a count check.
        XmlNodeList NL = Doc.GetElementsByTagName("model");
        string Skin = string.Empty;
        string Geometry = string.Empty;
        foreach (XmlNode node in NL[0].ChildNodes)
        {
            if (node.Name == "geometry")
            {
                Geometry = node.InnerText;
            }
            if (node.Name == "skin")
            {
                Skin = node.InnerText;
            }
            // skin and skinpath both fill Skin, so the later of the two in document order wins.
            if (node.Name == "skinpath")
            {
                Skin = node.InnerText;
            }
        }

        // Missing geometry or skin elements reach LoadM as empty strings.
        LoadM(Geometry, Skin);
    }

    /// <summary>
    /// The document half of the load join. It needs a metadata element, which it turns into Assets.
    /// The adjustment list runs next because, while Variables is empty, it creates the
    /// SharedVariable for every property. ProcessModel and LoadBindings need those variables to
    /// exist.
    /// </summary>
    private void FinishProcessingXML()
    {
        XmlNodeList NL = Doc.GetElementsByTagName("metadata");
        
        LoadAssetMetadata(NL[0]);
        LoadPropertyAdjustmentList();

        // Setting the flag before testing ModelLoaded means that, if the model is still loading,
        // PrepModel will see this half as done and complete the join itself.
        XMLLoaded = true;

        if (ModelLoaded)
        {
            ProcessModel();
            NL = Doc.GetElementsByTagName("binding");
            if (NL.Count > 0)
            {
                LoadBindings(NL[0]);
            }
            // The join is finished here: the parts, then the saved bindings, then all effects
            // through Apply.
            Apply(false);
        }
    }

    /// <summary>
    /// The id argument is ignored and the dropdown's value is read instead. Index 0 unbinds, and
    /// index n binds Assets[n - 1], matching the list built in LoadPropertyAdjustmentList. Binding
    /// appends every property variable of the asset that the part does not hold yet.
    /// </summary>
    public void SetPartAsset(int id)
    {
        // LoadPropertyAdjustmentList sets this while it rewrites the dropdown. The value changes
        // that rewriting fires must not rebind the selected part.
        if (RebuildingList)
        {
            return;
        }
        if (PartBindings == null)
        {
            return;
        }
        // The argument is discarded in favour of the dropdown's current index.
        id = AssetNameDropdown.value;
        foreach (PartBinding PB in PartBindings)
        {
            if (PB.ModelPart == ActiveSelection)
            {
                // Unbinding keeps the variables already on the part. Only the asset link is
                // cleared.
                if (id == 0)
                {
                    PB.BoundTo = null;
                }
                else
                {
                    PB.BoundTo = Assets[id - 1];
                    // The new asset's variables are appended in property order, and variables the
                    // part already holds are skipped.
                    foreach (Asset.Property P in Assets[id - 1].Properties)
                    {
                        if (!PB.Properties.Contains(P.Var))
                        {
                            PB.Properties.Add(P.Var);
                        }
                    }
                    LoadPropertyAdjustmentList();
                }
            }
        }
    }

    // Use this for initialization
    void Start()
    {

        // If Behaviours already holds entries, none of this runs, so the catalogue is not rebuilt
        // and no load starts from Start.
        if (Behaviours.Count == 0)
        {
            InitScriptedBehaviours();

            Started = true;
            InterScene Loader = InterScene.Get();
            if (Loader.ServerURL != String.Empty)
            {
                ServerName = "http://" + Loader.ServerURL;
                BaseID = Loader.FocusAsset;
            }
            // With no loader URL the inspector's ServerName is used as is, and an empty one skips
            // loading.
            if (ServerName != string.Empty)
            {
                Load();
            }
        }
    }

    public void LoadNewAsset()
    {

        Debug.Log("Starting Loading Process...");
        // The reload starts afresh: the old model, its assets, bindings and variables go, and
        // both halves of the join must finish again.
        Destroy(Model3D);
        // Each variable is a component that LoadPropertyAdjustmentList added to this GameObject.
        // Clearing the list makes the next list rebuild create fresh variables for the new assets.
        foreach (SharedVariable V in Variables)
        {
            Destroy(V);
        }
        Variables.Clear();
        Assets.Clear();
        PartBindings.Clear();
        XMLLoaded = false;
        ModelLoaded = false;
        // With an HTTP source the fetch is still running when Load returns. The join applies
        // effects again once both halves finish.
        Load();
        // This runs before a fresh HTTP load completes. With PartBindings empty it only clears the
        // applied effects and resyncs.
        Apply(false);
    }

    /// <summary>
    /// Turns the built model into bindings. Every Renderer in the hierarchy, the root included,
    /// gets a binding that records its rest transform. The root is then marked First, and the saved
    /// effects are loaded onto the bindings.
    /// </summary>
    void ProcessModel()
    {
        Renderer[] Parts = Model3D.GetComponentsInChildren<Renderer>();
        foreach (Renderer MR in Parts)
        {
            PartBinding PB = new PartBinding();
            PB.ModelPart = MR.gameObject;
            PB.InitialPos = MR.transform.localPosition;
            PB.InitialRot = MR.transform.localRotation;
            PB.InitialScale = MR.transform.localScale;
            PartBindings.Add(PB);
        }
        // With a single renderer, as with an OBJ model whose root holds the only mesh, that part
        // is bound to Assets[0] and receives all of its variables. The same binding is also marked
        // First below.
        if (PartBindings.Count == 1)
        {
            if (Assets.Count > 0)
            {
                PartBindings[0].BoundTo = Assets[0];

                foreach (Asset.Property P in Assets[0].Properties)
                {
                    PartBindings[0].Properties.Add(P.Var);
                }
            }
        }

        // The scan does not break, so every binding whose part is Model3D is marked.
        bool Foundme = false;
        foreach (PartBinding PB in PartBindings)
        {
            if (PB.ModelPart == Model3D)
            {
                Foundme = true;
                PB.First = true;
            }
        }
        // A root without a renderer still needs a First binding, because effects saved without
        // appliesto are attached to it.
        if (!Foundme)
        {
            PartBinding PB = new PartBinding();
            PB.ModelPart = Model3D;
            PB.First = true;
            if (Assets.Count > 0)
            {
                PB.BoundTo = Assets[0];
            }
            PartBindings.Add(PB);
        }

        // Effects are read after the bindings exist, since LoadBehaviours resolves appliesto
        // against PartBindings and gives elements without appliesto to the First binding.
        XmlNodeList NL = Doc.GetElementsByTagName("behaviours");
        if (NL.Count > 0)
        {
            LoadBehaviours(NL[0]);
        }
    }

    /// <summary>
    /// Builds the model from one of three sources: a local geometry file, a generated placeholder
    /// quad when Geometry is "-1", or a download of ServerName + Geometry. Each branch runs
    /// PrepModel, directly or through ParseModel, before FinishProcessingXML.
    /// </summary>
    void LoadM(string Geometry, string Skin)
    {
        string Contents = string.Empty;
        // This uses the same first-character test as Load, so a file-based description is expected
        // to name a local geometry file.
        if (ServerName[0] != 'h')
        {
            /* Load From a File */
            TextReader TR = File.OpenText(Geometry);
            Contents = TR.ReadToEnd();
            TR.Close();

            ParseModel(Contents);
            FinishProcessingXML();
        }
        else if (Geometry == "-1")
        {
            /* NULL ASSET */
            /* Create a hologram! Woo! */
            Model3D = new GameObject();
            // The placeholder quad is centred on the root's origin with identity rotation and unit
            // scale, and PrepModel then rescales and recentres it.
            Model3D.name = "Model Preview";
            Model3D.transform.localPosition = Vector3.zero;
            Model3D.transform.localScale = Vector3.one;
            Model3D.transform.localRotation = Quaternion.identity;

            MeshFilter MF = Model3D.AddComponent<MeshFilter>();

            Mesh M = new Mesh();

            // The four corners of a unit square in the XY plane, listed counter-clockwise from the
            // bottom left.
            Vector3[] Verts = new Vector3[4];
            Verts[0] = new Vector3(-0.5f, -0.5f, 0);
            Verts[1] = new Vector3(0.5f, -0.5f, 0);
            Verts[2] = new Vector3(0.5f, 0.5f, 0);
            Verts[3] = new Vector3(-0.5f, 0.5f, 0);

            M.vertices = Verts;

            // Each corner maps to the matching texture corner, so the whole skin covers the quad
            // once.
            Vector2[] UVs = new Vector2[4];

            UVs[0] = new Vector2(0, 0);
            UVs[1] = new Vector2(1, 0);
            UVs[2] = new Vector2(1, 1);
            UVs[3] = new Vector2(0, 1);

            M.uv = UVs;

            int[] Indices = new int[6];
            // Two triangles, 0-2-1 and 3-2-0, share the diagonal from corner 0 to corner 2. Both
            // are wound clockwise when seen from negative z, which is the side KillFocus parks the
            // camera on, so the face renders from there.
            Indices[0] = 0;
            Indices[1] = 2;
            Indices[2] = 1;
            Indices[3] = 3;
            Indices[4] = 2;
            Indices[5] = 0;

            M.SetTriangles(Indices, 0);

            // Normals are derived from the triangles. The quad has none of its own.
            M.RecalculateNormals();

            MF.sharedMesh = M;

            MeshRenderer MR = Model3D.AddComponent<MeshRenderer>();

            MR.material = HolographicMaterial;
            // Reading MR.material gives this renderer its own material instance. The tint (mid
            // grey, 0.8 alpha) therefore does not alter the shared HolographicMaterial asset.
            MR.material.SetColor("_Tint", new Color(0.5f, 0.5f, 0.5f, 0.8f));
            

            // A skin starting with '#' selects a built-in texture by the text between '#' and the
            // first '+'. For example "#dial+x" looks up "dial". Any other skin is a path fetched
            // from the server. An empty Skin would throw on the index, so the placeholder needs a
            // skin element.
            if (Skin[0] == '#')
            {
                string[] P = Skin.Substring(1).Split(new char[] { '+' });

                // The loop does not break, so the last Images entry with the key wins. An unknown
                // key leaves the material's own texture in place.
                foreach(ImageLookup IM in Images)
                {
                    if(IM.Lookup == P[0])
                    {
                        MR.material.SetTexture("_MainTex",IM.Image);
                    }
                }
            }
            else
            {
                // The texture arrives later, through a coroutine. The quad is already built and
                // joined with the document by then.
                StartCoroutine(FetchSingleTexture(ServerName + Skin));
            }

            // The collider lets the click raycast in Update select the placeholder.
            BoxCollider BC = Model3D.AddComponent<BoxCollider>();

            // PrepModel sets ModelLoaded before FinishProcessingXML sets XMLLoaded, so on a fresh
            // load the join completes inside FinishProcessingXML.
            PrepModel(Model3D);

            FinishProcessingXML();
        }
        else
        {
            // The geometry value is a server-relative path, and the download, parse and finish
            // happen in FetchModel.
            FetchRemoteModel(ServerName + Geometry);
        }
    }

    void FetchRemoteInfo(string URL)
    {
        WWW Request = new WWW(URL);
        do
        {

        } while (!Request.isDone);
        LoadAll(Request.text);

    }

    void FetchRemoteModel(string URL)
    {
        StartCoroutine(FetchModel(URL));
    }

    /// <summary>
    /// Downloads the geometry text, builds the model from it, and then runs the document half. No
    /// request error is checked before the text is parsed.
    /// </summary>
    private IEnumerator FetchModel(string URL)
    {
        WWW Request = new WWW(URL);
        yield return Request;

        ParseModel(Request.text);
        FinishProcessingXML();
    }

    /// <summary>
    /// Fetches a skin texture and applies it to Model3D's renderer when it arrives. Model3D must
    /// still carry a MeshRenderer at that moment.
    /// </summary>
    private IEnumerator FetchSingleTexture(string URL)
    {

        WWW Request = new WWW(URL);
        yield return Request;

        Model3D.GetComponent<MeshRenderer>().material.SetTexture("_MainTex", Request.texture);
    }


    void CompleteStartup()
    {

    }

    /// <summary>
    /// The first character picks the format. Text starting with ';' goes to FBXCreator, anything
    /// else to OBJCreator, so an empty string throws on the index. Both branches give every
    /// renderer AssetMaterial, parent the model to this object at local origin, and add colliders
    /// for picking before PrepModel sizes it.
    /// </summary>
    void ParseModel(string S)
    {
        GameObject Gobj = null;

        if (S[0] == ';')
        {
            Model3D = FBXCreator.CreateFromText(S, false);
            Gobj = Model3D;

            MeshRenderer[] MRS = Gobj.GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer MR in MRS)
            {
                // Every mesh renderer in the hierarchy gets the shared AssetMaterial, so the parts
                // start out alike until _Paint is set per instance.
                MR.material = AssetMaterial;
            }

            // The FBX root is expected to carry a Renderer of its own, because the material is
            // also set on it directly.
            Gobj.GetComponent<Renderer>().material = AssetMaterial;
            Gobj.transform.parent = this.gameObject.transform;
            Gobj.transform.localPosition = Vector3.zero;

            // Each mesh part gets its own MeshCollider built from its own mesh. A click therefore
            // hits the sub-part under the cursor, and that part becomes the selection.
            MRS = Gobj.GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer MR in MRS)
            {
                MeshFilter MF = MR.gameObject.GetComponent<MeshFilter>();
                MeshCollider MC = MR.gameObject.AddComponent<MeshCollider>();
                MC.sharedMesh = MF.sharedMesh;
            }
        }
        else
        {
            // An OBJ model is one object with a single collider on the root, so only the whole
            // model can be picked.
            Gobj = OBJCreator.CreateFromText(S, "ModelSample", false);
            Gobj.GetComponent<Renderer>().material = AssetMaterial;
            Gobj.transform.parent = this.gameObject.transform;
            Gobj.transform.localPosition = Vector3.zero;
            Gobj.AddComponent<MeshCollider>();
            Model3D = Gobj;
        }
        PrepModel(Gobj);
    }

    /// <summary>
    /// Normalises a fresh model. It is scaled uniformly so its largest world-space side becomes 10
    /// units, its rotation is reset, every mesh is painted mid grey, and it is shifted by its
    /// bounds centre. The model half of the join is then marked done.
    /// </summary>
    void PrepModel(GameObject G)
    {
        float Ratio = 1f;
        // The largest of the three sides of the root renderer's world bounds is used. For example
        // bounds of 2 x 5 x 1 give 5.
        float Largest = G.GetComponent<Renderer>().bounds.size.x;
        if (G.GetComponent<Renderer>().bounds.size.y > Largest)
        {
            Largest = G.GetComponent<Renderer>().bounds.size.y;
        }
        if (G.GetComponent<Renderer>().bounds.size.z > Largest)
        {
            Largest = G.GetComponent<Renderer>().bounds.size.z;
        }

        // In that example the ratio is 10 / 5 = 2. The placeholder quad, whose bounds are 1 x 1 x
        // 0, gets a ratio of 10 and becomes 10 x 10. Only bounds of zero size in every direction
        // would make the ratio infinite.
        Ratio = 10f / Largest;

        G.transform.localScale = new Vector3(Ratio, Ratio, Ratio);
        G.transform.rotation = Quaternion.identity;

        MeshRenderer MR = G.GetComponent<MeshRenderer>();
        // "_Paint" is the colour FocusOn fades from and KillFocus restores, so each part starts at
        // the same grey.
        MR.material.SetColor("_Paint", new Color(0.5f, 0.5f, 0.5f, 1f));

        MeshRenderer[] MRs = G.GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer M in MRs)
        {
            M.material.SetColor("_Paint", new Color(0.5f, 0.5f, 0.5f, 1f));
        }
        // Subtracting the root renderer's bounds centre from the position moves the model so that
        // this centre sits at the world origin, in front of the default camera at (0, 0, -15).
        Bounds Center = MR.bounds;
        G.transform.position = G.transform.position - Center.center;

        // Mirror of the test in FinishProcessingXML. Whichever half finishes second builds the
        // bindings, loads saved bindings and applies the effects.
        ModelLoaded = true;
        if (XMLLoaded)
        {
            ProcessModel();
            XmlNodeList NL = Doc.GetElementsByTagName("binding");
            if (NL.Count > 0)
            {
                LoadBindings(NL[0]);
            }
            Apply();
        }
    }

    /// <summary>
    /// Filled lazily from Camera.main in Update, and used for click rays and by FocusOn.
    /// </summary>
    private Camera TrackCamera;

    /// <summary>
    /// Next effect-instance id. It is incremented at every place an instance is created.
    /// </summary>
    private int MaxUID = 0;

    private bool Started = false;
    /// <summary>
    /// Load join flags. Each half sets its own flag and checks the other's; LoadNewAsset clears
    /// both before a reload.
    /// </summary>
    private bool XMLLoaded = false;
    private bool ModelLoaded = false;
    /// <summary>
    /// Guards SetPartAsset while the asset name dropdown is being refilled.
    /// </summary>
    private bool RebuildingList = false;

    /// <summary>
    /// Made interactable only while a part is selected.
    /// </summary>
    public Button AnimationButton;

    /// <summary>
    /// Handles click picking and advances the two timed transitions. Each transition eases over one
    /// second from its start time.
    /// </summary>
    void Update()
    {
        if (TrackCamera == null)
        {
            TrackCamera = Camera.main;
        }

        if (Input.GetMouseButtonDown(0))
        {
            // Clicks on UI elements are ignored, so pressing a panel button does not change the
            // selection.
            if (EventSystem.current.IsPointerOverGameObject())
            {
                return;
            }
            // A click that hits nothing within 1000 units leaves the selection unchanged.
            // Deselecting goes through KillFocus.
            Ray Pick = TrackCamera.ScreenPointToRay(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));
            RaycastHit Hit = new RaycastHit();

            if (Physics.Raycast(Pick, out Hit, 1000))
            {
                FocusOn(Hit.collider.gameObject);
            }
        }
        if (CameraMovementTiming != -1f)
        {
            float TimingVal = Time.time - CameraMovementTiming;
            // Mathf.SmoothStep clamps its input to 0..1 and eases it. For example, 0.25 s after
            // the start it returns 0.15625, and at 0.5 s exactly 0.5, so the camera is halfway.
            Camera.main.transform.position = Vector3.Lerp(StartingPos, EndPos, Mathf.SmoothStep(0f, 1f, TimingVal));

            // The timer is cleared only once more than a second has passed. That frame has already
            // written the clamped final position.
            if (TimingVal > 1f)
            {
                CameraMovementTiming = -1f;
            }
        }
        if (ColorFadeTiming != -1f)
        {
            float TimingVal = Time.time - ColorFadeTiming;
            // Fades the selected renderer's own "_Paint" colour with the same easing as the
            // camera.
            ColorFadeRenderer.material.SetColor("_Paint", Color.Lerp(InitialColor, FinalColor, Mathf.SmoothStep(0f, 1f, TimingVal)));
            if (TimingVal > 1f)
            {
                ColorFadeTiming = -1f;
            }
        }
    }

    /// <summary>
    /// Selects G. The previous selection's paint is reset, the camera glides to frame the part, the
    /// part fades to green, and the property list is rebuilt for it. A null G is handed to
    /// KillFocus.
    /// </summary>
    void FocusOn(GameObject G)
    {
        // The previous selection is expected to have a MeshRenderer, since its _Paint is reset
        // without a null check.
        if (ActiveSelection != null)
        {
            MeshRenderer OldMR = ActiveSelection.GetComponent<MeshRenderer>();
            OldMR.material.SetColor("_Paint", new Color(0.5f, 0.5f, 0.5f));
        }
        if (G == null)
        {
            KillFocus();
            return;
        }
        // The asset dropdown and the animation button are offered only while a part is selected.
        AssetNameDropdown.gameObject.SetActive(true);
        AnimationButton.interactable = true;

        ActiveSelection = G;

        Transform T = TrackCamera.transform;
        // The camera is expected to sit two levels below a base transform. That base is captured
        // on the first focus only.
        if (OriginalCameraBase == null)
        {
            OriginalCameraBase = T.parent.parent;
        }
        Vector3 CamLook = ActiveSelection.transform.position;
        // Without a MeshRenderer the camera aims at the object's pivot from 10 units away.
        float Defaultdist = 10f;
        MeshRenderer MR2 = ActiveSelection.GetComponent<MeshRenderer>();
        if (MR2 != null)
        {
            float Biggest = MR2.bounds.extents.x;
            if (MR2.bounds.extents.y > Biggest)
            {
                Biggest = MR2.bounds.extents.y;
            }
            if (MR2.bounds.extents.z > Biggest)
            {
                Biggest = MR2.bounds.extents.z;
            }
            // Extents are half-sizes, so the distance is 2.5 times the largest half-side. For
            // example extents (1, 3, 2) give 7.5 units.
            Defaultdist = Biggest * 2.5f;
            CamLook = MR2.bounds.center;
        }
        
        StartingPos = T.position;
        // The camera stays on the z axis side of the target, looking along +z, at that distance
        // from the bounds centre.
        EndPos = CamLook + new Vector3(0, 0, -Defaultdist);
        if (DeselectButton != null)
        {
            DeselectButton.SetActive(true);
        }

        MeshRenderer MR = G.GetComponent<MeshRenderer>();
        ColorFadeRenderer = MR;
        InitialColor = MR.material.GetColor("_Paint");
        // The fade starts from whatever colour the part has now and ends at this green.
        FinalColor = new Color(0.1f, 0.8f, 0.1f);

        ColorFadeTiming = Time.time;
        CameraMovementTiming = Time.time;

        // The selection always opens on the property list, rebuilt so that the dropdown and
        // highlights reflect this part.
        PropertyList.SetActive(true);
        ActionList.SetActive(false);

        LoadPropertyAdjustmentList();

    }

    /// <summary>
    /// Clears the selection. The paint reverts to grey, the per-part controls are hidden, the
    /// camera glides back to (0, 0, -15), any colour fade stops, and the property list is rebuilt
    /// without per-part buttons.
    /// </summary>
    public void KillFocus()
    {
        
        if (ActiveSelection != null)
        {
            MeshRenderer MR = ActiveSelection.GetComponent<MeshRenderer>();
            MR.material.SetColor("_Paint", new Color(0.5f, 0.5f, 0.5f));
        }
        AssetNameDropdown.gameObject.SetActive(false);
        AnimationButton.interactable = false;

        ActiveSelection = null;
        StartingPos = Camera.main.transform.position;
        EndPos = new Vector3(0, 0, -15);
        if (DeselectButton != null)
        {
            DeselectButton.SetActive(false);
        }
        
        CameraMovementTiming = Time.time;
        // Stopping the fade keeps Update from repainting the part that was just reset to grey.
        ColorFadeTiming = -1f;
        PropertyList.SetActive(true);
        AssetPanel.SetActive(false);
        ActionList.SetActive(false);
        // With ActiveSelection null, the rebuilt list hides every DisplayButton and AddButton.
        LoadPropertyAdjustmentList();
    }

    public bool IsSafeToRemove(int assetid, int propertyid, SharedVariable Var)
    {
        return true;
    }

    /// <summary>
    /// Adds the variable of one asset property to the selected part's binding. With Toggle set and
    /// the variable already present, it removes it instead. The list is rebuilt only when something
    /// changed.
    /// </summary>
    public void AddProperty(int assetid, int propertyid, bool Toggle = false)
    {
        foreach (PartBinding PB in PartBindings)
        {
            if (PB.ModelPart == ActiveSelection)
            {
                foreach (Asset A in Assets)
                {
                    if (A.ID == assetid)
                    {
                        foreach (Asset.Property P in A.Properties)
                        {
                            if (P.ID == propertyid)
                            {
                                // Variables are compared by reference, so each property's variable
                                // is held at most once through this method.
                                if (!PB.Properties.Contains(P.Var))
                                {
                                    PB.Properties.Add(P.Var);
                                    LoadPropertyAdjustmentList();
                                }
                                else if(Toggle)
                                {
                                    if (IsSafeToRemove(A.ID, P.ID, P.Var))
                                    {
                                        PB.Properties.Remove(P.Var);
                                        LoadPropertyAdjustmentList();
                                    }
                                }
                                // Stops at the first matching property, so only the first binding
                                // for the selected part is changed.
                                return;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// The Assigning fields hold one binding session, from BindProperty until FinishedBinding.
    /// While it lasts, LoadBPanel offers Link buttons for an analogue property, and AddNewInstance
    /// makes new effects conditional on the property.
    /// </summary>
    [HideInInspector]
    public Asset AssigningAsset = null;
    /// <summary>
    /// Unlike the other session fields, FinishedBinding does not clear this. ApplyBinding logs it.
    /// </summary>
    public int AssigningProperty = -1;
    [HideInInspector]
    public Asset.Property AssigningProp = null;
    [HideInInspector]
    public SharedVariable AssigningVariable = null;
    [HideInInspector]
    public PartBinding AssigningPart = null;

    /// <summary>
    /// Ends the session and rebuilds the action panel without the session's Link buttons.
    /// </summary>
    public void FinishedBinding()
    {
        AssigningProp = null;
        AssigningVariable = null;
        AssigningAsset = null;
        AssigningPart = null;
        LoadBPanel();
    }

    /// <summary>
    /// Starts a binding session for one asset property. The property's variable is put on the
    /// selected part, the matching property, variable, asset and selected binding are recorded, and
    /// the action panel opens.
    /// </summary>
    public void BindProperty(int aid, int id)
    {
        AssigningProperty = id;
        // The variable is attached before the session fields are filled, so the part already
        // carries it while the panel is shown.
        AddProperty(aid, id);
        foreach (Asset A in Assets)
        {
            if (A.ID == aid)
            {
                foreach (Asset.Property P in A.Properties)
                {
                    if (P.ID == id)
                    {
                        AssigningVariable = P.Var;
                        AssigningProp = P;
                        AssigningAsset = A;
                        // No break here, so if several bindings share the selected part, the last
                        // one becomes AssigningPart.
                        foreach (PartBinding PB in PartBindings)
                        {
                            if (PB.ModelPart == ActiveSelection)
                            {
                                AssigningPart = PB;
                            }
                        }
                        Debug.Log("Found Variable and Property");
                    }
                }
            }
        }
        // Even with no match the panel switch still happens. The session then has no property and
        // no Link buttons appear.
        if (AssigningProp == null)
        {
            Debug.LogError("No Variable Found");
        }
        AssetPanel.SetActive(false);
        PropertyList.SetActive(false);
        ActionList.SetActive(true);
        LoadBPanel();
    }

    /// <summary>
    /// Only logs the request and switches back from the action panel to the property list.
    /// </summary>
    public void ApplyBinding(string BindingInfo)
    {
        Debug.Log("Applying Binding " + BindingInfo + " For Asset " + ActiveSelection.name + ", property " + AssigningProperty);

        ActionList.SetActive(false);
        PropertyList.SetActive(true);
    }

    public Dropdown BPanel_ScriptSelect;
    public GameObject SaveButton;
    public GameObject CancelButton;

    /// <summary>
    /// Prefabs for the action panel. BPanel_Connection is the effect card, and the others are the
    /// editors for each property kind.
    /// </summary>
    public GameObject BPanel_Connection;
    public GameObject BPanel_Region;
    public GameObject BPanel_Input;
    public GameObject BPanel_Bool;
    public GameObject BPanel_Select;
    public GameObject BPanel_Vec3;
    public GameObject BPanel_Colour;

    /// <summary>
    /// Rebuilds the action panel for the selected part. Old cards are destroyed, the effect
    /// dropdown is refilled, and one card is built for each effect instance whose XML has a
    /// catalogue template. Each card gets a heading, a state caption, editors filled from the
    /// instance's values and callbacks that carry the instance's UID.
    /// </summary>
    private void LoadBPanel()
    {
        // Every child except the card template is destroyed, so each rebuild starts from an empty
        // region.
        for (int i = 0; i < BPanel_Region.transform.childCount; i++)
        {
            GameObject G = BPanel_Region.transform.GetChild(i).gameObject;
            if (G != BPanel_Connection)
            {
                GameObject.Destroy(G);
            }
        }
        // Running vertical offset for the cards.
        float Y = 0f;

        // The current caption is captured before ClearOptions so the same behaviour can be
        // reselected. ValuePos counts in Behaviours order, and Options is sorted afterwards, so
        // that behaviour's name is looked up again in the sorted list.
        string LastSelected = BPanel_ScriptSelect.options[BPanel_ScriptSelect.value].text;
        BPanel_ScriptSelect.ClearOptions();
        List<string> Options = new List<string>();
        int ValuePos = 0;
        int i2 = 0;
        foreach (ScriptedBehaviour SB2 in Behaviours)
        {
            Options.Add(SB2.Name);
            if (SB2.Name == LastSelected)
            {
                ValuePos = i2;
            }
            i2++;
        }
        Options.Sort();
        BPanel_ScriptSelect.AddOptions(Options);
        // For example, "Pivot" is catalogue entry 1 but entry 6 in the sorted list, because "Add
        // Text", the three "Animate" entries, "Invisible" and "Light Up" sort before it. An
        // unmatched caption leaves ValuePos at 0, which reselects the first catalogue entry.
        BPanel_ScriptSelect.value = Options.IndexOf(Behaviours[ValuePos].Name);

        // Keyed by property node. Each card refills it from its own instance before that card's
        // editors read it.
        Dictionary<string, string> Lookup = new Dictionary<string, string>();

        // Only the selected part's effects are shown.
        foreach (PartBinding PB in PartBindings)
        {
            if (PB.ModelPart == ActiveSelection)
            {

                foreach (ScriptedBehaviour SB in PB.Behavours)
                {
                    foreach (ScriptedBehaviour Bv in Behaviours)
                    {
                        // Instances whose XML has no template get no card.
                        if (SB.XML == Bv.XML)
                        {
                            string SavedEnabled = "Inactive";

                            // "1" is shown as "Always". Any other state string is kept as is for
                            // the caption and condition parsing below.
                            if (SB.Enabled == "1")
                            {
                                SavedEnabled = "Always";
                            }
                            else
                            {
                                SavedEnabled = SB.Enabled;
                            }

                            foreach (ScriptedBehaviour.Property P in SB.Properties)
                            {
                                Lookup[P.Node] = P.Value;
                            }


                            GameObject NewAdd = null;
                            RectTransform RT = null;
                            // Each card is a clone of the template, placed under the same parent
                            // and switched on.
                            NewAdd = Instantiate(BPanel_Connection);
                            NewAdd.transform.SetParent(BPanel_Connection.transform.parent, false);
                            RT = BPanel_Connection.GetComponent<RectTransform>();
                            NewAdd.SetActive(true);
                            // ScriptOptions on the card receives the template, the instance UID
                            // and, for a conditional effect, a value-to-label table.
                            ScriptOptions Opt = NewAdd.GetComponent<ScriptOptions>();
                            Opt.Behaviour = Bv;
                            Opt.UID = SB.UID;
                            Opt.ValueLookup.Clear();

                            // For a condition such as "[12|3]" the brackets are stripped, giving
                            // PropID 12 and value "3". "[!12]" yields PropID 12. The table is then
                            // built from every asset property carrying that id.
                            if (SavedEnabled[0] == '[')
                            {
                                string Inner = SavedEnabled.Substring(1, SavedEnabled.Length - 2);
                                if (Inner[0] == '!')
                                {
                                    Inner = Inner.Substring(1);
                                }
                                string[] Ops = Inner.Split(new char[] { '|' });
                                int PropID = int.Parse(Ops[0]);
                                string PropValue = "1";
                                if (Ops.Length > 1)
                                {
                                    PropValue = Ops[1];
                                }
                                foreach (Asset A in Assets)
                                {
                                    foreach (Asset.Property P in A.Properties)
                                    {
                                        if (P.ID == PropID)
                                        {
                                            // A digital property maps "0" to its Min label and "1"
                                            // to its Max label. For example Min "Closed" and Max
                                            // "Open" give 0 -> Closed and 1 -> Open.
                                            if (P.Style == Asset.Property.StyleOption.digital)
                                            {
                                                if (!Opt.ValueLookup.ContainsKey("0"))
                                                {
                                                    Opt.ValueLookup.Add("0", P.Min);
                                                    Opt.ValueLookup.Add("1", P.Max);
                                                }
                                            }
                                            else
                                            {
                                                // Other properties are read as enumerations,
                                                // splitting Options into "key=label" entries.
                                                // Entries without '=' are skipped.
                                                string[] BOps = P.Options.Split(new char[] { '^' });
                                                foreach (string BOpt in BOps)
                                                {
                                                    string[] O = BOpt.Split(new char[] { '=' });
                                                    if (O.Length > 1)
                                                    {
                                                        // A single key maps directly. A range such as
                                                        // "1-3=Running" maps each of "1", "2" and "3" to
                                                        // "Running". The first label seen for a key is kept.
                                                        string[] Rng = O[0].Split(new char[] { '-' });
                                                        if (Rng.Length == 1)
                                                        {
                                                            if (!Opt.ValueLookup.ContainsKey(Rng[0]))
                                                            {
                                                                Opt.ValueLookup.Add(Rng[0], O[1]);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            int SI = int.Parse(Rng[0]);
                                                            int EI = int.Parse(Rng[1]);
                                                            for (int rng = SI; rng <= EI; rng++)
                                                            {
                                                                string Ran = rng.ToString();
                                                                if (!Opt.ValueLookup.ContainsKey(Ran))
                                                                {
                                                                    Opt.ValueLookup.Add(Ran, O[1]);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                // The card remembers which property controls it.
                                Opt.TogglePropID = PropID;
                            }

                            Text[] Texts = NewAdd.GetComponentsInChildren<Text>();
                            foreach (Text T in Texts)
                            {
                                if (T.name == "Heading")
                                {
                                    T.text = Bv.Name;
                                }
                                // The link caption describes when the effect runs. "[12]" shows
                                // the label of "1", "[!12]" shows the label of "0", and "[7|2]"
                                // shows the label of "2", for example "When Open", "When Closed"
                                // or "When Idle". Unconditional states show their stored text,
                                // such as "Always".
                                if (T.name == "Linktext")
                                {
                                    // The template, not the instance, keeps the caption reference,
                                    // so with several cards of one effect it ends up on the last
                                    // card built.
                                    Bv.EnableControl = T;
                                    if (SavedEnabled[0] == '[')
                                    {
                                        string ActiveString = "1";
                                        string Inner = SavedEnabled.Substring(1, SavedEnabled.Length - 2);
                                        if (SavedEnabled[1] == '!')
                                        {
                                            ActiveString = "0";
                                            Inner = SavedEnabled.Substring(2, SavedEnabled.Length - 2);
                                        }
                                        else
                                        {
                                            string[] Ops = Inner.Split(new char[] { '|' });
                                            if (Ops.Length > 1)
                                            {
                                                ActiveString = Ops[1];
                                            }
                                        }
                                        T.text = "When " + Opt.ValueLookup[ActiveString];
                                    }
                                    else
                                    {
                                        T.text = SavedEnabled;
                                    }
                                }
                            }


                            GameObject Obj = null;
                            // The card's "Properties" container must exist, because Obj is used
                            // below without a null check.
                            for (int i = 0; i < NewAdd.transform.childCount; i++)
                            {
                                if (NewAdd.transform.GetChild(i).gameObject.name == "Properties")
                                {
                                    Obj = NewAdd.transform.GetChild(i).gameObject;
                                    break;
                                }
                            }
                            // Everything inherited from the template except the delete button is
                            // removed, and the delete button is wired to this instance's UID.
                            for (int i = 0; i < Obj.transform.childCount; i++)
                            {
                                if (Obj.transform.GetChild(i).gameObject.name == "DeleteButton")
                                {
                                    Button Del = Obj.transform.GetChild(i).gameObject.GetComponent<Button>();
                                    // The UID is copied into a fresh local so each listener
                                    // captures its own card's value, not a variable shared across
                                    // iterations.
                                    int UID = SB.UID;
                                    Del.onClick.AddListener(delegate{ DeleteScript(UID); });
                                }
                                else
                                {
                                    // Editors come only from the template properties below, so the
                                    // container is emptied first.
                                    GameObject.Destroy(Obj.transform.GetChild(i).gameObject);
                                }
                            }

                            // Editors stack downward from y = -15, each moved down by its prefab's
                            // height.
                            float ObjY = -15;
                            // Editors follow the template's properties, so kinds and labels come
                            // from the catalogue. Values come from the instance through Lookup and
                            // fall back to the template default for nodes the instance lacks.
                            foreach (ScriptedBehaviour.Property P in Bv.Properties)
                            {
                                GameObject O = null;
                                RectTransform RT2 = null;
                                if (P.Kind == ScriptedBehaviour.Property.Kinds.value)
                                {
                                    O = Instantiate(BPanel_Input);
                                    RT2 = BPanel_Input.GetComponent<RectTransform>();
                                }
                                if (P.Kind == ScriptedBehaviour.Property.Kinds.boolean)
                                {
                                    O = Instantiate(BPanel_Bool);
                                    RT2 = BPanel_Bool.GetComponent<RectTransform>();
                                }
                                if (P.Kind == ScriptedBehaviour.Property.Kinds.selection)
                                {
                                    O = Instantiate(BPanel_Select);
                                    RT2 = BPanel_Select.GetComponent<RectTransform>();
                                }
                                if (P.Kind == ScriptedBehaviour.Property.Kinds.vector3)
                                {
                                    O = Instantiate(BPanel_Vec3);
                                    RT2 = BPanel_Vec3.GetComponent<RectTransform>();
                                }
                                if (P.Kind == ScriptedBehaviour.Property.Kinds.colour)
                                {
                                    O = Instantiate(BPanel_Colour);
                                    RT2 = BPanel_Colour.GetComponent<RectTransform>();
                                }
                                
                                string Value = P.Value;
                                if (Lookup.ContainsKey(P.Node))
                                {
                                    Value = Lookup[P.Node];
                                }

                                Texts = O.GetComponentsInChildren<Text>();
                                foreach (Text T in Texts)
                                {
                                    if (T.name == "Title")
                                    {
                                        T.text = P.Name;
                                    }
                                }
                                // A selection editor lists each option's label (the part after ':'
                                // when present) and shows the first label in the item text.
                                if (P.Kind == ScriptedBehaviour.Property.Kinds.selection)
                                {
                                    Dropdown TE = O.GetComponentInChildren<Dropdown>();
                                    TE.options.Clear();
                                    P.Control = TE.gameObject;
                                    bool First = true;
                                    // For example "a:Left|b:Right|Centre" lists Left, Right and
                                    // Centre.
                                    string[] Opts = P.Options.Split(new char[] { '|' });
                                    foreach (string OptText in Opts)
                                    {
                                        Dropdown.OptionData op = null;
                                        string[] Parts = OptText.Split(new char[] { ':' });
                                        if (Parts.Length == 1)
                                        {
                                            op = new Dropdown.OptionData(Parts[0]);
                                        }
                                        else
                                        {
                                            op = new Dropdown.OptionData(Parts[1]);
                                        }
                                        TE.options.Add(op);

                                        if (First)
                                        {
                                            TE.itemText.text = Parts[Parts.Length - 1];
                                            First = false;
                                        }
                                    }
                                }
                                if (P.Kind == ScriptedBehaviour.Property.Kinds.value)
                                {
                                    // Input editors show the stored value. Every edit is written
                                    // back through ChangeScriptValue to the instance with this
                                    // UID.
                                    InputField TE = O.GetComponentInChildren<InputField>();
                                    TE.text = Value;
                                    int UID = SB.UID;
                                    ScriptedBehaviour SSB = Bv;
                                    ScriptedBehaviour.Property SSP = P;
                                    // The listener is added after the text is filled, so the
                                    // initial fill does not write the value back.
                                    TE.onValueChanged.AddListener(delegate (string value) { ChangeScriptValue(value, SSB, SSP, UID); });
                                    P.Control = TE.gameObject;

                                    // The Link button survives only during an analogue assignment
                                    // session. Clicking it binds this node to the assigned
                                    // property through BindAnalogue.
                                    if (AssigningProp == null || AssigningProp.Style != Asset.Property.StyleOption.analogue)
                                    {
                                        Button[] Btns = O.GetComponentsInChildren<Button>();
                                        foreach (Button Btn in Btns)
                                        {
                                            if (Btn.name == "Link")
                                            {
                                                Destroy(Btn.gameObject);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        Button[] Btns = O.GetComponentsInChildren<Button>();
                                        foreach (Button Btn in Btns)
                                        {
                                            if (Btn.name == "Link")
                                            {
                                                int PID = AssigningProp.ID;
                                                // The destination is written as "XML.node", for
                                                // example "DynamicSpin.speed", which BindAnalogue
                                                // splits on '.'.
                                                string DestVID = Bv.XML + "." + P.Node;
                                                int UID2 = SB.UID;
                                                Btn.onClick.AddListener(delegate { BindAnalogue(PID, DestVID, null, UID2); });
                                            }
                                        }
                                    }
                                }
                                if (P.Kind == ScriptedBehaviour.Property.Kinds.vector3)
                                {
                                    // The "x,y,z" value is split across the X, Y and Z fields.
                                    // Missing Y or Z components show "0".
                                    string[] PCs = Value.Split(new char[] { ',' });
                                    ScriptedBehaviour SSB = Bv;
                                    ScriptedBehaviour.Property SSP = P;
                                    InputField[] TEs = O.GetComponentsInChildren<InputField>();
                                    int UID = SB.UID;
                                    foreach (InputField Tex in TEs)
                                    {
                                        if (Tex.name == "X")
                                        {
                                            Tex.text = PCs[0];
                                            // Whichever field fires, ChangedScriptVector rereads
                                            // all three siblings, so the stored value always holds
                                            // the full triple.
                                            Tex.onValueChanged.AddListener(delegate { ChangedScriptVector(Tex, SSB, SSP, UID); });
                                        }
                                        if (Tex.name == "Y")
                                        {
                                            if (PCs.Length > 1)
                                            {
                                                Tex.text = PCs[1];
                                            }
                                            else
                                            {
                                                Tex.text = "0";
                                            }
                                            Tex.onValueChanged.AddListener(delegate { ChangedScriptVector(Tex, SSB, SSP, UID); });
                                        }
                                        if (Tex.name == "Z")
                                        {
                                            if (PCs.Length > 2)
                                            {
                                                Tex.text = PCs[2];
                                            }
                                            else
                                            {
                                                Tex.text = "0";
                                            }
                                            Tex.onValueChanged.AddListener(delegate { ChangedScriptVector(Tex, SSB, SSP, UID); });
                                        }
                                    }
                                }
                                if (P.Kind == ScriptedBehaviour.Property.Kinds.colour)
                                {
                                    // A single component, including an empty value, is treated as
                                    // no colour and shown as four zeros.
                                    string[] PCs = Value.Split(new char[] { ',' });
                                    if (PCs.Length == 1)
                                    {
                                        PCs = new string[] { "0", "0", "0", "0" };
                                    }
                                    ScriptedBehaviour SSB = Bv;
                                    ScriptedBehaviour.Property SSP = P;
                                    int UID = SB.UID;
                                    InputField[] TEs = O.GetComponentsInChildren<InputField>();
                                    foreach (InputField Tex in TEs)
                                    {
                                        if (Tex.name == "R")
                                        {
                                            Tex.text = PCs[0];
                                            Tex.onValueChanged.AddListener(delegate { ChangedScriptColour(Tex, SSB, SSP,UID); });
                                        }
                                        if (Tex.name == "G")
                                        {
                                            Tex.text = PCs[1];
                                            Tex.onValueChanged.AddListener(delegate { ChangedScriptColour(Tex, SSB, SSP, UID); });
                                        }
                                        if (Tex.name == "B")
                                        {
                                            Tex.text = PCs[2];
                                            Tex.onValueChanged.AddListener(delegate { ChangedScriptColour(Tex, SSB, SSP, UID); });
                                        }
                                        if (Tex.name == "A")
                                        {
                                            // A three-component value fills A from the third
                                            // component.
                                            if (PCs.Length > 3)
                                            {
                                                Tex.text = PCs[3];
                                            }
                                            else
                                            {
                                                Tex.text = PCs[2];
                                            }
                                            Tex.onValueChanged.AddListener(delegate { ChangedScriptColour(Tex, SSB, SSP, UID); });
                                        }

                                    }
                                }
                                if (P.Kind == ScriptedBehaviour.Property.Kinds.boolean)
                                {
                                    // The first child of the toggle button is its tick mark, shown
                                    // for "1".
                                    Button BoolBut = O.GetComponentInChildren<Button>();
                                    ScriptedBehaviour SSB = Bv;
                                    ScriptedBehaviour.Property SSP = P;
                                    int UID = SB.UID;
                                    BoolBut.onClick.AddListener(delegate { ChangedScriptBoolean(BoolBut, SSB, SSP,UID); });
                                    if (Value == "1")
                                    {
                                        BoolBut.transform.GetChild(0).gameObject.SetActive(true);
                                    }
                                }

                                // Passing false keeps the prefab's local layout, and the position
                                // is then set explicitly from the prefab's x and the running y.
                                O.transform.SetParent(Obj.transform, false);
                                O.SetActive(true);

                                RectTransform RT4 = O.GetComponent<RectTransform>();
                                RT4.anchoredPosition = new Vector3(RT2.anchoredPosition.x, ObjY, 0);
                                ObjY -= RT2.sizeDelta.y;
                            }

                            RectTransform RT3 = Obj.GetComponent<RectTransform>();
                            // The container is sized to the stacked editors plus 20. For example,
                            // three editors of height 30 from y = -15 leave ObjY at -105, giving a
                            // height of 125.
                            RT3.sizeDelta = new Vector2(RT3.sizeDelta.x, Mathf.Abs(ObjY)+20);
                            // The editors are shown and the card is expanded through its
                            // Expandable host for any state other than the literal "Inactive".
                            if (SavedEnabled != "Inactive")
                            {
                                Obj.SetActive(true);
                                Expandable Ex = Obj.transform.parent.GetComponent<Expandable>();
                                Ex.Host.ToggleElement(Ex);
                            }


                            RectTransform RT5 = NewAdd.GetComponent<RectTransform>();
                            // Cards stack by the template's height. With a height of 40 they sit
                            // at y 0, -40, -80 and so on.
                            RT5.anchoredPosition = new Vector3(RT.anchoredPosition.x, Y, 0);
                            Y -= RT.sizeDelta.y;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Removes the instance with this UID from whichever part holds it and rebuilds the panel.
    /// Apply is not called here, so effects already running stay until the next Apply.
    /// </summary>
    void DeleteScript(int UID)
    {
        foreach (PartBinding PB in PartBindings)
        {
            for (int c = 0; c < PB.Behavours.Count; c++)
            {
                if (PB.Behavours[c].UID == UID)
                {
                    PB.Behavours.RemoveAt(c);
                    LoadBPanel();
                    return;
                }
            }
        }
    }

    void ChangedScriptValue(InputField IF, ScriptedBehaviour B, ScriptedBehaviour.Property P, int UID)
    {
        ChangeScriptValue(IF.text, B, P, UID);
    }

    /// <summary>
    /// Joins the sibling X, Y and Z fields into "x,y,z" and stores it. Fields that are missing stay
    /// "0", and an empty field is kept empty, so X "1", Y "" and Z "2" give "1,,2".
    /// </summary>
    void ChangedScriptVector(InputField IF, ScriptedBehaviour B, ScriptedBehaviour.Property P, int UID)
    {
        string CX = "0";
        string CY = "0";
        string CZ = "0";
        foreach (InputField IF2 in IF.transform.parent.gameObject.GetComponentsInChildren<InputField>())
        {
            if (IF2.name == "X")
            {
                CX = IF2.text;
            }
            if (IF2.name == "Y")
            {
                CY = IF2.text;
            }
            if (IF2.name == "Z")
            {
                CZ = IF2.text;
            }
        }

        ChangeScriptValue(CX + "," + CY + "," + CZ, B, P, UID);
    }

    /// <summary>
    /// Same as the vector case, with the R, G, B and A siblings joined as "r,g,b,a".
    /// </summary>
    void ChangedScriptColour(InputField IF, ScriptedBehaviour B, ScriptedBehaviour.Property P, int UID)
    {
        string CX = "0";
        string CY = "0";
        string CZ = "0";
        string CA = "0";
        foreach (InputField IF2 in IF.transform.parent.gameObject.GetComponentsInChildren<InputField>())
        {
            if (IF2.name == "R")
            {
                CX = IF2.text;
            }
            if (IF2.name == "G")
            {
                CY = IF2.text;
            }
            if (IF2.name == "B")
            {
                CZ = IF2.text;
            }
            if (IF2.name == "A")
            {
                CA = IF2.text;
            }
        }

        ChangeScriptValue(CX + "," + CY + "," + CZ + "," + CA, B, P, UID);
    }

    /// <summary>
    /// Flips the tick mark and stores the new state as "1" or "0".
    /// </summary>
    void ChangedScriptBoolean(Button Btn, ScriptedBehaviour B, ScriptedBehaviour.Property P, int UID)
    {
        bool NV = false;
        if (!Btn.transform.GetChild(0).gameObject.activeSelf)
        {
            NV = true;
        }

        Btn.transform.GetChild(0).gameObject.SetActive(NV);

        if (NV)
        {
            ChangeScriptValue("1", B, P, UID);
        }
        else
        {
            ChangeScriptValue("0", B, P, UID);
        }
    }

    /// <summary>
    /// Writes one property value into the selected part's instance with this XML and UID. If no
    /// instance matches, a copy of the template with default values and a new UID is added first.
    /// Every call ends in a full Apply, so each keystroke in an input field rebuilds all effects.
    /// </summary>
    void ChangeScriptValue(string Value, ScriptedBehaviour B, ScriptedBehaviour.Property P, int UID)
    {
        foreach (PartBinding PB in PartBindings)
        {
            if (PB.ModelPart == ActiveSelection)
            {
                ScriptedBehaviour SB = null;
                // Both XML and UID must match, because one part may hold several instances of the
                // same effect.
                for (int i = 0; i < PB.Behavours.Count; i++)
                {
                    if (PB.Behavours[i].XML == B.XML && PB.Behavours[i].UID == UID)
                    {
                        SB = PB.Behavours[i];
                        break;
                    }
                }
                if (SB == null)
                {
                    SB = new ScriptedBehaviour();
                    SB.XML = B.XML;
                    SB.Enabled = "1";
                    // The new copy gets a fresh UID from MaxUID, not the UID passed in.
                    SB.UID = MaxUID;
                    MaxUID += 1;
                    foreach (ScriptedBehaviour.Property Pv in B.Properties)
                    {
                        ScriptedBehaviour.Property Pv2 = new ScriptedBehaviour.Property();
                        Pv2.Node = Pv.Node;
                        Pv2.Value = Pv.Value;
                        SB.Properties.Add(Pv2);
                    }
                    PB.Behavours.Add(SB);
                }
                if (SB == null)
                {
                    return;
                }
                // The property is matched by node name, the same key used in the saved XML.
                for (int i = 0; i < SB.Properties.Count; i++)
                {
                    if (SB.Properties[i].Node == P.Node)
                    {
                        SB.Properties[i].Value = Value;
                    }
                }
            }
        }

        Apply();
    }

    /// <summary>
    /// Sets the run state of an effect on the selected part. Any action other than "Inactive"
    /// stores Txt as the state of the instance with this UID, creating a template copy if none
    /// exists. "Inactive" switches the first instance of that effect on the part to "0".
    /// </summary>
    public void BindEnable(ScriptedBehaviour B, string Action, string Txt, int UID)
    {
        if (AssigningProp != null)
        {
            Debug.Log("Binding " + AssigningProp.Name + " to " + B.XML + " Enabled State");
        }
        // During a binding session the controlling property's variable is also attached to the
        // part.
        if (AssigningProp != null)
        {
            AddProperty(AssigningAsset.ID, AssigningProp.ID);
        }
        if (Action != "Inactive")
        {
            PartBinding PB = null;
            foreach (PartBinding PB2 in PartBindings)
            {
                if (PB2.ModelPart == ActiveSelection)
                {
                    PB = PB2;
                    break;
                }
            }
            if (PB == null)
            {
                return;
            }
            ScriptedBehaviour SB = null;

            // The existing instance is found by XML and UID, as in ChangeScriptValue.
            foreach (ScriptedBehaviour SB2 in PB.Behavours)
            {
                if (SB2.XML == B.XML && SB2.UID == UID)
                {
                    SB = SB2;
                    break;
                }
            }

            if (SB == null)
            {
                SB = new ScriptedBehaviour();
                SB.XML = B.XML;
                SB.Enabled = Txt;
                SB.UID = MaxUID;
                MaxUID += 1;
                foreach (ScriptedBehaviour.Property P in B.Properties)
                {
                    ScriptedBehaviour.Property P2 = new ScriptedBehaviour.Property();
                    P2.Node = P.Node;
                    P2.Value = P.Value;
                    SB.Properties.Add(P2);
                }
                PB.Behavours.Add(SB);
            }
            else
            {
                SB.Enabled = Txt;
            }
            if (AssigningProp != null)
            {
                SB.Enabled = Txt;
            }
        }
        else
        {
            // The off branch matches by XML only, so the first instance of the effect on the part
            // is switched off whatever its UID.
            PartBinding PB = null;
            foreach (PartBinding PB2 in PartBindings)
            {
                if (PB2.ModelPart == ActiveSelection)
                {
                    PB = PB2;
                    break;
                }
            }
            for (int i = 0; i < PB.Behavours.Count; i++)
            {
                if (PB.Behavours[i].XML == B.XML)
                {
                    PB.Behavours[i].Enabled = "0";
                    break;
                }
            }
        }
        // The new state takes effect at once through a full re-apply.
        Apply();
    }

    /// <summary>
    /// Binds one effect property to an asset property during a session. Node is "XML.node", and the
    /// editor field is locked to show "[id]". The instance with this UID is found or created,
    /// re-enabled if it was off, and its property set to Value or, when Value is null, "[id]" of
    /// the assigned property.
    /// </summary>
    private void BindAnalogue(int ID, string Node, string Value = null, int UID = 0)
    {
        Debug.Log("Binding " + AssigningProp.Name + " to " + Node);
        AddProperty(AssigningAsset.ID, ID);
        // For example "DynamicSpin.speed" gives the effect "DynamicSpin" and the node "speed".
        string[] Base = Node.Split(new char[] { '.' });
        foreach (ScriptedBehaviour SB in Behaviours)
        {
            if (Base[0] == SB.XML)
            {
                foreach (ScriptedBehaviour.Property P in SB.Properties)
                {
                    if (P.Node == Base[1])
                    {
                        // Control belongs to the catalogue template and points at the input most
                        // recently built for that node by LoadBPanel.
                        InputField IF = P.Control.GetComponent<InputField>();
                        // Locking the field prevents typed edits from overwriting the binding.
                        IF.text = "[" + ID + "]";
                        IF.interactable = false;

                        PartBinding PB = null;
                        foreach (PartBinding PB2 in PartBindings)
                        {
                            if (PB2.ModelPart == ActiveSelection)
                            {
                                PB = PB2;
                                break;
                            }
                        }
                        ScriptedBehaviour SB2 = null;
                        foreach(ScriptedBehaviour Bh in PB.Behavours)
                        {
                            if(Bh.XML == Base[0] && Bh.UID == UID)
                            {
                                SB2 = Bh;
                                break;
                            }
                        }
                        if (SB2 == null)
                        {
                            SB2 = new ScriptedBehaviour();
                            SB2.XML = Base[0];
                            SB2.Enabled = "1";
                            SB2.UID = MaxUID;
                            MaxUID += 1;
                            foreach (ScriptedBehaviour.Property P2 in SB.Properties)
                            {
                                ScriptedBehaviour.Property P3 = new ScriptedBehaviour.Property();
                                P3.Node = P2.Node;
                                P3.Value = P2.Value;
                                SB2.Properties.Add(P3);
                            }
                            PB.Behavours.Add(SB2);
                        }
                        // Binding a value to an effect that was switched off turns it back on as
                        // always active.
                        if (SB2.Enabled == "0")
                        {
                            SB2.Enabled = "1";
                        }
                        foreach (ScriptedBehaviour.Property P2 in SB2.Properties)
                        {
                            if (P2.Node == P.Node)
                            {
                                if (Value != null)
                                {
                                    P2.Value = Value;
                                }
                                else
                                {
                                    // The stored value is the id in brackets, for example "[12]".
                                    // Apply later translates it to "[Name]" through
                                    // TranslateProperties.
                                    P2.Value = "[" + AssigningProp.ID + "]";
                                }
                            }
                        }
                    }
                }
            }
        }
        // The binding takes effect at once through a full re-apply.
        Apply();
    }

    /// <summary>
    /// Toggles between the property list and the action panel, rebuilding the action panel each
    /// time it is shown.
    /// </summary>
    public void SwitchPanel()
    {
        if (!PropertyList.activeSelf)
        {
            ActionList.SetActive(false);
            PropertyList.SetActive(true);
        }
        else
        {
            PropertyList.SetActive(false);
            ActionList.SetActive(true);
            LoadBPanel();
        }
    }

    public GameObject AssetPanel_Asset;
    public GameObject AssetPanel_Property;
    public GameObject AssetPanel_Region;

    /// <summary>
    /// Rebuilds the asset panel with one row per asset property. A row is tinted green when its
    /// variable is on the selected part, and each row has buttons to start a binding or add the
    /// variable. The name dropdown is refilled under the RebuildingList guard.
    /// </summary>
    private void LoadAssetPanel()
    {
        for (int i = 0; i < AssetPanel_Region.transform.childCount; i++)
        {
            GameObject G = AssetPanel_Region.transform.GetChild(i).gameObject;
            if (G != AssetPanel_Asset && G != AssetPanel_Property)
            {
                Destroy(G);
            }

        }
        float Y = 0;
        List<string> Names = new List<string>();
        // "No Name" comes first, so dropdown index n means Assets[n - 1], as SetPartAsset expects.
        Names.Add("No Name");
        AssetNameDropdown.ClearOptions();
        RebuildingList = true;
        foreach (Asset A in Assets)
        {
            GameObject G = null;
            RectTransform RT = null;
            RectTransform RT2 = null;
            Names.Add(A.Name);
            foreach (Asset.Property P in A.Properties)
            {
                G = Instantiate(AssetPanel_Property);
                G.transform.SetParent(AssetPanel_Property.transform.parent, false);
                RT = AssetPanel_Property.GetComponent<RectTransform>();
                G.SetActive(true);
                Text T = G.GetComponentInChildren<Text>();
                T.text = A.Name + " <b>" + P.Name + "</b>";

                foreach (PartBinding PB in PartBindings)
                {
                    if (PB.ModelPart == ActiveSelection)
                    {
                        foreach (SharedVariable S in PB.Properties)
                        {
                            // Variables are compared by reference with the part's list.
                            if (P.Var == S)
                            {
                                T.color = new Color(0.2f, 0.9f, 0.2f, 1f);
                            }
                        }
                    }
                }

                Button[] Btns = G.GetComponentsInChildren<Button>();
                foreach (Button Btn in Btns)
                {
                    // The ids are copied into locals inside the loop so each row's listeners keep
                    // their own row's ids.
                    if (Btn.name == "DisplayButton")
                    {
                        int ID = P.ID;
                        int AssetID = A.ID;

                        Btn.onClick.AddListener(delegate { BindProperty(AssetID, ID); });
                    }
                    if (Btn.name == "AddButton")
                    {
                        int ID = P.ID;
                        int AssetID = A.ID;

                        Btn.onClick.AddListener(delegate { AddProperty(AssetID, ID); });
                    }
                }
                RT2 = G.GetComponent<RectTransform>();
                RT2.anchoredPosition = new Vector3(RT.anchoredPosition.x, Y, 0);
                Y -= RT.sizeDelta.y;
            }
        }
        AssetNameDropdown.AddOptions(Names);
        RebuildingList = false;
    }

    /// <summary>
    /// Everything created by the last Apply, one entry for the bindings and one per effect. Unapply
    /// destroys it all.
    /// </summary>
    List<DynamicBehaviour.Created> Applied = new List<DynamicBehaviour.Created>();

    /// <summary>
    /// Undoes the last Apply. Every created component and object is destroyed, the list is emptied,
    /// and each part is put back to the rest transform captured in ProcessModel.
    /// </summary>
    public void Unapply()
    {
        foreach (DynamicBehaviour.Created C in Applied)
        {
            if (C.Behaviours != null)
            {
                for (int i = 0; i < C.Behaviours.Length; i++)
                {
                    GameObject.Destroy(C.Behaviours[i]);
                }
            }
            if (C.Objects != null)
            {
                for (int i = 0; i < C.Objects.Length; i++)
                {
                    GameObject.Destroy(C.Objects[i]);
                }
            }
        }
        Applied.Clear();
        // Restoring the rest pose matters because effects may have moved, rotated or scaled parts,
        // and the next Apply would otherwise build on the changed pose.
        foreach (PartBinding PB in PartBindings)
        {
            PB.ModelPart.transform.localPosition = PB.InitialPos;
            PB.ModelPart.transform.localRotation = PB.InitialRot;
            PB.ModelPart.transform.localScale = PB.InitialScale;
        }
    }

    public GameObject PropertyList;
    public GameObject ActionList;

    /// <summary>
    /// Rewrites a bracketed condition or binding from property ids to property names for the
    /// runtime effects. Strings that do not start with '[' are returned unchanged. For property 12
    /// named "Temp": "[12]" becomes "[Temp]", "[12|3]" becomes "[Temp|3]" and "[!12]" becomes
    /// "[!Temp]".
    /// </summary>
    private string TranslateProperties(string S)
    {
        if (!string.IsNullOrEmpty(S) && S[0] == '[')
        {
            bool Revert = false;
            // The '!' is removed before parsing and put back at the end, so the id lookup sees a
            // plain "[id...]" form.
            if (S[1] == '!')
            {
                S = "[" + S.Substring(2);
                Revert = true;
            }
            // Stripping the first and last characters removes the brackets, and '|' separates the
            // id from a compared value.
            string[] Mess = S.Substring(1, S.Length - 2).Split(new char[] { '|' });
            // With no '|', every "[id]" occurrence in S is replaced by "[name]". An id that
            // matches no property stays numeric.
            if (Mess.Length == 1)
            {
                foreach (Asset A in Assets)
                {
                    foreach (Asset.Property P in A.Properties)
                    {
                        S = S.Replace("[" + P.ID + "]", "[" + P.Name + "]");
                    }
                }
            }
            else
            {
                // With a '|', the first field must be a number. It is replaced by the name of the
                // last property carrying that id, and the fields are rejoined with '|'.
                int PID = int.Parse(Mess[0]);
                foreach (Asset A in Assets)
                {
                    foreach (Asset.Property P in A.Properties)
                    {
                        if (PID == P.ID)
                        {
                            Mess[0] = P.Name;
                        }
                    }
                }
                S = "[";
                for (int i = 0; i < Mess.Length; i++)
                {
                    if (i != 0)
                    {
                        S += "|";
                    }
                    S += Mess[i];
                }
                S += "]";
            }

            if (Revert)
            {
                S = "[!" + S.Substring(1);
            }
        }
        return S;
    }

    /// <summary>
    /// Creates the DependentVariable components that mirror asset values on the model. A part
    /// holding no variables but bound to an asset gets one per asset property, copied from the
    /// DataCore variable named "Asset.Property" and added to Model3D. A part holding variables gets
    /// one per variable, added to the part itself. Every created component is recorded in one
    /// Applied entry.
    /// </summary>
    private void ApplyBindings()
    {
        List<MonoBehaviour> Behv = new List<MonoBehaviour>();

        foreach (PartBinding PB in PartBindings)
        {
            if (PB.Properties.Count == 0)
            {
                foreach (Asset A in Assets)
                {
                    if (A == PB.BoundTo)
                    {
                        foreach (Asset.Property P in A.Properties)
                        {
                            // These components go on Model3D rather than on the part, and are
                            // named by the bare property name.
                            DependentVariable NewVar = Model3D.AddComponent<DependentVariable>();
                            // The parent path addresses the core variable. For example asset
                            // "Pump" and property "Temp" give "DataCore.Pump.Temp".
                            NewVar.Parent = "DataCore." + A.Name + "." + P.Name;

                            GameObject O = DataCore.GetCore();

                            SharedVariable[] Vars = O.GetComponents<SharedVariable>();

                            foreach (SharedVariable S2 in Vars)
                            {
                                // Format, limits and current value are copied from the core
                                // variable with the matching full name.
                                if (S2.Name == A.Name + "." + P.Name)
                                {
                                    NewVar.Format = S2.Format;
                                    NewVar.Minimum = S2.Minimum;
                                    NewVar.Maximum = S2.Maximum;
                                    NewVar.Value = S2.Value;
                                    NewVar.Name = P.Name;
                                    Behv.Add(NewVar);
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Null entries, such as variables read before LoadPropertyAdjustmentList created
                // them, are skipped.
                foreach (SharedVariable P in PB.Properties)
                {
                    if (P == null)
                    {
                        continue;
                    }
                    DependentVariable NewVar = PB.ModelPart.AddComponent<DependentVariable>();
                    NewVar.Parent = "DataCore." + P.Name;
                    NewVar.Format = P.Format;
                    NewVar.Minimum = P.Minimum;
                    NewVar.Maximum = P.Maximum;
                    NewVar.Value = P.Value;

                    // The display name is the text after the last '.', so "Pump.Temp" gives
                    // "Temp".
                    string[] Parts = P.Name.Split(new char[] { '.' });

                    NewVar.Name = Parts[Parts.Length - 1];
                    Behv.Add(NewVar);
                }
            }
        }

        // All binding components form a single Created entry, so Unapply destroys them together.
        Applied.Add(new DynamicBehaviour.Created(Behv.ToArray(), null));

    }

    /// <summary>
    /// Rebuilds every runtime effect. Previous work is undone, the binding variables are recreated,
    /// and for each enabled instance whose XML is in the catalogue, a DynamicBehaviour of that type
    /// name is created, filled from the instance's values by reflection and applied. The result of
    /// each is kept for the next Unapply.
    /// </summary>
    public void Apply(bool SaveChanges = true)
    {
        Unapply();
        ApplyBindings();

        foreach (PartBinding PB in PartBindings)
        {
            foreach (ScriptedBehaviour B in PB.Behavours)
            {
                // "0" means off, so those instances are not instantiated.
                if (B.Enabled == "0")
                {
                    continue;
                }
                // Only XML strings that appear in the catalogue are instantiated, which limits
                // reflection to the known effect types.
                bool Found = false;
                foreach (ScriptedBehaviour B2 in Behaviours)
                {
                    if (B2.XML == B.XML)
                    {
                        Found = true;
                        break;
                    }
                }
                if (!Found)
                {
                    continue;
                }

                // This behaviour is defined, unpack it
                string TypeName = B.XML;
                Type T;
                try
                {
                    // Type.GetType with a bare name searches only the calling assembly and the
                    // core library, so effect types must be declared without a namespace in the
                    // same assembly, for example "DynamicSpin".
                    T = Type.GetType(TypeName);
                    if (T == null)
                    {
                        Debug.LogError("Type Not Found: " + TypeName + " - Behaviour Will Be Skipped");
                        continue;
                    }
                }
                catch
                {
                    continue;
                }
                // The type must have a public parameterless constructor and derive from
                // DynamicBehaviour, or the creation or the cast throws.
                DynamicBehaviour Instance = (DynamicBehaviour)Activator.CreateInstance(T);
                // The effect acts on the part that owns the instance.
                Instance.gameObject = PB.ModelPart;

                // Public properties receive the translated string as is, so they are expected to
                // be string-typed.
                PropertyInfo[] Props = T.GetProperties();
                foreach (PropertyInfo Prop in Props)
                {
                    // Names are matched without regard to case, so the node "FlashRate" fills a
                    // member named "flashRate" or "FlashRate".
                    string LookupName = Prop.Name.ToLower();
                    foreach (ScriptedBehaviour.Property P in B.Properties)
                    {
                        if (P.Node.ToLower() == LookupName)
                        {
                            string Display = TranslateProperties(P.Value);
                            Prop.SetValue(Instance, Display, null);
                            break;
                        }
                    }
                }

                FieldInfo[] Fields = T.GetFields();

                foreach (FieldInfo Field in Fields)
                {
                    string LookupName = Field.Name.ToLower();
                    foreach (ScriptedBehaviour.Property P in B.Properties)
                    {
                        if (P.Node.ToLower() == LookupName)
                        {
                            try
                            {
                                string Display = TranslateProperties(P.Value);

                                // The field's type name chooses the parse. Numeric and boolean
                                // fields take the raw stored value, and other fields take the
                                // translated string.
                                switch (Field.FieldType.Name)
                                {
                                    case "Single":
                                        {
                                            // float.Parse follows the current culture's number
                                            // format. A value that does not parse, such as a
                                            // binding "[12]" in a float field, throws inside the
                                            // try, and the field keeps its initial value.
                                            Field.SetValue(Instance, float.Parse(P.Value));
                                            break;
                                        }
                                    case "Double":
                                        {
                                            Field.SetValue(Instance, double.Parse(P.Value));
                                            break;
                                        }
                                    case "Int32":
                                        {
                                            Field.SetValue(Instance, int.Parse(P.Value));
                                            break;
                                        }
                                    case "Boolean":
                                        {
                                            Field.SetValue(Instance, bool.Parse(P.Value));
                                            break;
                                        }
                                    default:
                                        {
                                            Field.SetValue(Instance, Display);
                                            break;
                                        }
                                }
                            }
                            catch
                            {

                            }


                            break;
                        }
                    }
                }

                // The run condition is passed with ids replaced by names, for example "[!Temp]".
                Instance.EnabledValue = TranslateProperties(B.Enabled);

                // The effect's Apply returns what it created, which is recorded for Unapply.
                DynamicBehaviour.Created C = Instance.Apply();
                Applied.Add(C);
            }

        }


        // Every Apply ends with a static Resync on the interaction system.
        InteractionSystem IS = DataCore.GetCore().GetComponent<InteractionSystem>();
        InteractionSystem.Resync();
    }


    /// <summary>
    /// Slider moves are pushed into the shared variable as text.
    /// </summary>
    private void ChangedSliderValue(float v, SharedVariable Var)
    {
        Var.Set(v.ToString(), true);
    }

    /// <summary>
    /// Labels are built as "label (key)" in LoadPropertyAdjustmentList, and this recovers the key.
    /// For example "Running (2)" gives "2". The last '(' is used, so "Mode (A) (3)" gives "3".
    /// </summary>
    private void ChangedDropdownValue(int v, Dropdown D, SharedVariable Var)
    {
        string Option = D.options[v].text;
        int LS = Option.LastIndexOf("(");
        string VC = Option.Substring(LS + 1);
        VC = VC.Replace(")", string.Empty);
        Var.Set(VC, true);
    }

    /// <summary>
    /// Sets the variable to "0" or "1" and highlights the chosen button among the sibling Zero and
    /// One buttons. The chosen one turns opaque white and the other a translucent grey.
    /// </summary>
    private void ChangedDigitalValue(bool t, SharedVariable Var, GameObject Btn)
    {
        if (!t)
        {
            Var.Set("0", true);
        }
        else
        {
            Var.Set("1", true);
        }

        Button[] NL = Btn.transform.parent.gameObject.GetComponentsInChildren<Button>();
        foreach (Button B in NL)
        {
            if (B.name == "Zero")
            {
                Image I = B.gameObject.GetComponent<Image>();
                if (!t)
                {
                    I.color = new Color(1, 1, 1, 1);
                }
                else
                {
                    I.color = new Color(0.9f, 0.9f, 0.9f, 0.5f);
                }
            }
            if (B.name == "One")
            {
                Image I = B.gameObject.GetComponent<Image>();
                if (t)
                {
                    I.color = new Color(1, 1, 1, 1);
                }
                else
                {
                    I.color = new Color(0.9f, 0.9f, 0.9f, 0.5f);
                }
            }
        }
    }

    public GameObject PropAdjust_Analogue;
    public GameObject PropAdjust_Digital;
    public GameObject PropAdjust_Enum;
    public GameObject PropAdjust_Region;

    /// <summary>
    /// SharedVariable components added to this GameObject, one per asset property and named
    /// "Asset.Property". They are created by the first LoadPropertyAdjustmentList pass after the
    /// list is empty and destroyed by LoadNewAsset.
    /// </summary>
    List<SharedVariable> Variables = new List<SharedVariable>();

    /// <summary>
    /// Rebuilds the property list and the asset name dropdown. On the first pass, while Variables
    /// is empty, it also creates every property's SharedVariable and sets P.Var. Later passes find
    /// variables by name and restore their values into the controls. Rows get binding buttons only
    /// when a part is selected, and are tinted when relevant to it.
    /// </summary>
    private void LoadPropertyAdjustmentList()
    {

        // Only the three row templates survive; all earlier rows are destroyed.
        for (int i = 0; i < PropAdjust_Region.transform.childCount; i++)
        {
            GameObject G = PropAdjust_Region.transform.GetChild(i).gameObject;
            if (G != PropAdjust_Analogue && G != PropAdjust_Digital && G != PropAdjust_Enum)
            {
                Destroy(G);
            }

        }

        // Setting the dropdown's value below fires its change event, which SetPartAsset ignores
        // while this flag is set.
        RebuildingList = true;

        // Index 0 is "No Name" and index n is Assets[n - 1], so V starts at 1.
        AssetNameDropdown.options.Clear();
        AssetNameDropdown.options.Add(new Dropdown.OptionData("No Name"));
        AssetNameDropdown.value = 0;
        AssetNameDropdown.itemText.text = "No Name";

        // The first binding for the selected part decides which asset the dropdown shows.
        PartBinding PBFind = null;
        foreach (PartBinding PB in PartBindings)
        {
            if (PB.ModelPart == ActiveSelection)
            {
                PBFind = PB;
                AssetNameDropdown.gameObject.SetActive(true);
                break;
            }
        }

        int V = 1;
        bool BoundDropDown = false;
        foreach (Asset A in Assets)
        {
            AssetNameDropdown.options.Add(new Dropdown.OptionData(A.Name));
            if (PBFind != null)
            {
                if (PBFind.BoundTo == A)
                {
                    AssetNameDropdown.value = V;
                    BoundDropDown = true;
                }
            }
            V += 1;
        }

        // Without a selection or a bound asset, the dropdown stays on "No Name".
        if (!BoundDropDown)
        {
            AssetNameDropdown.value = 0;
        }

        // The decision to create or reuse variables is made once for the whole pass, so every row
        // in a first pass creates its variable.
        bool First = false;
        if (Variables.Count == 0)
        {
            First = true;
        }
        // The guard ends before rows are built. Controls get their values before their listeners
        // are attached, so filling them fires no writes.
        RebuildingList = false;

        float Y = 0;

        // Rows follow Assets order and then each asset's property order.
        foreach (Asset A in Assets)
        {
            foreach (Asset.Property P in A.Properties)
            {
                GameObject G = null;
                RectTransform RT = null;
                
                // Analogue rows use a slider ranged from Min to Max, so both must parse as floats.
                if (P.Style == Asset.Property.StyleOption.analogue)
                {
                    G = Instantiate(PropAdjust_Analogue);
                    G.transform.SetParent(PropAdjust_Analogue.transform.parent, false);
                    RT = PropAdjust_Analogue.GetComponent<RectTransform>();
                    G.SetActive(true);
                    Text[] Texts = G.GetComponentsInChildren<Text>();
                    foreach (Text T in Texts)
                    {
                        switch(T.name)
                        {
                            case "AssetTitle": 
                                {
                                    T.text = A.Name;
                                    break;
                                }
                            case "PropertyTitle":
                                {
                                    // A name with exactly one '-' is shown with its halves
                                    // swapped. For example "Temperature - Inlet" reads "Inlet
                                    // Temperature"; other names are shown as is.
                                    string[] Mes = P.Name.Split(new char[] { '-' });
                                    if (Mes.Length == 2)
                                    {
                                        T.text = Mes[1].Trim() + " " + Mes[0].Trim();
                                    }
                                    else
                                    {
                                        T.text = P.Name;
                                    }
                                    break;
                                }
                        }
                    }

                    Slider SLI = G.GetComponentInChildren<Slider>();
                    SLI.minValue = float.Parse(P.Min);
                    SLI.maxValue = float.Parse(P.Max);
                    SLI.value = 0;

                    SharedVariable SV = null;
                    // On the first pass the variable starts at "0" with the property's numeric
                    // range and a plain format.
                    if (First)
                    {
                        SV = gameObject.AddComponent<SharedVariable>();
                        SV.Minimum = float.Parse(P.Min);
                        SV.Maximum = float.Parse(P.Max);
                        SV.Value = "0";
                        SV.Format = "{0}";
                        SV.Name = A.Name + "." + P.Name;
                        P.Var = SV;
                        Variables.Add(SV);
                    }
                    else
                    {
                        // Later passes reuse the variable named "Asset.Property".
                        foreach (SharedVariable V2 in Variables)
                        {
                            if (V2.Name == A.Name + "." + P.Name)
                            {
                                SV = V2;
                                // The existing value is restored into the control. For enums,
                                // the option whose key is V2.Value is selected.
                                SLI.value = float.Parse(V2.Value);
                                break;
                            }
                        }
                    }

                    // SV is a local declared inside this block, so each row's listener captures
                    // its own variable.
                    SLI.onValueChanged.AddListener(delegate (float val) { ChangedSliderValue(val, SV); });

                }
                // Enumeration rows list the options as "label (key)", and ChangedDropdownValue
                // reads the key back out.
                if (P.Style == Asset.Property.StyleOption.enumeration)
                {
                    G = Instantiate(PropAdjust_Enum);
                    G.transform.SetParent(PropAdjust_Enum.transform.parent, false);
                    RT = PropAdjust_Enum.GetComponent<RectTransform>();
                    G.SetActive(true);
                    Text[] Texts = G.GetComponentsInChildren<Text>();
                    foreach (Text T in Texts)
                    {
                        switch (T.name)
                        {
                            case "AssetTitle":
                                {
                                    T.text = A.Name;
                                    break;
                                }
                            case "PropertyTitle":
                                {
                                    string[] Mes = P.Name.Split(new char[] { '-' });
                                    if (Mes.Length == 2)
                                    {
                                        T.text = Mes[1].Trim() + " " + Mes[0].Trim();
                                    }
                                    else
                                    {
                                        T.text = P.Name;
                                    }
                                    break;
                                }
                        }
                    }

                    List<string> Values = new List<string>();
                    Dropdown DD = G.GetComponentInChildren<Dropdown>();
                    DD.ClearOptions();
                    // For example "0=Off^1=On" lists "Off (0)" and "On (1)". Entries without '='
                    // are skipped.
                    string[] Opts = P.Options.Split(new char[] { '^' });
                    foreach (string Opt in Opts)
                    {
                        string[] Pairs = Opt.Split(new char[] { '=' });
                        if (Pairs.Length > 1)
                        {
                            Values.Add(Pairs[1] + " (" + Pairs[0] + ")");
                        }
                    }
                    DD.AddOptions(Values);
                    DD.value = 0;

                    SharedVariable SV = null;
                    // Enumeration variables also take their range from Min and Max, so these must
                    // parse as floats too.
                    if (First)
                    {
                        SV = gameObject.AddComponent<SharedVariable>();
                        SV.Minimum = float.Parse(P.Min);
                        SV.Maximum = float.Parse(P.Max);
                        SV.Value = "0";
                        SV.Format = "{0}";
                        SV.Name = A.Name + "." + P.Name;
                        P.Var = SV;
                        Variables.Add(SV);
                    }
                    else
                    {
                        foreach (SharedVariable V2 in Variables)
                        {
                            if (V2.Name == A.Name + "." + P.Name)
                            {
                                SV = V2;
                                // The option whose label ends in "(value)" is selected. For a
                                // stored "1" with the options above, that is "On (1)".
                                DD.value = Values.FindIndex(O => O.EndsWith("(" + V2.Value + ")"));
                                break;
                            }
                        }
                    }

                    // Selections write the recovered key into the row's own variable.
                    DD.onValueChanged.AddListener(delegate (int val) { ChangedDropdownValue(val, DD, SV); });
                }
                // Digital rows show two buttons labelled with the property's Min and Max texts.
                if (P.Style == Asset.Property.StyleOption.digital)
                {
                    G = Instantiate(PropAdjust_Digital);
                    G.transform.SetParent(PropAdjust_Digital.transform.parent, false);
                    RT = PropAdjust_Digital.GetComponent<RectTransform>();
                    G.SetActive(true);

                    SharedVariable SV = null;
                    if (First)
                    {
                        SV = gameObject.AddComponent<SharedVariable>();
                        // A digital variable always ranges from 0 to 1. The labels travel in
                        // Format, so Min "Closed" and Max "Open" give "|0|Closed|Open".
                        SV.Minimum = 0;
                        SV.Maximum = 1f;
                        SV.Value = "0";
                        SV.Format = "|0|" + P.Min + "|" + P.Max;
                        SV.Name = A.Name + "." + P.Name;
                        P.Var = SV;
                        Variables.Add(SV);
                    }
                    else
                    {
                        foreach (SharedVariable V2 in Variables)
                        {
                            if (V2.Name == A.Name + "." + P.Name)
                            {
                                SV = V2;
                                break;
                            }
                        }
                    }

                    Text[] Texts = G.GetComponentsInChildren<Text>();
                    foreach (Text T in Texts)
                    {
                        switch (T.name)
                        {
                            case "AssetTitle":
                                {
                                    T.text = A.Name;
                                    break;
                                }
                            case "PropertyTitle":
                                {
                                    string[] Mes = P.Name.Split(new char[] { '-' });
                                    if (Mes.Length == 2)
                                    {
                                        T.text = Mes[1].Trim() + " " + Mes[0].Trim();
                                    }
                                    else
                                    {
                                        T.text = P.Name;
                                    }
                                    break;
                                }
                            case "ZeroText":
                                {
                                    T.text = P.Min;
                                    break;
                                }
                            case "OneText":
                                {
                                    T.text = P.Max;
                                    break;
                                }
                        }
                    }

                    // The buttons are coloured for the stored state. When the value is "1", Zero
                    // is greyed and One is opaque white, and otherwise the template colours are
                    // kept.
                    Button[] DigitalBtns = G.GetComponentsInChildren<Button>();
                    foreach (Button B in DigitalBtns)
                    {
                        // The per-iteration copy keeps each listener tied to its own button.
                        // ChangedDigitalValue finds the sibling Zero and One buttons through its
                        // parent.
                        Button Bvx = B;
                        if (B.name == "Zero")
                        {
                            if (SV.Value == "1")
                            {
                                Image IM = B.gameObject.GetComponent<Image>();
                                IM.color = new Color(0.9f, 0.9f, 0.9f, 0.5f);
                            }
                            B.onClick.AddListener(delegate { ChangedDigitalValue(false, SV, Bvx.gameObject); });
                        }
                        if (B.name == "One")
                        {
                            if (SV.Value == "1")
                            {
                                Image IM = B.gameObject.GetComponent<Image>();
                                IM.color = new Color(1, 1, 1, 1);
                            }
                            B.onClick.AddListener(delegate { ChangedDigitalValue(true, SV, Bvx.gameObject); });
                        }
                    }
                }

                // DisplayButton starts a binding session and AddButton toggles the variable on the
                // part. Both are hidden when nothing is selected.
                Button[] Btns = G.GetComponentsInChildren<Button>();
                foreach (Button Btn in Btns)
                {
                    if (Btn.name == "DisplayButton")
                    {
                        if (ActiveSelection == null)
                        {
                            Btn.gameObject.SetActive(false);
                        }
                        else
                        {
                            int ID = P.ID;
                            int AssetID = A.ID;
                            Btn.onClick.AddListener(delegate { BindProperty(AssetID, ID); });
                        }
                    }
                    if (Btn.name == "AddButton")
                    {
                        if (ActiveSelection == null)
                        {
                            Btn.gameObject.SetActive(false);
                        }
                        else
                        {
                            int ID = P.ID;
                            int AssetID = A.ID;
                            Btn.onClick.AddListener(delegate { AddProperty(AssetID, ID,true); });
                        }
                    }
                }

                // A row is tinted green when its variable is on the selected part, or when its
                // asset is the part's bound asset.
                if (ActiveSelection != null)
                {
                    foreach (PartBinding PB in PartBindings)
                    {
                        if (PB.ModelPart == ActiveSelection)
                        {
                            foreach (SharedVariable SVR in PB.Properties)
                            {
                                if (P.Var == SVR)
                                {
                                    Image IM = G.GetComponent<Image>();
                                    IM.color = new Color(0.5f, 0.95f, 0.5f, 0.5f);
                                }
                            }
                            if (PB.BoundTo != null && PB.BoundTo == A)
                            {
                                Image IM = G.GetComponent<Image>();
                                IM.color = new Color(0.5f, 0.95f, 0.5f, 0.5f);
                            }

                        }
                    }
                }

                // Rows stack by the template's height. For example three rows of height 30 end
                // with Y at -90.
                RectTransform RT2 = G.GetComponent<RectTransform>();
                RT2.anchoredPosition = new Vector3(RT.anchoredPosition.x, Y, 0);
                Y -= RT.sizeDelta.y;
            }
        }

        // The scroll region's height is set to the total stacked height, 90 in that example.
        RectTransform RT3 = PropAdjust_Region.GetComponent<RectTransform>();
        RT3.sizeDelta = new Vector3(RT3.sizeDelta.x, Mathf.Abs(Y));

        // Newly created variables are registered with the interaction system and resynced.
        if (First)
        {

            InteractionSystem IS = DataCore.GetCore().GetComponent<InteractionSystem>();
            IS.UpdateList();
            InteractionSystem.Resync();
        }
        // On a creation pass, a First binding that is bound to an asset receives every variable of
        // Assets[0]. During the first call from FinishProcessingXML, PartBindings may still be
        // empty, because ProcessModel runs only after both halves finish.
        if (First)
        {
            foreach (PartBinding PB in PartBindings)
            {
                if (PB.First)
                {
                    foreach (Asset A in Assets)
                    {
                        if (PB.BoundTo == A)
                        {
                            foreach (Asset.Property P2 in Assets[0].Properties)
                            {
                                PB.Properties.Add(P2.Var);
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Adds a new instance of the effect chosen in the dropdown to the selected part. If the part
    /// already holds a conditional instance of that effect, the new one's condition steps to the
    /// next value of the same property. During a binding session the new instance is tied to the
    /// assigned property instead.
    /// </summary>
    public void AddNewInstance()
    {
        Debug.LogError("Adding New Effect Instance - " + BPanel_ScriptSelect.value);
        List<string> Values = new List<string>();
        foreach (ScriptedBehaviour SB in Behaviours)
        {
            Values.Add(SB.Name);
        }
        // Sorting the names the same way as LoadBPanel makes the dropdown index point at the right
        // name.
        Values.Sort();

        string TypeSelected = Values[BPanel_ScriptSelect.value];

        foreach (ScriptedBehaviour SB in Behaviours)
        {
            if (SB.Name == TypeSelected)
            {
                foreach (PartBinding PB in PartBindings)
                {
                    if (PB.ModelPart == ActiveSelection)
                    {
                        string EnabledValue = "1";
                        // Every existing instance of the effect is visited, so the last
                        // conditional one decides the stepped value.
                        foreach (ScriptedBehaviour SB2 in PB.Behavours)
                        {
                            if (SB2.XML == SB.XML && SB2.Enabled != string.Empty)
                            {
                                // The next value is found in the list of options for the property.
                                // Digital properties cycle "1", "0". Enumerations cycle through
                                // their keys, taking the first number of a range.
                                if (SB2.Enabled[0] == '[')
                                {
                                    string Value = "1";
                                    Debug.LogError("Need to load a pre-existing binding in here so we can increment it!");

                                    // The brackets are removed. "[!12]" starts from "0", and
                                    // "[12|v]" starts from v.
                                    string Inner = SB2.Enabled.Substring(1, SB2.Enabled.Length - 2);
                                    if (Inner[0] == '!')
                                    {
                                        Inner = Inner.Substring(1);
                                        Value = "0";
                                    }
                                    string[] Ops = Inner.Split(new char[] { '|' });
                                    if (Ops.Length > 1)
                                    {
                                        Value = Ops[1];
                                    }

                                    // The first '|' field must be a numeric property id, or
                                    // int.Parse throws.
                                    int PID = int.Parse(Ops[0]);
                                    List<string> Options = new List<string>();
                                    foreach (Asset A in Assets)
                                    {
                                        foreach (Asset.Property P in A.Properties)
                                        {
                                            if (P.ID == PID)
                                            {
                                                if(P.Style == Asset.Property.StyleOption.digital)
                                                {
                                                    Options.Add("1");
                                                    Options.Add("0");
                                                }
                                                if (P.Style == Asset.Property.StyleOption.enumeration)
                                                {
                                                    string[] BOps = P.Options.Split(new char[] { '^' });
                                                    foreach (string BOpt in BOps)
                                                    {
                                                        string[] O = BOpt.Split(new char[] { '=' });
                                                        if (O.Length > 1)
                                                        {
                                                            string[] Rng = O[0].Split(new char[] { '-' });
                                                            Options.Add(Rng[0]);
                                                        }
                                                    }
                                                }

                                                int CPos = -1;
                                                for (int i = 0; i < Options.Count; i++)
                                                {
                                                    if (Options[i] == Value)
                                                    {
                                                        CPos = i;
                                                        break;
                                                    }
                                                }

                                                // The step goes to the next option and wraps to the
                                                // first. For example "[12|1]" on
                                                // "0=Off^1=On^2=Fault" becomes "[12|2]", "[12|2]"
                                                // becomes "[12|0]", and digital "[12]" becomes
                                                // "[12|0]". A value not found in the list gives
                                                // index 0, the first option.
                                                CPos += 1;
                                                if (CPos >= Options.Count)
                                                {
                                                    CPos = 0;
                                                }
                                                Value = Options[CPos];

                                                EnabledValue = "[" + PID.ToString() + "|" + Value + "]";
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // An existing unconditional instance of the effect blocks
                                    // adding another one.
                                    Debug.LogError("Can't add a new instance of an effect unless it's enabled conditionally!");
                                    return;
                                }
                            }
                        }

                        // The new instance copies the template's full property data and defaults,
                        // and gets a fresh UID.
                        ScriptedBehaviour NewSB = new ScriptedBehaviour();
                        NewSB.XML = SB.XML;
                        NewSB.Enabled = EnabledValue;
                        NewSB.UID = MaxUID;
                        MaxUID += 1;

                        foreach (ScriptedBehaviour.Property P in SB.Properties)
                        {
                            ScriptedBehaviour.Property NewP = new ScriptedBehaviour.Property();
                            NewP.Kind = P.Kind;
                            NewP.Name = P.Name;
                            NewP.Node = P.Node;
                            NewP.Options = P.Options;
                            NewP.Value = P.Value;

                            NewSB.Properties.Add(NewP);
                        }


                        // During a session the new instance is tied to the assigned property, and
                        // its variable is put on the part if missing.
                        if (AssigningProp != null)
                        {
                            // A digital assignment makes the effect run while the property is "1".
                            // A stepped condition found above takes precedence.
                            if (AssigningProp.Style == Asset.Property.StyleOption.digital)
                            {
                                NewSB.Enabled = "[" + AssigningProp.ID + "]";
                                if (EnabledValue != "1")
                                {
                                    NewSB.Enabled = EnabledValue;
                                }
                                if (!PB.Properties.Contains(AssigningProp.Var))
                                {
                                    PB.Properties.Add(AssigningProp.Var);
                                }
                            }
                            // An enumeration assignment conditions the effect on the first
                            // option's key, or on the stepped condition when there is one.
                            if (AssigningProp.Style == Asset.Property.StyleOption.enumeration)
                            {
                                string NextValue = string.Empty;
                                // For example "0=Off^1=On" gives "[id|0]", and a first entry
                                // "1-3=Running" gives "[id|1]".
                                string[] BOps = AssigningProp.Options.Split(new char[] { '^' });
                                if (BOps.Length > 0)
                                {
                                    string[] O = BOps[0].Split(new char[] { '=' });
                                    string[] Rng = O[0].Split(new char[] { '-' });
                                    NextValue = Rng[0];

                                    NewSB.Enabled = "[" + AssigningProp.ID + "|" + NextValue + "]";
                                    if (EnabledValue != "1")
                                    {
                                        NewSB.Enabled = EnabledValue;
                                    }
                                    if (!PB.Properties.Contains(AssigningProp.Var))
                                    {
                                        PB.Properties.Add(AssigningProp.Var);
                                    }
                                }

                            }
                            // For an analogue assignment every value-kind property of the new
                            // instance is bound to the assigned id.
                            if (AssigningProp.Style == Asset.Property.StyleOption.analogue)
                            {
                                foreach (ScriptedBehaviour.Property P in SB.Properties)
                                {
                                    if (P.Kind == ScriptedBehaviour.Property.Kinds.value)
                                    {
                                        foreach (ScriptedBehaviour.Property NewP in NewSB.Properties)
                                        {
                                            if (NewP.Node == P.Node)
                                            {
                                                NewP.BoundTo = AssigningProp.ID.ToString();
                                                NewP.Value = "[" + AssigningProp.ID + "]";
                                            }
                                        }
                                    }
                                }
                            }
                        }


                        // The new instance is added without an Apply, so it takes effect at the
                        // next re-apply.
                        PB.Behavours.Add(NewSB);
                    }
                }
            }
        }

        // The panel is rebuilt to show the new card.
        LoadBPanel();
    }

    /// <summary>
    /// Builds the fixed catalogue of eleven effects. Each XML string is the type name Apply
    /// instantiates, and each Node is matched, regardless of case, to a public field or property of
    /// that type. The Value strings are the defaults that new instances copy.
    /// </summary>
    private void InitScriptedBehaviours()
    {
        ScriptedBehaviour SB = new ScriptedBehaviour();
        SB.Name = "Spin";
        // "DynamicSpin" is both the saved element name and the type name passed to Type.GetType.
        SB.XML = "DynamicSpin";

        ScriptedBehaviour.Property SBP1 = new ScriptedBehaviour.Property();
        SBP1.Name = "Spin Speed (Rev / Min)";
        // Nodes become saved attribute names, so changing one stops existing saves from filling
        // that member.
        SBP1.Node = "speed";
        SBP1.Kind = ScriptedBehaviour.Property.Kinds.value;
        SBP1.Value = "5";
        SBP1.Options = string.Empty;

        SB.Properties.Add(SBP1);

        SBP1 = new ScriptedBehaviour.Property();
        SBP1.Name = "Axis";
        SBP1.Node = "axis";
        SBP1.Kind = ScriptedBehaviour.Property.Kinds.vector3;
        // Vector defaults use the "x,y,z" form that the vector editors split.
        SBP1.Value = "0,0,1";
        SBP1.Options = string.Empty;

        SB.Properties.Add(SBP1);

        SBP1 = new ScriptedBehaviour.Property();
        SBP1.Name = "Inverted";
        SBP1.Node = "invert";
        SBP1.Kind = ScriptedBehaviour.Property.Kinds.boolean;
        // Boolean defaults use "1" and "0", the values ChangedScriptBoolean writes.
        SBP1.Value = "0";
        SBP1.Options = string.Empty;

        SB.Properties.Add(SBP1);

        Behaviours.Add(SB);

        SB = new ScriptedBehaviour();
        SB.Name = "Pivot";
        SB.XML = "DynamicPivot";

        SBP1 = new ScriptedBehaviour.Property();
        SBP1.Name = "Amount (Degrees)";
        SBP1.Node = "amount";
        SBP1.Kind = ScriptedBehaviour.Property.Kinds.value;
        SBP1.Value = "0";
        SBP1.Options = string.Empty;

        SB.Properties.Add(SBP1);

        SBP1 = new ScriptedBehaviour.Property();
        SBP1.Name = "Axis";
        SBP1.Node = "axis";
        SBP1.Kind = ScriptedBehaviour.Property.Kinds.vector3;
        SBP1.Value = "0,0,1";
        SBP1.Options = string.Empty;

        SB.Properties.Add(SBP1);

        SBP1 = new ScriptedBehaviour.Property();
        SBP1.Name = "Inverted";
        SBP1.Node = "invert";
        SBP1.Kind = ScriptedBehaviour.Property.Kinds.boolean;
        SBP1.Value = "0";
        SBP1.Options = string.Empty;

        SB.Properties.Add(SBP1);

        Behaviours.Add(SB);

        SB = new ScriptedBehaviour();
        SB.Name = "Light Up";
        SB.XML = "DynamicLightup";

        SBP1 = new ScriptedBehaviour.Property();
        SBP1.Name = "Colour";
        SBP1.Node = "colour";
        // Colour defaults use the four-part "r,g,b,a" form.
        SBP1.Kind = ScriptedBehaviour.Property.Kinds.colour;
        SBP1.Value = "1,0,0,1";
        SBP1.Options = string.Empty;

        SB.Properties.Add(SBP1);

        SBP1 = new ScriptedBehaviour.Property();
        SBP1.Name = "Flash Rate (flashes/sec)";
        // This node is mixed-case. Apply matches it regardless of case, but saved attributes keep
        // the exact spelling.
        SBP1.Node = "FlashRate";
        SBP1.Kind = ScriptedBehaviour.Property.Kinds.value;
        SBP1.Value = "2";
        SBP1.Options = string.Empty;

        SB.Properties.Add(SBP1);

        Behaviours.Add(SB);

        SB = new ScriptedBehaviour();
        SB.Name = "Tint";
        SB.XML = "DynamicTint";

        SBP1 = new ScriptedBehaviour.Property();
        SBP1.Name = "Colour A";
        SBP1.Node = "coloura";
        SBP1.Kind = ScriptedBehaviour.Property.Kinds.colour;
        SBP1.Value = "0.75,1,0.75,1";
        SBP1.Options = string.Empty;

        SB.Properties.Add(SBP1);

        SBP1 = new ScriptedBehaviour.Property();
        SBP1.Name = "Colour B";
        SBP1.Node = "colourb";
        SBP1.Kind = ScriptedBehaviour.Property.Kinds.colour;
        SBP1.Value = "1,0.75,0.75,1";
        SBP1.Options = string.Empty;

        SB.Properties.Add(SBP1);

        SBP1 = new ScriptedBehaviour.Property();
        SBP1.Name = "Flash Rate (flashes/sec)";
        SBP1.Node = "FlashRate";
        SBP1.Kind = ScriptedBehaviour.Property.Kinds.value;
        SBP1.Value = "0";
        SBP1.Options = string.Empty;

        SB.Properties.Add(SBP1);

        Behaviours.Add(SB);

        // With no properties, this effect's card holds only its delete button.
        SB = new ScriptedBehaviour();
        SB.Name = "Invisible";
        SB.XML = "DynamicVisibility";

        Behaviours.Add(SB);

        SB = new ScriptedBehaviour();
        SB.Name = "Add Text";
        SB.XML = "DynamicText";

        SBP1 = new ScriptedBehaviour.Property();
        SBP1.Name = "Text";
        SBP1.Node = "text";
        SBP1.Kind = ScriptedBehaviour.Property.Kinds.value;
        // An empty default makes the text input start blank.
        SBP1.Value = string.Empty;
        SBP1.Options = string.Empty;

        SB.Properties.Add(SBP1);

        SBP1 = new ScriptedBehaviour.Property();
        SBP1.Name = "Offset";
        SBP1.Node = "offset";
        SBP1.Kind = ScriptedBehaviour.Property.Kinds.vector3;
        SBP1.Value = "0,2,0";
        SBP1.Options = string.Empty;

        SB.Properties.Add(SBP1);

        SBP1 = new ScriptedBehaviour.Property();
        SBP1.Name = "Size";
        SBP1.Node = "size";
        SBP1.Kind = ScriptedBehaviour.Property.Kinds.vector3;
        SBP1.Value = "1,1,1";
        SBP1.Options = string.Empty;

        SB.Properties.Add(SBP1);

        SBP1 = new ScriptedBehaviour.Property();
        SBP1.Name = "Text Colour";
        SBP1.Node = "color";
        SBP1.Kind = ScriptedBehaviour.Property.Kinds.colour;
        SBP1.Value = "0,0,0,0.8";
        SBP1.Options = string.Empty;

        SB.Properties.Add(SBP1);

        Behaviours.Add(SB);

        SB = new ScriptedBehaviour();
        SB.Name = "Vibrate (Rotation)";
        SB.XML = "DynamicVibrate";

        SBP1 = new ScriptedBehaviour.Property();
        SBP1.Name = "Magnitude";
        // "amount" and "speed" repeat across several effects. Each instance's values are stored
        // per instance, so the effects share nothing through them.
        SBP1.Node = "amount";
        SBP1.Kind = ScriptedBehaviour.Property.Kinds.value;
        SBP1.Value = "5";
        SBP1.Options = string.Empty;

        SB.Properties.Add(SBP1);

        SBP1 = new ScriptedBehaviour.Property();
        SBP1.Name = "Speed (Reps / Min)";
        SBP1.Node = "speed";
        SBP1.Kind = ScriptedBehaviour.Property.Kinds.value;
        SBP1.Value = "5";
        SBP1.Options = string.Empty;

        SB.Properties.Add(SBP1);

        SBP1 = new ScriptedBehaviour.Property();
        SBP1.Name = "Max Speed (Reps / Min)";
        SBP1.Node = "maxspeed";
        SBP1.Kind = ScriptedBehaviour.Property.Kinds.value;
        SBP1.Value = "10";
        SBP1.Options = string.Empty;


        SB.Properties.Add(SBP1);

        SBP1 = new ScriptedBehaviour.Property();
        SBP1.Name = "Axis";
        SBP1.Node = "axis";
        SBP1.Kind = ScriptedBehaviour.Property.Kinds.vector3;
        SBP1.Value = "0,0,1";
        SBP1.Options = string.Empty;

        SB.Properties.Add(SBP1);

        Behaviours.Add(SB);

        SB = new ScriptedBehaviour();
        SB.Name = "Vibrate (Position)";
        SB.XML = "DynamicVibratePos";

        SBP1 = new ScriptedBehaviour.Property();
        SBP1.Name = "Magnitude";
        SBP1.Node = "amount";
        SBP1.Kind = ScriptedBehaviour.Property.Kinds.value;
        SBP1.Value = "5";
        SBP1.Options = string.Empty;

        SB.Properties.Add(SBP1);

        SBP1 = new ScriptedBehaviour.Property();
        SBP1.Name = "Speed (Reps / Min)";
        SBP1.Node = "speed";
        SBP1.Kind = ScriptedBehaviour.Property.Kinds.value;
        SBP1.Value = "5";
        SBP1.Options = string.Empty;

        SB.Properties.Add(SBP1);

        SBP1 = new ScriptedBehaviour.Property();
        SBP1.Name = "Max Speed (Reps / Min)";
        SBP1.Node = "maxspeed";
        SBP1.Kind = ScriptedBehaviour.Property.Kinds.value;
        SBP1.Value = "10";
        SBP1.Options = string.Empty;


        SB.Properties.Add(SBP1);

        SBP1 = new ScriptedBehaviour.Property();
        SBP1.Name = "Axis";
        SBP1.Node = "axis";
        SBP1.Kind = ScriptedBehaviour.Property.Kinds.vector3;
        SBP1.Value = "0,0,1";
        SBP1.Options = string.Empty;

        SB.Properties.Add(SBP1);

        Behaviours.Add(SB);

        SB = new ScriptedBehaviour();
        // The single value property lets an analogue binding drive this effect through its Link
        // button.
        SB.Name = "Animate (Analogue)";
        SB.XML = "DynamicAnimate";

        SBP1 = new ScriptedBehaviour.Property();
        SBP1.Name = "Percentage";
        SBP1.Node = "amount";
        SBP1.Kind = ScriptedBehaviour.Property.Kinds.value;
        SBP1.Value = "100";
        SBP1.Options = string.Empty;

        SB.Properties.Add(SBP1);

        Behaviours.Add(SB);

        SB = new ScriptedBehaviour();
        SB.Name = "Animate (Loop)";
        SB.XML = "DynamicAnimateLoop";

        SBP1 = new ScriptedBehaviour.Property();
        SBP1.Name = "Percentage";
        // The label says "Percentage", but the value is stored and matched under the node "speed".
        SBP1.Node = "speed";
        SBP1.Kind = ScriptedBehaviour.Property.Kinds.value;
        SBP1.Value = "100";
        SBP1.Options = string.Empty;

        SB.Properties.Add(SBP1);

        SBP1 = new ScriptedBehaviour.Property();
        SBP1.Name = "Max Speed";
        SBP1.Node = "maxspeed";
        SBP1.Kind = ScriptedBehaviour.Property.Kinds.value;
        SBP1.Value = "1";
        SBP1.Options = string.Empty;

        SB.Properties.Add(SBP1);

        Behaviours.Add(SB);

        SB = new ScriptedBehaviour();
        SB.Name = "Animate (One Shot)";
        SB.XML = "DynamicAnimateOneShot";

        SBP1 = new ScriptedBehaviour.Property();
        SBP1.Name = "Speed";
        // Here the "Speed" label is stored under the node "maxspeed".
        SBP1.Node = "maxspeed";
        SBP1.Kind = ScriptedBehaviour.Property.Kinds.value;
        SBP1.Value = "1";
        SBP1.Options = string.Empty;

        SB.Properties.Add(SBP1);

        Behaviours.Add(SB);
    }

}
