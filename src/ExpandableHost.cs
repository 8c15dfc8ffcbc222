using UnityEngine;

// Owner of the Expandables. The tool calls ToggleElement once on each new effect card, to open it: the children
// after the header are shown (nothing closes a card again)
public class ExpandableHost : MonoBehaviour
{
    public void ToggleElement(Expandable E)
    {
        for (int i = 1; i < E.transform.childCount; i++)
        {
            E.transform.GetChild(i).gameObject.SetActive(true);
        }
    }
}
