using UnityEngine;

// Marks an asset that relationship paths end on.
public class RelationshipPathUser : MonoBehaviour
{
}
