using System.Collections.Generic;
using UnityEngine;

// Fades the scene's renderers to DefaultAlpha (the "_Color" alpha), except the given assets;
// Cancel puts every colour back and forgets the exceptions.
public class FaderSystem : MonoBehaviour
{
	public float DefaultAlpha = 0.5f;

	List<GameObject> Exceptions = new List<GameObject>();
	Dictionary<Renderer, Color> Faded = new Dictionary<Renderer, Color>();

	public void AddException(GameObject G)
	{
		Exceptions.Add(G);
	}

	// Children: an exception also keeps the objects under it unfaded.
	public void AllBut(bool Children)
	{
		foreach (Renderer R in FindObjectsOfType<Renderer>())
		{
			if (Faded.ContainsKey(R) || IsException(R.transform, Children))
				continue;
			Color C = R.material.GetColor("_Color");
			Faded[R] = C;
			C.a = DefaultAlpha;
			R.material.SetColor("_Color", C);
		}
	}

	public void Cancel()
	{
		foreach (KeyValuePair<Renderer, Color> F in Faded)
			if (F.Key != null)
				F.Key.material.SetColor("_Color", F.Value);
		Faded.Clear();
		Exceptions.Clear();
	}

	bool IsException(Transform T, bool Children)
	{
		for (; T != null; T = Children ? T.parent : null)
			if (Exceptions.Contains(T.gameObject))
				return true;
		return false;
	}
}
