/*
 * Prepares scene objects for a lighter physics setup. Objects that lack a collider get a kinematic
 * Rigidbody and a single BoxCollider sized to the combined renderer bounds of their descendants.
 * Objects in the Created list keep kinematic rigidbodies on colliders that are tagged or driven as
 * mobile and lose them elsewhere. Listed binding and animation behaviours can be stripped from an
 * entire hierarchy. Pending entries in Relations are resolved through IDMapping and Created into
 * paired RelatedTo components. These steps share the class fields Created, Relations, IDMapping,
 * Relationships and UnfadedLayer.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// ONLY USED FOR TEMPLE SCENE!
///  - Styling to the template used. Will likely work on most basic, ground level maps, though third party assets won't like being fed ball/cube inputs.
///  - Used to generate a physics-light version of a complex scene, consisting of many different environment packs.
///  - Uses mesh renderer's bounds for properly scaled colliders.
///  - General Use - 
///     - Scene_OptimiseMaterials Invoked,
///     - Scene_MaterialOptimisation Invoked,
///     - Scene_BuildOptimisedVer Invoked,
/// </summary>
public partial class OptimisedEnvBuild : MonoBehaviour
{
    /// <summary>
    /// Returns true for the first renderer found with no Identity outside UnfadedLayer. A renderer
    /// with an Identity gives false. Once an object has a renderer, its children are not searched;
    /// otherwise the search goes depth-first through the children.
    /// </summary>
    private bool FindMemberMeshRenderer(GameObject G)
    {
        var R = G.GetComponent<MeshRenderer>();
        if (R)
        {
            Identity MemberID = G.GetComponent<Identity>();
            if (G.layer == UnfadedLayer) //ID Members Structural 'Foliage' etc. in invisible layer anticipate being called
                return false;
            
            if (MemberID == null)
                return true;
        }
        else
            foreach (Transform S in G.transform)
                if (FindMemberMeshRenderer(S.gameObject))
                    return true;

        return false;
    }

    /// <summary>
    /// G's own renderer counts whatever its layer or Identity; only its children go through the
    /// Identity and layer filter.
    /// </summary>
    private bool HasValidMeshRenderers(GameObject G)
    {
        var R = G.GetComponent<MeshRenderer>();
        
        if (R)
            return true;
        
        foreach (Transform S in G.transform)
            if (FindMemberMeshRenderer(S.gameObject))
                return true;

        return false;
    }
    
    /// <summary>
    /// Leaves any object that already has a collider alone, so repeated calls add nothing.
    /// </summary>
    private void AddBaseCollider(GameObject G)
    {
        Collider baseCol = G.GetComponent<Collider>();
        if (baseCol)  return;

        if (HasValidMeshRenderers(G))
        {
            // Renderer bounds are world axis-aligned, so the object is un-rotated while they are
            // read; its rotation is restored at the end.
            Quaternion Or = G.transform.rotation;
            G.transform.rotation = Quaternion.identity;
            List<GameObject> Members = new List<GameObject>();
            
            StringBuilder report= new StringBuilder("Preparing " + G.name + "...\r\n");
            Bounds W;
            {
                // Without its own renderer, G starts as a zero-size box at its pivot, which the
                // first included child then replaces.
                MeshRenderer R = G.GetComponent<MeshRenderer>();
                if (R)
                    W = new Bounds(R.bounds.center, R.bounds.size);
                else
                    W = new Bounds(G.transform.position, Vector3.zero);
            }
            foreach (Transform S in G.transform)
                Members.Add(S.gameObject);
           
            int IncludedAsRoot = 0;
            // Walks descendants depth-first with a list used as a stack; an object is fully
            // handled before any of its children are popped.
            while (Members.Count > 0)
            {
                GameObject Next = Members[Members.Count - 1];
                Members.RemoveAt(Members.Count - 1);

                Identity NextId = Next.GetComponent<Identity>();
                // An Identity with no Redirect marks a separate object, so its whole subtree is
                // left out because its children are never pushed.
                if (NextId != null && NextId.Redirect == null)
                    continue;
                
                // Skipping here also drops the whole subtree, unlike the zero-size case below.
                if (Next.layer == UnfadedLayer) //ID Members Structural 'Foliage' etc. in invisible layer anticipate being called
                    continue;

                var MR = Next.GetComponent<MeshRenderer>();
                // A renderer with zero-size bounds is left out so it cannot drag the box out to
                // its own centre point; its children are still walked.
                if (MR && MR.bounds.size.sqrMagnitude != 0f)
                {
                    // A zero-width box is replaced rather than grown, so G's pivot does not
                    // stretch it. Example: pivot (0,0,0) and a child box centred at (5,0,0) with
                    // size (2,2,2) give that child box, not one reaching back to the origin.
                    if (W.size.x == 0f)
                        W = new Bounds(MR.bounds.center, MR.bounds.size);
                    else
                        W.Encapsulate(MR.bounds);
                    report.Append(
                        "  Encapsulating " + Next.name + " @ " + MR.bounds + "\r\n");
                    IncludedAsRoot++;
                }
                foreach (Transform S in Next.transform)
                    Members.Add(S.gameObject);
            }

            // Example: a world box of size (4,2,2) on an object with uniform scale 2 gives a local
            // size of (2,1,1).
            BoxCollider newCol = G.AddComponent<BoxCollider>();
            // W is in world space; converting size and centre into local space lets the collider
            // follow the object's scale.
            newCol.size = G.transform.InverseTransformVector(W.size);
            newCol.center = G.transform.InverseTransformPoint(W.center);
            
            Rigidbody rb = G.AddComponent<Rigidbody>();
            rb.isKinematic = true;
            // Rotation is restored only after the collider is set in local space, so the box turns
            // with the object.
            G.transform.rotation = Or;
        }
    }

    /// <summary>
    /// Adds "Mobile" to the object's Tagged list, creating the component when it is missing.
    /// </summary>
    public static void MarkAssetMobile(GameObject G)
    {
        Tagged Reg = G.GetComponent<Tagged>();
        if (Reg == null)
        {
                              Reg = G.AddComponent<Tagged>();
                              Reg.Tags = new[] {"Mobile"};
            return;
        }
        string[] New = new string[Reg.Tags.Length + 1];
        
        // ReSharper disable once ForCanBeConvertedToForeach
        for (int i = 0; i < Reg.Tags.Length; i++)
        {
            // An existing tag ends the call early, so Tags keeps its old array and the longer copy
            // is thrown away.
            if (Reg.Tags[i] == "Mobile")
                return;
            New[i] = Reg.Tags[i];
        }

        New[Reg.Tags.Length] = "Mobile";
        Reg.Tags = New;
    }
    
    /// <summary>
    /// Mobile means a "Mobile" tag or a behaviour whose simple type name is in the list below.
    /// Matching by name means a type of that name from any namespace also counts.
    /// </summary>
    private bool IsAssetMobile(GameObject G)
    {
        Tagged Reg = G.GetComponent<Tagged>();
        if (Reg != null)
            foreach (var Tag in Reg.Tags)
                if (Tag == "Mobile")
                    return true;
        
        Behaviour[] Behaviours = G.GetComponents<Behaviour>();
        foreach (Behaviour mB in Behaviours)
           switch (mB.GetType().Name)
           {
               case "AbsoluteAngle":
               case "CylinderMove":
               case "CylinderStretch":
               case "CylinderStroke":
               case "DynamicPath":
               case "FollowObjectTransform":
               case "FollowPosition":
               case "Animator":
               case "Lanimator":
               case "MechanimAnimate": 
                   return true;
           }

        return false;
    }
    /// <summary>
    /// Remove rigidbodies from all sub-objects of our assets, unless they're actively being animated. Don't worry, the templates will restore missing rigidbodies.
    /// </summary>
    private void OptimiseRigidBodies()
    {
        bool hasMobileTag = false;
        // Every collider under each created object is checked on its own, so parts of one asset
        // can end up treated differently.
        foreach (ObjectIndex A in Created)
        {
            Collider[] colliders = A.G.GetComponentsInChildren<Collider>();
            for (var i = 0; i < colliders.Length; i++)
            {
                hasMobileTag = IsAssetMobile(colliders[i].gameObject);

                Rigidbody rb = colliders[i].GetComponent<Rigidbody>();
                // Mobile colliders get a zero-mass kinematic body, which keeps them movable by
                // script without physics pushing them.
                if (hasMobileTag)
                {
                    if (rb == null)
                        rb = colliders[i].gameObject.AddComponent<Rigidbody>();
                    rb.mass = 0f;
                    rb.isKinematic = true;
                }
                else if (rb != null)
                {
                    // The log names the created root, not the child object whose body is removed.
                    Debug.Log("Removing Rigidbody From " + A.G.name);
                    Destroy(rb);
                }
            }
        }
    }

    /// <summary>
    /// Removes the listed binding and animation components from G and, by recursion, from every
    /// descendant. Unity's Destroy takes effect at the end of the frame.
    /// </summary>
    private void StripSuspectBehaviours(GameObject G)
    {
        BindingResponse[] Reg = G.GetComponents<BindingResponse>();
        foreach (BindingResponse B in Reg)
            Destroy(B);
        
        AbsoluteAngle[] Ang = G.GetComponents<AbsoluteAngle>();
        foreach (AbsoluteAngle A in Ang)
            Destroy(A);
        
        MechanimAnimate[] tAng = G.GetComponents<MechanimAnimate>();
        foreach (MechanimAnimate tA in tAng)
            Destroy(tA);
        
        RotationBindingCombined[] RC = G.GetComponents<RotationBindingCombined>();
        foreach (RotationBindingCombined Rc in RC)
            Destroy(Rc);
        
        PositionBindingCombined[] PC = G.GetComponents<PositionBindingCombined>();
        foreach (PositionBindingCombined Pc in PC)
            Destroy(Pc);
        
        foreach (Transform I in G.transform)
            StripSuspectBehaviours(I.gameObject);
    }

    private void AddRelationshipsToAssets()
    {
        RelInfo Rel = null;
        // Iterating backwards lets RemoveAt drop the current entry without shifting entries not
        // yet visited.
        for (int i = Relations.Count - 1; i >= 0; i--)
        {
            GameObject B = null;
            GameObject A = null;
            
            Rel = Relations[i];
            
            if (IDMapping.ContainsKey(Rel.from))
                B = IDMapping[Rel.from];
            if (IDMapping.ContainsKey(Rel.to))
                A = IDMapping[Rel.to];

            // A match in Created overrides the IDMapping result, and a later match in the list
            // overrides an earlier one.
            foreach (ObjectIndex I in Created)
            {
                if (I.ID == Rel.from)
                    B = I.G;
                if (I.ID == Rel.to)
                    A = I.G;
            }

            // Type 0 entries are skipped but stay in Relations.
            if (Rel.type == 0)
                continue;
            
            RelationInfo RI = null;

            foreach (RelationInfo nRI in Relationships)
                if (nRI.ID == Rel.type)
                {
                    RI = nRI;
                    break;
                }
            // An unknown type is logged and the entry stays in Relations.
            if (RI == null)
            {
                Debug.LogError("ERROR - Relationship Information Not Found For " + Rel.type);
                continue;
            }
            
            if (B != null && A != null)
            {
                // Removed once both ends exist, even when an identical link is already present.
                Relations.RemoveAt(i);
                bool Exists = false;

                // Duplicates are checked on B only, since every earlier pairing added both sides
                // together.
                RelatedTo[] Related = B.GetComponents<RelatedTo>();
                foreach (RelatedTo Existing in Related)
                    if (Existing.Target == A && Existing.Relationship == RI.Name)
                    {
                        Exists = true;
                        break;
                    }

                if (Exists)
                    continue;
                                
                // The "from" object gets Forwards false and the "to" object gets Forwards true,
                // each pointing at the other.
                RelatedTo rel = B.AddComponent<RelatedTo>();
                rel.Target = A;
                rel.Relationship = RI.Name;
                rel.Forwards = false;

                rel = A.AddComponent<RelatedTo>();
                rel.Target = B;
                rel.Relationship = RI.Name;
                rel.Forwards = true;

                GameObject A2 = null;
                GameObject B2 = null;
                string[] sN = RI.Name.ToUpper().Split(' ');
                // GetAnchor is called with true for the "to" object and false for the "from"
                // object.
                A2 = GetAnchor(A, true, RI.Name);
                B2 = GetAnchor(B, false, RI.Name);
            }
            else
                Debug.Log("  Coundn't Find GameObjects For A Relationship Between " + Rel.from + " and " + Rel.to);
        }
    }
}
