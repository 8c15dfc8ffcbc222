using UnityEngine;

// Context-menu action that shows the dashboard of asset ItemID; Name is its caption.
public class ShowDashboard : MonoBehaviour
{
    public string ItemID;
    public string Name;
}
