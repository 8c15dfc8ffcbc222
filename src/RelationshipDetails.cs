using System.Collections.Generic;
using UnityEngine;

// The relationship types the server knows, by name and id.
public class RelationshipDetails : MonoBehaviour
{
	public List<RelDetail> Relationships = new List<RelDetail>();

	// 0 when no type has that name.
	public int GetIDForName(string Name)
	{
		foreach (RelDetail D in Relationships)
			if (D.Name == Name)
				return D.ID;
		return 0;
	}
}
