using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Control hints: shows the queued hints in turn, the name in the child Text and the key
// diagram's child named by Highlight switched on.
public class Instructionator : MonoBehaviour
{
	[System.Serializable]
	public class QueueItem
	{
		public string Name;
		public string Highlight; // key code text ("46", "82") or "PM" for +/-
	}

	public List<QueueItem> Queue = new List<QueueItem>();

	int Current;
	float Shown;

	public void Restart()
	{
		Current = 0;
		Show();
	}

	void Update()
	{
		// Each hint stays up for two seconds
		if (Queue.Count > 1 && Time.time - Shown >= 2.0f)
		{
			Current = (Current + 1) % Queue.Count;
			Show();
		}
	}

	void Show()
	{
		Shown = Time.time;
		if (Queue.Count == 0)
			return;

		Text T = gameObject.GetComponentInChildren<Text>();
		if (T != null)
			T.text = Queue[Current].Name;

		for (int i = 0; i < transform.childCount; i++)
		{
			GameObject G = transform.GetChild(i).gameObject;
			foreach (QueueItem Q in Queue)
				if (G.name == Q.Highlight)
					G.SetActive(G.name == Queue[Current].Highlight);
		}
	}
}
