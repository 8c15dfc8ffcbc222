using UnityEngine;

// Edit-mode object picker: turns the edit camera to the chosen object.
public class ObjectSelectionUI : MonoBehaviour
{
	public void Select(GameObject G, Camera C)
	{
		C.transform.LookAt(G.transform.position, Vector3.up);
	}
}
