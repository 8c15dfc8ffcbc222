using UnityEngine;

// <perspective Target="name or #id" />: turns the main camera's orbit onto the target.
public class scriptperspective : ScriptStep
{
    public override void Begin()
    {
        Standalone(Target(), Attr("Mode"));
    }

    // Moves the orbit centre (the main camera's parent rig) to the target
    public static void Standalone(GameObject target, string mode)
    {
        Camera C = Camera.main;
        if (target == null || C == null)
            return;
        Vector3 Centre = target.transform.position;
        Renderer R = target.GetComponentInChildren<Renderer>();
        if (R != null)
            Centre = R.bounds.center;

        // The orbit turns about its rig, so moving the rig turns the orbit onto the target
        Transform Rig = C.transform.parent;
        Rig.position = Centre;
        Rig.GetComponent<OrbitalCamera>().UpdatePosition();
    }
}
