using UnityEngine;

public class ARTagger : MonoBehaviour, EscapableAction{//Class that should allow the user to tag an object for AR

    GameObject ActiveObject;
    

    /// <summary>
    /// Undoes TagObject by putting back a box collider, which Unity sizes to the object. Needs a
    /// prior TagObject call, because ActiveObject is otherwise null.
    /// </summary>
    public void Escaped()
    {
        //Remove mesh collider
        MeshCollider M = ActiveObject.GetComponent<MeshCollider>();
        Destroy(M);

        BoxCollider B = ActiveObject.AddComponent<BoxCollider>();

        Escapable.RemoveEscapable(this);
    }

    /// <summary>
    /// Only one object is tracked, so a second call replaces the first. Destroy is deferred to the
    /// end of the frame, so both colliders exist until then.
    /// </summary>
    public void TagObject(GameObject Act)
    {
        ActiveObject = Act;
        //Remove current collider
        BoxCollider B = ActiveObject.GetComponent<BoxCollider>();
        Destroy(B);//this is designed to be used once

        //Add mesh collider
        MeshCollider M = ActiveObject.AddComponent<MeshCollider>();
        //We should already have one
        M.sharedMesh = ActiveObject.GetComponent<MeshFilter>().sharedMesh;

        //Add an escapable action so we can remove the active object(s) when the user does not want them
        Escapable.AddEscapable(this, true);
    }
    // Update is called once per frame
    void Update()
    {
	}
}
