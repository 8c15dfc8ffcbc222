using UnityEngine;

// Tube of Radius through a tree of LinkagePoints. Only ConnectionEditor's uncalled drawing chain
// builds one, so no mesh is made here.
public class ShowLinkageSmooth : MonoBehaviour
{
	public LinkagePoint BaseElement;
	public float Radius;

	public class LinkagePoint
	{
		public LinkagePoint Parent;
		public LinkagePoint[] Children;
		public Vector3 position;
		public Quaternion rotation;
	}
}
