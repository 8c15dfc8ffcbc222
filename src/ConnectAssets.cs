using UnityEngine;

// An object connected to another asset. Offset is held in ConnectedTo's space with reversed
// sign (as the editor adds to it); ROffset turns it (Euler degrees).
public class ConnectAssets : MonoBehaviour
{
	public GameObject ConnectedTo;
	public Vector3 Offset;
	public Vector3 ROffset;

	void Update()
	{
		if (ConnectedTo == null)
			return;
		transform.position = ConnectedTo.transform.TransformPoint(-Offset);
		transform.rotation = ConnectedTo.transform.rotation * Quaternion.Euler(ROffset);
	}
}
