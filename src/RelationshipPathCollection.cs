using UnityEngine;

// Store of drawn relationship paths. Only ConnectionEditor's uncalled drawing and saving chain
// uses it, so nothing is stored and no path is found.
public class RelationshipPathCollection : MonoBehaviour
{
	public Vector3[] GetPath(GameObject From, GameObject To, int Rel)
	{
		return null;
	}

	public void AddOutput(int ID, int Rel, Vector3 V, int Next, GameObject Anchor)
	{
	}

	public void AddPoint(int ID, int Rel, Vector3 V, int Next)
	{
	}

	public void AddInput(int ID, int Rel, Vector3 V, int Next, GameObject Anchor)
	{
	}
}
