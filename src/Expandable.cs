using UnityEngine;

// A collapsible UI element: its first child is the header, the rest show only while expanded
public class Expandable : MonoBehaviour
{
    public ExpandableHost Host;
}
