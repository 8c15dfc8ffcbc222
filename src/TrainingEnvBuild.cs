/*
 * Turns XML object records and binding instructions into configured objects in a Unity training
 * scene. LoadObjectDetails parses one record: it reads the position, rotation and scale into the
 * Location, Facing and Scaling fields and groups texture details by skin id in TextureList. If the
 * record lacks a model or a location, it drops the front entry of ObjectsPresent. ApplyBinding
 * finds an already created object in Created, walks to a sub-object, attaches or rewrites its
 * Identity, links Location relationships and fills SharedVariable components from the bound
 * asset's properties. Values starting with '@' are also handed to DSS. AddBaseCollider and its
 * helpers fit a kinematic box collider around the renderers that belong to an object and not to a
 * nested identity.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml;
using UnityEngine;

/// <summary>
/// The purpose of this class is to build a training 3D environment from ARDI objects and their collected component data
/// It will update the scene when properties of the ARDI objects change
/// </summary>
public partial class TrainingEnvBuild : MonoBehaviour
{
    /// <summary>
    /// Load the dataset from an already cached xml file
    /// </summary>
    private void LoadObjectDetails(string S)
    {
        XmlDocument Ts = new XmlDocument();
        // Any exception inside this block, such as a missing id or properties element or a number
        // that will not parse, is only logged. Fields assigned before the failure keep their new
        // values, so Location can be updated while Facing and Scaling are not.
        try
        {
            Debug.Log("Loading Details...");

            Ts.LoadXml(S);

            // Both strings start empty, and both must be filled by the property scan for the
            // record to count as loadable at the final check.
            string LocStr = string.Empty;
            string ModelNum = string.Empty;

            // LoadingDoc is assigned before any element lookup, so it holds this document even
            // when the parsing below throws.
            LoadingDoc = Ts;
            // Only the first id element is read. If there is none, reading its text fails and the
            // outer catch logs the error.
            XmlNodeList NL = Ts.GetElementsByTagName("id");
            string OE = NL[0].InnerText;
            NL = Ts.GetElementsByTagName("properties");
            // Only the direct children of the first properties element are scanned, and each is
            // classified by its type attribute.
            foreach (XmlNode n in NL[0].ChildNodes)
            {
                // Children without a type attribute are ignored.
                XmlNode atype = n.Attributes.GetNamedItem("type");
                if (atype != null)
                {
                    if (atype.Value == "LOCATION")
                    {
                        LocStr = n.InnerText;
                        Debug.Log("Found Location: " + LocStr);
                        // A detailed location has three '|' segments: position, then scale, then
                        // rotation. For "1.5,2,3|2,2,2|0,0,0,1", Location becomes (1.5,2,3),
                        // Scaling becomes (2,2,2) and Facing becomes (0,0,0,1). Segments after the
                        // third are ignored.
                        string[] LocParts = LocStr.Split('|');
                        if (LocParts.Length > 2)
                        {
                            Debug.Log("Detailed Location Found: " + LocStr);
                            string fStr = LocParts[0];
                            string sStr = LocParts[1];
                            string tStr = LocParts[2];

                            string[] PartVals = fStr.Split(',');
                            // InvariantCulture makes '.' the decimal point whatever the machine's
                            // locale, so "1.5" parses the same everywhere.
                            Location = new Vector3(float.Parse(PartVals[0], CultureInfo.InvariantCulture), float.Parse(PartVals[1], CultureInfo.InvariantCulture), float.Parse(PartVals[2], CultureInfo.InvariantCulture));
                            PartVals = tStr.Split(',');
                            // The four values are taken as x, y, z, w in that order and are used
                            // as given, without normalising.
                            Facing = new Quaternion(float.Parse(PartVals[0], CultureInfo.InvariantCulture), float.Parse(PartVals[1], CultureInfo.InvariantCulture), float.Parse(PartVals[2], CultureInfo.InvariantCulture), float.Parse(PartVals[3], CultureInfo.InvariantCulture));
                            PartVals = sStr.Split(',');
                            Scaling = new Vector3(float.Parse(PartVals[0], CultureInfo.InvariantCulture), float.Parse(PartVals[1], CultureInfo.InvariantCulture), float.Parse(PartVals[2], CultureInfo.InvariantCulture));
                        }
                        else
                        {

                            // A plain location is read as "x,y". Any third value is ignored, and z
                            // is always set to 0.
                            string[] LocVals = LocStr.Split(',');
                            if (LocVals.Length < 2)
                            {
                                Debug.Log("Invalid Location " + LocStr);
                                Location = new Vector3(0.0f, 0.0f, 0.0f);
                                // LocStr is rewritten so that it is no longer empty. An empty or
                                // single-value LOCATION therefore still passes the final check,
                                // and the object is placed at the origin.
                                LocStr = "0,0,0";
                            }
                            else
                            {
                                // This bit here truncates the incoming co-ordinates
                                if (LocVals[0].Length > 5)
                                {
                                    // Only the first five characters are kept, including any sign
                                    // and decimal point. For example, "123.456789" becomes "123.4"
                                    // and "-0.123456" becomes "-0.12".
                                    LocVals[0] = LocVals[0].Substring(0, 5);
                                }
                                if (LocVals[1].Length > 5)
                                {
                                    LocVals[1] = LocVals[1].Substring(0, 5);
                                }

							    Location = new Vector3(float.Parse(LocVals[0], CultureInfo.InvariantCulture), float.Parse(LocVals[1], CultureInfo.InvariantCulture), 0.0f);
                            }
                            // Clear To Default
                            Facing = Quaternion.identity;
                            // A plain location carries no rotation or scale, so these fields are
                            // reset and values left over from an earlier record do not carry over.
                            Scaling = new Vector3(1.0f, 1.0f, 1.0f);
                        }

                    }
                    if (atype.Value == "MODEL")
                    {
                        // A skin id of 0 means no texture detail is recorded. An unparsable skinid
                        // is ignored and leaves the previous value in place.
                        int texId = 0;
                        TextureDetail TD = new TextureDetail();
                        // Each MODEL property builds its own TextureDetail from its modelid,
                        // skinid and colour children. The order of the children does not matter.
                        foreach (XmlNode m in n)
                        {
                            if (m.Name == "modelid")
                            {
                                // If several modelid children exist, the last one wins. Only
                                // whether the value is empty matters at the final check.
                                ModelNum = m.InnerText;
                                Debug.Log("Got A Model ID!");
                            }

                            if (m.Name == "skinid")
                            {
                                try
                                {
                                    texId = int.Parse(m.InnerText);
                                }
                                catch
                                {
                                }
                            }
                            if (m.Name == "colour")
                            {
                                try
                                {
                                    // The first character of the text is dropped and the rest is
                                    // upper-cased before conversion. If anything fails, the detail
                                    // keeps its default colour.
                                    TD.Colour = HexToRGB(m.InnerText.Substring(1).ToUpper());
                                }
                                catch
                                {
                                }
                            }
                        }
                        // Details are grouped by skin id, so two records that both use skin 7 each
                        // append one entry to the list under key 7.
                        if (texId != 0)
                        {                        
                            if (TextureList.ContainsKey(texId))
                            {
                                TextureList[texId].Add(TD);
                            }
                            else
                            {
                                TextureList.Add(texId, new List<TextureDetail>());
                                TextureList[texId].Add(TD);
                            }
                        }
                    }
                }
            }
            // Loading goes ahead only when both a model id and a location were found. Otherwise
            // the front entry of ObjectsPresent is removed, which ties this record to index 0 of
            // that list.
            if (ModelNum != string.Empty && LocStr != string.Empty)
            {
                Debug.Log("Loading Object Model # " + ModelNum + " For Object " + OE);
            }
            else
            {
                ObjectsPresent.RemoveAt(0);
            }
        }
        catch (Exception e)
        {
        	// Only the message is logged. The exception is not rethrown, so callers cannot tell
        	// that the load failed.
        	Debug.LogError(e.Message);
        }
    }

    /// <summary>
    /// Returns the nearest ancestor that carries an Identity, or null if there is none. On the
    /// first call the object itself is not checked. For root(Identity) &gt; a &gt; b, FindParent(b)
    /// checks a, then root, and returns root.
    /// </summary>
    private GameObject FindParent(GameObject G, bool first = true)
    {
        if (!first)
        {
            Identity id = G.GetComponent<Identity>();
            if (id != null)
            {
                return G;
            }
        }
        if (G.transform.parent != null)
        {
            return FindParent(G.transform.parent.gameObject, false);
        }
    return null;
    }
    /// <summary>
    /// Returns the outermost Identity on the object or its ancestors. Each match found further up
    /// overwrites the previous one, so for root(I1) &gt; mid(I2) &gt; G(I3) the result is I1. If no
    /// ancestor has an Identity, G's own Identity (or null) is returned.
    /// </summary>
    public static Identity GetContainingObjectIdentity(GameObject G)
    {
        Identity id = G.GetComponent<Identity>();

        Transform t = G.transform.parent;
        while (t != null)
        {
            Identity cid = t.gameObject.GetComponent<Identity>();
            if (cid != null)
            {
                id = cid;
            }
            t = t.parent; 
        }
    
        return id;
    }

    /// <summary>
    /// Searches depth-first for a renderer that belongs to no identity. An object that has a
    /// MeshRenderer decides the answer for its whole subtree, and its children are not visited.
    /// Objects on UnfadedLayer, or carrying an Identity, answer false.
    /// </summary>
    private bool FindMemberMeshRenderer(GameObject G)
    {
        MeshRenderer MR = G.GetComponent<MeshRenderer>();
        if (MR)
        {
            Identity Id = G.GetComponent<Identity>();
            // Should not re-code anything for object which already contains an identity
            if (G.layer == UnfadedLayer)
            {
                return false;
            }
            if (Id == null)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        foreach (Transform T in G.transform)
        {
            if (FindMemberMeshRenderer(T.gameObject))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The object's own renderer counts whatever its layer or Identity. Its children must pass the
    /// stricter FindMemberMeshRenderer test.
    /// </summary>
    private bool HasValidMeshRenderers(GameObject G)
    {
        MeshRenderer MR = G.GetComponent<MeshRenderer>();
        if (MR)
        {
            return true;
        }
        foreach (Transform T in G.transform)
        {
            if (FindMemberMeshRenderer(T.gameObject))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Fits one BoxCollider around the renderers that belong to G and not to nested identities.
    /// </summary>
    private void AddBaseCollider(GameObject G)
    {
        Collider C = G.GetComponent<Collider>();
        if (C != null)
        {
            // Returning when any collider exists makes repeated calls harmless, because the second
            // call finds the BoxCollider added by the first.
            return;
        }
        if (HasValidMeshRenderers(G))
        {
            // Renderer bounds are world-aligned boxes. Zeroing the rotation while measuring lines
            // them up with G's local axes, and the rotation saved here is restored after the
            // collider is added.
            Quaternion Or = G.transform.rotation;
            // First reset the rotation of the asset so that we can encompass our valid meshrenderers properly
            G.transform.rotation = Quaternion.identity;

            List<GameObject> Members = new List<GameObject>();
            StringBuilder B = new StringBuilder("Preparing " + G.name + "...\r\n");

// Get all of our contained objects inside the G
            Bounds OBounds;
            MeshRenderer MR = G.GetComponent<MeshRenderer>();
            if (MR != null)
            {
                // The box starts from G's own renderer if it has one. Otherwise it is a zero-size
                // box at G's pivot, which the first qualifying child replaces.
                OBounds = new Bounds(MR.bounds.center, MR.bounds.size);
            }
            else
            {
                OBounds = new Bounds(G.transform.position, Vector3.zero);
            }
            
            // Members is used as a stack, so the hierarchy is walked depth-first without
            // recursion.
            foreach (Transform T in G.transform)
            {
                Members.Add(T.gameObject);
            }
            int i = 0;
            while (Members.Count > 0)
            {
                GameObject CG = Members[Members.Count - 1];
                Members.RemoveAt(Members.Count - 1);
                // If we're on to another object, then don't count it
                Identity CId = CG.GetComponent<Identity>();
                if (CId != null)
                {
                    if (CId.Redirect == null)
                    {                   
                        // Skipping here also skips the whole subtree, because children are pushed
                        // only further down. An object with its own Identity is left out unless
                        // that Identity has a Redirect set.
                        continue;
                    }
                }
                if (CG.layer == UnfadedLayer)
                {
                    // Objects on UnfadedLayer are excluded together with everything beneath them.
                    continue;
                }
                MR = CG.GetComponent<MeshRenderer>();
                // Zero-size renderers would pull the box toward their position without adding
                // volume, so they are left out; their children are still walked.
                if (MR != null && MR.bounds.size.sqrMagnitude != 0)
                {
                    // A zero-width box is replaced instead of extended, so it does not stretch
                    // back to G's pivot. With the pivot at the origin and a child mesh centred at
                    // (5,0,0) with size 1, the box is centred at (5,0,0) with size 1. Only the x
                    // size is tested.
                    if (OBounds.size.x == 0)
                    {
                        OBounds = new Bounds(MR.bounds.center, MR.bounds.size);
                    }
                    else
                    {
                        OBounds.Encapsulate(MR.bounds);
                    }
                    B.Append("  Encapsulating " + CG.name + " @ " + MR.bounds + "\r\n");
                    i += 1;
                }
                foreach (Transform CT in CG.transform)
                {
                    Members.Add(CT.gameObject);
                }
            }
            BoxCollider BC = G.AddComponent<BoxCollider>();
            // World size and centre are converted into G's local space, which divides out its
            // scale. With rotation zeroed, a world size of (4,2,2) on an object scaled (2,2,2)
            // gives a local size of (2,1,1).
            BC.size = G.transform.InverseTransformVector(OBounds.size);
            BC.center = G.transform.InverseTransformPoint(OBounds.center);
            var RB = G.AddComponent<Rigidbody>();
            // A kinematic body is not moved by gravity or collisions. It only carries the
            // collider.
            RB.isKinematic = true;
            G.transform.rotation = Or;
        }
    }

    /// <summary>
    /// Applies one binding instruction. It locates the asset object, follows the sub-component
    /// path, and gives that target an identity and shared variables taken from the bound asset.
    /// </summary>
    private void ApplyBinding(BindingInstructions BI)
    {
        // This, becasue we have a time lag we can't rely upon the item having already been loaded into the training env
        GameObject dObj = null;
        // The first entry in Created with a matching ID wins. Later entries with the same ID are
        // never reached here.
        foreach (ObjectIndex OI in Created)
        {
            if (OI.ID == BI.AssetID)
            {
                dObj = OI.G;
                break;
            }
        }
        if (dObj == null)
        {
            Debug.LogWarning("Bound Object Unavailable");
            // The instruction is dropped here with only a warning. This method does not retry it.
            return;
        }
        GameObject target = dObj;
        List<Identity> pIds = new List<Identity>();

        // An empty SubComponent splits to a single empty entry, so the target stays the asset
        // root. "Body/Door" gives two entries, which FollowPath walks from index 0.
        string[] H = BI.SubComponent.Split('/');

        if ((H.Length > 1) || (H[0] != string.Empty))
        {
            target = FollowPath(dObj, 0, ref H);
        }

                if (target == null)
                {
                    Debug.LogWarning("Unable To Find Bound Object " + BI.SubComponent + " On Asset " + BI.AssetID + " / " + dObj.name);
                    return;
                }
                // The bound asset is looked up in Assets first. Failing that, any created object
                // with that ID supplies a minimal detail carrying only its ID and Identity name.
                // If neither exists, the method returns silently.
                BindingAssetDetail ToBind = null;
                foreach (BindingAssetDetail ST in Assets)
                {
                    if (ST.ID == BI.BoundTo)
                    {
                        ToBind = ST;
                        break;
                    }
                }
                bool created = false;

                if (ToBind == null)
                {
                    GameObject cObj = null;
                    foreach (ObjectIndex OI in Created)
                    {
                        if (OI.ID == BI.BoundTo)
                        {
                            cObj = OI.G;
                            break;
                        }
                    }
                    if (cObj == null)
                    {
                        return;
                    }
                    created = true;
                    ToBind = new BindingAssetDetail();
                    ToBind.ID = BI.BoundTo;
                    ToBind.Name = cObj.GetComponent<Identity>().Name;
                }
                if (BI.BoundTo == BI.AssetID)
                {
                    created = true;
                }
                Identity tId = target.GetComponent<Identity>();
                // An instruction that binds to an asset but lists no properties is switched to
                // copying the identity. This changes BI itself, so later uses of the same
                // instruction see CopyIdentity set.
                if (BI.BoundTo != 0 && BI.BP == null)
                {
                    BI.CopyIdentity = true;
                }
                if (BI.CopyIdentity)
                {
                    if (tId != null)
                    {
                        if (ToBind != null)
                        {
                            // The target's existing Identity is taken over by the bound asset and
                            // marked non-searchable and secondary. It becomes primary again if it
                            // sits directly under Environment or already had the asset's name.
                            string PreRenameName = tId.Name;
                            tId.Name = ToBind.Name;
                            tId.ARDIID = BI.BoundTo;
                            tId.Searchable = false;
                            tId.Secondary = true;

                            tId.ARDIID = ToBind.ID;

                            if (tId.gameObject.transform.parent == Environment.transform || ToBind.Name == PreRenameName)
                            {
                                tId.Name = ToBind.Name;
                                tId.Secondary = false;
                            }

                            if (dObj != target)
                            {
                                // When the target is a sub-object of the asset, the two are linked
                                // by a "Location" relationship.
                                RelatedTo.DefineRelationship("Location", dObj, target);
                            }
                            

                            FocusOn F = tId.gameObject.GetComponent<FocusOn>();
                            // FocusOn and ShowDashboard are added together, only when FocusOn is
                            // absent, so rebinding the same object does not stack them.
                            if (F == null)
                            {
                                F = tId.gameObject.AddComponent<FocusOn>();
                                F.Name = "Focus";
                                var d = tId.gameObject.AddComponent<ShowDashboard>();
                                d.ItemID = tId.ARDIID.ToString();
                                d.Name = "Show Dashboard";
                            }            

                            ObjectIndex OI = new ObjectIndex(ToBind.ID, tId.gameObject);
                            // Registering under the bound asset's ID lets later instructions that
                            // refer to that ID find this object in Created.
                            Created.Add(OI);
                        }
                    }
                    else
                    {
                        // A target with no Identity gets a new one, which starts as searchable and
                        // secondary under the bound asset's name and ID.
                        tId = target.AddComponent<Identity>();
                        tId.Name = ToBind.Name;
                        tId.ARDIID = ToBind.ID;
                        tId.Searchable = true;
                        tId.Secondary = true;
                        tId.TagName = ToBind.ERN;

                        if (dObj != target)
                        {
                            RelatedTo.DefineRelationship("Location", dObj, target);
                        }

                        ObjectIndex OI = new ObjectIndex(ToBind.ID, target);
                        OI.Bound = true;
                        Created.Add(OI);

                        bool inscreen = false;
                        GameObject found = target;
                        // If any ancestor already carries an Identity for the same asset, the new
                        // Identity becomes a non-searchable redirect to it. The loop continues
                        // upward, so the outermost such ancestor wins, and inscreen blocks the
                        // relationships added further down.
                        while (found.transform.parent != null)
                        {
                            Identity pId = found.transform.parent.GetComponent<Identity>();
                            if (pId != null && pId.ARDIID == ToBind.ID)
                            {
                                tId.Searchable = false;
                                tId.Secondary = true;
                                tId.Redirect = pId.gameObject;
                                inscreen = true;
                            }
                            found = found.transform.parent.gameObject;
                        }

                        Transform pt = tId.gameObject.transform.parent;
                        // This second walk stops before the root. An ancestor with the same ID
                        // loses its Identity, its BoxCollider is disabled and its first
                        // SharedProperty is destroyed, while the new Identity becomes primary. For
                        // root > A(id 42) > target bound to 42, the first walk points Redirect at
                        // A, and this walk clears it again.
                        while (pt.parent != null)
                        {
                            Identity pId = pt.GetComponent<Identity>();
                            if (pId != null && pId.ARDIID == tId.ARDIID)
                            {
                                // Destroy takes effect at the end of the frame, so lookups later
                                // in this call can still find this component.
                                Destroy(pId);
                                tId.Secondary = false;
                                tId.Name = ToBind.Name;
                                tId.Searchable = true;
                                tId.Redirect = null;
                                BoxCollider C = pt.GetComponent<BoxCollider>();
                                if (C != null)
                                {
                                    C.enabled = false;
                                }
                                SharedProperty[] ps = pt.GetComponents<SharedProperty>();
                                foreach (SharedProperty p in ps)
                                {
                                    Destroy(p);
                                    break;
                                }
                            }
                            pt = pt.parent;
                        }

                        target.layer = LayerNumber;
                        // Finds the nearest ancestor with an Identity, excluding the target
                        // itself, so the two can be linked.
                        GameObject PModel = FindParent(target, true);
                        if (PModel != null)
                        {
                            // Existing relationship components are checked first, so each
                            // direction of the link is added at most once. Target to parent is
                            // added with Forwards false, and parent to target with Forwards true.
                            RelatedTo[] RT = target.GetComponents<RelatedTo>();
                            bool exists = false;
                            foreach (RelatedTo rt in RT)
                            {
                                if (rt.Relationship == "Location" && rt.Target == PModel)
                                {
                                    exists = true;
                                    break;
                                }
                            }
                            if (!exists && !inscreen)
                            {
                                RelatedTo RTo = target.AddComponent<RelatedTo>();
                                RTo.Relationship = "Location";
                                RTo.Target = PModel;
                                RTo.Forwards = false;
                            }

                            RT = PModel.GetComponents<RelatedTo>();
                            exists = false;
                            foreach (RelatedTo rt in RT)
                            {
                                if (rt.Relationship == "Location" && rt.Target == target)
                                {
                                    exists = true;
                                    break;
                                }
                            }
                            if (!exists && !inscreen)
                            {
                                RelatedTo RTo = PModel.AddComponent<RelatedTo>();
                                RTo.Relationship = "Location";
                                RTo.Target = target;
                                RTo.Forwards = true;
                            }
                        }
                    }
                }

                        // Both arrays are taken before any components are added below. The renamer
                        // check later in this method therefore sees only renamers that existed
                        // before this call.
                        var sVars = target.GetComponents<SharedVariable>();
                        var renamers = target.GetComponents<SVRenamer>();
                        if (BI.BP != null)
                        {
                            // Each listed property either renames an existing variable named by
                            // ModelProperty or, when ModelProperty is empty, adds a new variable
                            // to the target.
                            foreach (BindingProperty BP in BI.BP)
                            {
                                if (BP.ModelProperty != string.Empty)
                                {
                                    foreach (SharedVariable SV in sVars)
                                    {
                                        if (SV.Name == BP.ModelProperty)
                                        {


                                            // Found Our Candidate To Bind
                                            PropertyInfo Pr = null;
                                            // The binding's ARDI property id is resolved to its
                                            // name through PropertyList. If it is not found, the
                                            // loop moves on to the next variable.
                                            foreach (PropertyInfo PZ in PropertyList)
                                            {
                                                if (PZ.ID == BP.ARDIProperty)
                                                {
                                                    Pr = PZ;
                                                    break;
                                                }
                                            }
                                            if (Pr == null)
                                            {
                                                continue;
                                            }
                                            // The renamer keeps the model's variable and gives it
                                            // the property name. PropertiesPresent records each
                                            // name only once.
                                            SVRenamer SVR = target.AddComponent<SVRenamer>();
                                            SVR.Property = SV;
                                            SVR.NewName = Pr.Name;
                                            if (!PropertiesPresent.Contains(Pr.Name))
                                            {
                                                PropertiesPresent.Add(Pr.Name);
                                            }
                                            Identity tCId = SV.gameObject.GetComponent<Identity>();
                                            if (tCId != null)
                                            {
                                                // SV sits on the target, so this adds a collider to
                                                // the target when it has an Identity.
                                                // AddBaseCollider returns at once if a collider is
                                                // already present.
                                                AddBaseCollider(SV.gameObject);
                                            }
                                            foreach (BindingAssetProperty BAP in ToBind.Properties)
                                            {
                                                if (BAP.ID == BP.ARDIProperty)
                                                {
                                                    // A format that starts with '|' marks the variable
                                                    // as not animatable.
                                                    if (BAP.Format[0] == '|')
                                                    {
                                                        SV.Animatable = false;
                                                    }
                                                    if (!string.IsNullOrEmpty(BAP.Value) && BAP.Value[0] == '@')
                                                    {
                                                        // Got a dynamic value
                                                        string[] Var = BAP.Value.Split(':');
                                                        // With two parts, "@temp:21" on asset 5 and property
                                                        // 9 shows "21" and registers the key "5:9:temp" with
                                                        // DSS. With four parts, "@77:3:raw:12.5" shows
                                                        // "12.5" and registers "77:3:raw".
                                                        string Val = Var[0].Substring(1);
                                                        if (Var.Length == 2)
                                                        {
                                                            SV.Value = (Var[1]);
                                                            DSS.AddData(SV, ToBind.ID + ":" + BAP.ID + ":" + Val, true);
                                                        }
                                                        else
                                                        {
                                                            SV.Value = Var[3];
                                                            DSS.AddData(SV, Val + ":" + Var[1] + ":" + Var[2], true);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        SV.Value = BAP.Value;
                                                    }
                                                    SV.Format = BAP.Format;
                                                    SV.Minimum = BAP.Range.x;
                                                    SV.Maximum = BAP.Range.y;
                                                    // Any non-null reference hides the variable. A
                                                    // non-empty reference also replaces its name, and it
                                                    // is applied last, so it overrides the earlier name.
                                                    if (BAP.Reference != null)
                                                    {
                                                        if (BAP.Reference != string.Empty)
                                                        {
                                                            SV.Name = BAP.Reference;
                                                        }

                                                        // Set flag to hide in Scene Manager
                                                        SV.Visible = false;
                                                    }

                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // With no model property named, the binding property either
                                    // describes an area of effect or adds a new variable to the
                                    // target.
                                    PropertyInfo Pr = null;
                                    foreach (PropertyInfo PZ in PropertyList)
                                    {
                                        if (PZ.ID == BP.ARDIProperty)
                                        {
                                            Pr = PZ;
                                            break;
                                        }
                                    }
                                    // It Might be a model reference
                                    // An Intangible Property
                                    if (Pr == null)
                                    {
                                        continue;
                                    }
                                    // An AOE property adds area data instead of a variable. Min
                                    // becomes the radius, and a Max of exactly 1.0 sets
                                    // DontCluster. So Min 3 with Max 1 gives radius 3 and no
                                    // clustering.
                                    if (Pr.TypeName == "AOE")
                                    {
                                        // Found AOE Property
                                        ARDIAOEData X = target.AddComponent<ARDIAOEData>();
                                        X.Radius = BP.Min;
                                        if (BP.Max == 1.0f)
                                        {
                                            X.DontCluster = true;
                                        }
                                        continue;
                                    }
                                    // The property is skipped if the target already has a variable
                                    // with that name or a pre-existing renamer to it, which avoids
                                    // duplicate variables when bindings repeat.
                                    var sList = target.GetComponents<SharedVariable>();
                                    bool okay = false;
                                    foreach (SharedVariable Sv in sList)
                                    {
                                        if (Sv.Name == Pr.Name)
                                        {
                                            okay = true;
                                            break;
                                        }
                                    }
                                    foreach (SVRenamer SR in renamers)
                                    {
                                        if (SR.NewName == Pr.Name)
                                        {
                                            okay = true;
                                            break;
                                        }
                                    }
                                    if (okay)
                                    {
                                        continue;
                                    }
                                    // We've got one coming in from elsewhere for a valid display element.
                                    // The problem is we don't want to crowd the entity with duplicate properties
                                    // so before adding it, make sure it's not already present, if we're a visualisation
                                    // Secondary Or Global Visualisation
                                    if (tId != null)
                                    {
                                        // Variables with the same name on the asset root are
                                        // hidden, so the value shows on this visualisation and not
                                        // twice.
                                        var iClones = dObj.GetComponents<SharedVariable>();
                                        foreach (SharedVariable ic in iClones)
                                        {
                                            if (ic.Name == Pr.Name)
                                            {
                                                ic.Visible = false;
                                            }
                                        }
                                    }
                                    // The tag must exist in the project's tag list, because Unity
                                    // throws when an undefined tag is assigned.
                                    target.tag = "Visualisation";

                                    target.layer = LayerNumber;
                                    var CV = target.AddComponent<SharedVariable>();

                                    // The new variable takes its format, range, name and value
                                    // from the bound asset's matching property. The '@' handling
                                    // is the same as for renamed variables.
                                    foreach (BindingAssetProperty BAP in ToBind.Properties)
                                    {
                                        if (BAP.ID == BP.ARDIProperty)
                                        {
                                            CV.Format = BAP.Format;
                                            CV.Minimum = BAP.Range.x;
                                            CV.Maximum = BAP.Range.y;
                                            CV.Name = Pr.Name;
                                            if (!PropertiesPresent.Contains(CV.Name))
                                            {
                                                PropertiesPresent.Add(CV.Name);
                                            }
                                            if (BAP.Format[0] == '|')
                                            {
                                                CV.Animatable = false;
                                            }
                                            if (!string.IsNullOrEmpty(BAP.Value) && BAP.Value[0] == '@')
                                            {
                                                string[] Var = BAP.Value.Split(':');
                                                string Val = Var[0].Substring(1);
                                                if (Var.Length == 2)
                                                {
                                                    CV.Value = (Var[1]);
                                                    DSS.AddData(CV, ToBind.ID + ":" + BAP.ID + ":" + Val, true);
                                                }
                                                else
                                                {
                                                    CV.Value = Var[3];
                                                    DSS.AddData(CV, Val + ":" + Var[1] + ":" + Var[2], true);
                                                }
                                            }
                                            else
                                            {
                                                CV.Value = BAP.Value;
                                            }
                                            if (BAP.Reference != null)
                                            {
                                                if (BAP.Reference != string.Empty)
                                                {
                                                    CV.Name = BAP.Reference;
                                                }
                                                // Set flag to hide in Scene Manager
                                                CV.Visible = false;
                                            }
                                            Identity tCId = CV.gameObject.GetComponent<Identity>();
                                            if (tCId != null)
                                            {
                                                // CV sits on the target, so this adds a collider to
                                                // the target when it carries an Identity.
                                                AddBaseCollider(CV.gameObject);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // With no property list, every property of the bound asset is exposed on
                        // the target. This only happens for assets with a positive ID.
                        if (ToBind != null && ToBind.ID > 0)
                        {
                            if (BI.BP == null || BI.BP.Count == 0)
                            {
                                // Make sure something exists to show
                                bool proceed = false;
                                if (ToBind.Properties != null)
                                {
                                    proceed = true;
                                }

                                // This case can only arise when the property list exists but is
                                // empty. A secondary identity then suppresses the fallback.
                                if (tId != null && tId.Secondary && BI != null && BI.BP != null)
                                {
                                    proceed = false;
                                }

                                if (proceed)
                                {
                                    Identity Id = target.GetComponent<Identity>();
                                    // The target gets a searchable primary Identity only if it has
                                    // none. An existing one is left unchanged.
                                    if (Id == null)
                                    {
                                        Id = target.AddComponent<Identity>();
                                        Id.Name = ToBind.Name;
                                        Id.ARDIID = ToBind.ID;
                                        Id.Searchable = true;
                                        Id.Redirect = null;
                                    }
                                    target.layer = 8;
                                    foreach (BindingAssetProperty BAP in ToBind.Properties)
                                    {
                                        if (BI != null && BI.BP != null)
                                        {
                                            bool bound = false;
                                            foreach (BindingProperty BP in BI.BP)
                                            {
                                                if (BP.ARDIProperty == BAP.ID)
                                                {
                                                    bound = true;
                                                    break;
                                                }
                                            }
                                            if (bound)
                                            {
                                                continue;
                                            }
                                        }

                                        SharedVariable SV = null;
                                        {
                                            if (Srv == null)
                                            {
                                                // The server component is fetched once from the core
                                                // object and cached in Srv for later calls.
                                                Srv = DataCore.GetCore().GetComponent<ARDIServer>();
                                            }
                                            string ID = string.Empty;
                                            ARDIServer.Prop AP = null;
                                            // The server's property list maps the asset property
                                            // ID to the name that the variable will carry.
                                            foreach (ARDIServer.Prop APP in Srv.ARDIProperties)
                                            {
                                                if (BAP.ID == APP.ID)
                                                {
                                                    ID = APP.Name;
                                                    AP = APP;
                                                    break;
                                                }
                                            }
                                            if (AP.Type == "AOE")
                                            {
                                                // Found AOE Property
                                                ARDIAOEData X = target.AddComponent<ARDIAOEData>();
                                                // Area-of-effect properties add area data from the
                                                // range: the first value is the radius, and a second
                                                // value of exactly 1.0 sets DontCluster.
                                                X.Radius = BAP.Range[0];
                                                if (BAP.Range[1] == 1.0f)
                                                {
                                                    X.DontCluster = true;
                                                }
                                                continue;
                                            }

                                            // An existing shared property with the same name is
                                            // reused, so rebinding updates it instead of adding a
                                            // duplicate. The cast assumes that component is a
                                            // SharedVariable.
                                            SharedProperty[] pSvs = target.GetComponents<SharedProperty>();
                                            foreach (SharedProperty pSv in pSvs)
                                            {
                                                if (pSv.Name == ID)
                                                {
                                                    SV = (SharedVariable)pSv;
                                                    break;
                                                }
                                            }

                                            if (SV == null)
                                            {
                                                SV = target.AddComponent<SharedVariable>();
                                            }
                                            target.tag = "Visualisation";
                                            if (BAP.Value == null)
                                            {
                                                // A null value is turned into an empty string, so
                                                // the '@' test can check the length before indexing.
                                                BAP.Value = string.Empty;
                                            }
                                            if (BAP.Format[0] == '|')
                                            {
                                                SV.Animatable = false;
                                            }
                                            if (BAP.Value != string.Empty && BAP.Value[0] == '@')
                                            {
                                                string[] Var = BAP.Value.Split(':');
                                                string Val = Var[0].Substring(1);
                                                if (Var.Length == 2)
                                                {
                                                    SV.Value = (Var[1]);
                                                    DSS.AddData(SV, ToBind.ID + ":" + BAP.ID + ":" + Val, true);
                                                }
                                                else
                                                {
                                                    SV.Value = Var[3];
                                                    DSS.AddData(SV, Val + ":" + Var[1] + ":" + Var[2], true);
                                                }
                                            }
                                            else
                                            {
                                                SV.Value = BAP.Value;
                                            }
                                            // The name is set after the value. A non-empty
                                            // reference below can still replace it.
                                            SV.Name = ID;
                                            SV.Format = BAP.Format;
                                            SV.Minimum = BAP.Range.x;
                                            SV.Maximum = BAP.Range.y;
                                            if (!PropertiesPresent.Contains(SV.Name))
                                            {
                                                PropertiesPresent.Add(SV.Name);
                                            }
                                            if (BAP.Reference != null)
                                            {
                                                if (BAP.Reference != string.Empty)
                                                {
                                                    SV.Name = BAP.Reference;
                                                }
                                                // Set flag to hide in Scene Manager
                                                SV.Visible = false;
                                            }


                                            // Each variable is also registered with the
                                            // interaction system on the core object.
                                            DataCore.GetCore().GetComponent<InteractionSystem>().Properties.Add(SV);
                                            ObjectIndex OI = new ObjectIndex(ToBind.ID, target);

                                            // One index entry is added per property, so an asset
                                            // with three properties adds three entries with the
                                            // same ID. ID lookups in this class take the first
                                            // match.
                                            Created.Add(OI);
                                        }
                                    }
                                }
                            }                            
                        }
    }
}
