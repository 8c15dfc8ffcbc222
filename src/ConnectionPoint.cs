using UnityEngine;

// A named connector on an asset's mesh; Detail is local to the asset.
public class ConnectionPoint : MonoBehaviour
{
	public string Name;
	public PointInfo Detail;

	[System.Serializable]
	public class PointInfo
	{
		public Vector3 Position;
		public Vector3 Normal;
		public Vector3 Size;

		// Takes a marker's pose local to the asset it sits on (the marker faces along the normal).
		public PointInfo(GameObject G)
		{
			Position = G.transform.localPosition;
			Normal = G.transform.localRotation * new Vector3(0, 0, 1);
			Size = G.transform.localScale;
		}
	}
}
