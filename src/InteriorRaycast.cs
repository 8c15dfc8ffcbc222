using UnityEngine;

// Picks the asset under a ray, seeing through whatever is not an asset (building shells, floors).
public class InteriorRaycast
{
	// The nearest hit object (or its parent) that carries an Identity; null if none.
	public static GameObject Cast(Ray R, float Distance)
	{
		GameObject Best = null;
		float Nearest = Mathf.Infinity;
		foreach (RaycastHit H in Physics.RaycastAll(R, Distance, ~0))
		{
			float D = Vector3.Distance(R.origin, H.point);
			if (D >= Nearest)
				continue;
			Transform T = H.collider.transform;
			while (T != null && T.GetComponent<Identity>() == null)
				T = T.parent;
			if (T == null)
				continue;
			Best = T.gameObject;
			Nearest = D;
		}
		return Best;
	}
}
