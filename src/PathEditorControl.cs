using UnityEngine;

// Keeps the two ends of a new connection, joins the two assets with a line between them and
// then finishes the connection workflow (ConnectionEditor.Complete) on the next frame.
public class PathEditorControl : MonoBehaviour
{
	GameObject StartObject, EndObject;
	Vector3 StartPos, StartNormal, StartSize;
	Vector3 EndPos, EndNormal;
	bool Joined;

	public void Clear()
	{
		StartObject = null;
		EndObject = null;
		StartSize = Vector3.zero;
		Joined = false;
	}

	public void SetStartpoint(GameObject G, Vector3 P, Vector3 N, Vector3 S)
	{
		StartObject = G;
		StartPos = P;
		StartNormal = N;
		StartSize = S;
	}

	public void SetEndpoint(GameObject G, Vector3 P, Vector3 N)
	{
		EndObject = G;
		EndPos = P;
		EndNormal = N;
	}

	// The pipe is as wide as the start connector.
	public float LineSize()
	{
		return StartSize.x;
	}

	// Each coordinate within Threshold of the start point's takes its value, so runs stay straight.
	public Vector3 Clipper(Vector3 P, float Threshold)
	{
		if (Mathf.Abs(P.x - StartPos.x) < Threshold)
			P.x = StartPos.x;
		if (Mathf.Abs(P.y - StartPos.y) < Threshold)
			P.y = StartPos.y;
		if (Mathf.Abs(P.z - StartPos.z) < Threshold)
			P.z = StartPos.z;
		return P;
	}

	// Joins the start and end points: out along each connector's normal and straight across.
	public void ConnectAssets()
	{
		GameObject Link = new GameObject("Connection");
		Link.transform.SetParent(StartObject.transform, true);
		LineRenderer LR = Link.AddComponent<LineRenderer>();
		foreach (ConnectionEditor CE in FindObjectsOfType<ConnectionEditor>())
			LR.material = CE.FinalLineMaterial;
		float Out = LineSize();
		LR.positionCount = 4;
		LR.SetPosition(0, StartPos);
		LR.SetPosition(1, StartPos + StartNormal.normalized * Out);
		LR.SetPosition(2, EndPos + EndNormal.normalized * Out);
		LR.SetPosition(3, EndPos);
		Joined = true;
	}

	void Update()
	{
		if (!Joined)
			return;
		Joined = false;
		foreach (ConnectionEditor CE in FindObjectsOfType<ConnectionEditor>())
			CE.Complete(EndObject);
	}
}
