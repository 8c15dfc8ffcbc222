using UnityEngine;

// An object placed along a relationship path: Offset and ROffset (Euler degrees) move it from
// the place the path put it.
public class DynamicPath : MonoBehaviour
{
	public Vector3 Offset;
	public Vector3 ROffset;

	Vector3 BasePosition;
	Quaternion BaseRotation;

	void Start()
	{
		BasePosition = transform.position;
		BaseRotation = transform.rotation;
	}

	void Update()
	{
		transform.position = BasePosition + Offset;
		transform.rotation = BaseRotation * Quaternion.Euler(ROffset);
	}
}
