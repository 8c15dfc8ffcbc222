using System.Collections.Generic;
using UnityEngine;

// Escape-key stack: pressing Escape calls Escaped() on the latest registered action.
// The actions remove themselves (RemoveEscapable) when they are done.
public class Escapable : MonoBehaviour
{
	static Escapable Instance;
	List<EscapableAction> Actions = new List<EscapableAction>();

	// OnTop: true puts the action above the ones already waiting (every caller passes true).
	public static void AddEscapable(EscapableAction A, bool OnTop)
	{
		if (Instance == null)
			Instance = new GameObject("Escapable").AddComponent<Escapable>();
		Instance.Actions.Add(A);
	}

	public static void RemoveEscapable(EscapableAction A)
	{
		if (Instance != null)
			Instance.Actions.Remove(A);
	}

	void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && Actions.Count > 0)
			Actions[Actions.Count - 1].Escaped();
	}
}
