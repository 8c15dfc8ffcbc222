/*
 * Keeps HoldInHand at this object's position plus Offset, every frame.
 */
using UnityEngine;

public class HoldMouse : MonoBehaviour {
    public GameObject HoldInHand;

	public Vector3 Offset = Vector3.zero;
	void Update() {
        HoldInHand.transform.position = transform.position + Offset;
    }
}
