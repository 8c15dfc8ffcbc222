using UnityEngine;

// Site coordinates: ARDI (x, y, height) = (OffsetX + x, OffsetY + z, y) of Unity's (x, y, z),
// with z counted down from OffsetY when OptimisedEnvBuild.InvertY is set.
public class EnvironmentConstraints : MonoBehaviour
{
	public static double OffsetX = 0;
	public static double OffsetY = 0;

	public static Vector3 UnityToARDI(Vector3 V)
	{
		if (OptimisedEnvBuild.InvertY)
			return new Vector3((float)(OffsetX + V.x), (float)(OffsetY - V.z), V.y);
		return new Vector3((float)(OffsetX + V.x), (float)(OffsetY + V.z), V.y);
	}

	public static Vector3 ARDIToUnity(Vector3 V)
	{
		if (OptimisedEnvBuild.InvertY)
			return new Vector3((float)(V.x - OffsetX), V.z, (float)(OffsetY - V.y));
		return new Vector3((float)(V.x - OffsetX), V.z, (float)(V.y - OffsetY));
	}
}
