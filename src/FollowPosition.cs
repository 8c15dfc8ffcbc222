using UnityEngine;

// Keeps an object at Offset from the asset it hangs under (its parent), turned by ROffset (Euler degrees).
public class FollowPosition : MonoBehaviour
{
	public Vector3 Offset;
	public Vector3 ROffset;

	void Update()
	{
		Transform P = transform.parent;
		if (P == null)
			return;
		transform.position = P.position + Offset;
		transform.rotation = P.rotation * Quaternion.Euler(ROffset);
	}
}
