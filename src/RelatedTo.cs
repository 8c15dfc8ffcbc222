using UnityEngine;

// One directed relationship from this asset to Target, named Relationship ("Location", ...).
// Forwards marks the "from" end; the other asset holds the same link backwards.
public class RelatedTo : MonoBehaviour
{
	public GameObject Target;
	public string Relationship;
	public bool Forwards;

	// Links A forwards to B and B backwards to A, each only if not there already.
	public static void DefineRelationship(string Rel, GameObject A, GameObject B)
	{
		Link(A, B, Rel, true);
		Link(B, A, Rel, false);
	}

	static void Link(GameObject From, GameObject To, string Rel, bool Forwards)
	{
		foreach (RelatedTo R in From.GetComponents<RelatedTo>())
			if (R.Target == To && R.Relationship == Rel && R.Forwards == Forwards)
				return;
		RelatedTo N = From.AddComponent<RelatedTo>();
		N.Target = To;
		N.Relationship = Rel;
		N.Forwards = Forwards;
	}
}
