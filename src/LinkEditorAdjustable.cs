using UnityEngine;

// Editable poly-line through WorldPoints. Only ConnectionEditor's drawing chain uses it, and that
// chain has no caller, so the line is neither built nor edited here.
public class LinkEditorAdjustable : MonoBehaviour
{
	public bool AutoSplit;
	public Material MaterialToUse;
	public GameObject[] WorldPoints;

	public void DestroyWidgets()
	{
	}

	public void Rebuild()
	{
	}
}
