using UnityEngine;

// Type tags of an asset (e.g. "Mobile"); the editor aligns an asset with identically tagged neighbours.
public class Tagged : MonoBehaviour
{
	public string[] Tags = new string[0];

	// The same tags, in any order.
	public bool IsIdentical(Tagged T)
	{
		if (T == null)
			return false;
		return GetComparedStrength(T) == Tags.Length && T.GetComparedStrength(this) == T.Tags.Length;
	}

	// How many of this asset's tags the other one has too.
	public int GetComparedStrength(Tagged T)
	{
		if (T == null)
			return 0;
		int Strength = 0;
		foreach (string S in Tags)
			if (System.Array.IndexOf(T.Tags, S) >= 0)
				Strength++;
		return Strength;
	}
}
