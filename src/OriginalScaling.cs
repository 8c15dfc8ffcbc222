using UnityEngine;

//Class we attach to an object to store its original scale
public class OriginalScaling : MonoBehaviour {

    /// <summary>
    /// This class never sets OriginalScale; it only stores the value.
    /// </summary>
    public Vector3 OriginalScale;

}
