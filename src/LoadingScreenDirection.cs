using UnityEngine;

/// <summary>
/// Holds a Target position only; Start and Update do nothing.
/// </summary>
public class LoadingScreenDirection : MonoBehaviour {
    public Vector3 Target;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
