using System.Collections.Generic;
using UnityEngine;

// Owner of a list of Expandables: toggles one open or closed (elements start closed)
public class ExpandableHost : MonoBehaviour
{
    List<Expandable> Open = new List<Expandable>();

    public void ToggleElement(Expandable E)
    {
        bool Expand = !Open.Remove(E);
        if (Expand)
        {
            Open.Add(E);
        }
        for (int i = 1; i < E.transform.childCount; i++)
        {
            E.transform.GetChild(i).gameObject.SetActive(Expand);
        }
    }
}
