using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// The asset information panel: Values holds the value rows; each PropLinks ties a property
// (Name on object G) to the text T that shows its value.
public class NewUIMode : MonoBehaviour
{
    public class PropLinks
    {
        public string Name;
        public GameObject G;
        public Text T;
    }

    public GameObject Values;
    public List<PropLinks> PropertiesToUpdate = new List<PropLinks>();

    List<SharedVariable> Vars = new List<SharedVariable>();

    // One row under Values per SharedVariable in the asset: its Image (UIItemSelect highlights it), its name and its value
    public void Show(GameObject asset)
    {
        foreach (PropLinks P in PropertiesToUpdate)
            Destroy(P.T.transform.parent.gameObject);
        PropertiesToUpdate.Clear();
        Vars.Clear();
        foreach (SharedVariable V in asset.GetComponentsInChildren<SharedVariable>())
        {
            GameObject Row = new GameObject(V.Name);
            Row.AddComponent<Image>();
            Row.transform.SetParent(Values.transform, false);
            Row.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -30 * Vars.Count);
            RowText(Row, "Name").text = V.Name;
            PropLinks P = new PropLinks();
            P.Name = V.Name;
            P.G = V.gameObject;
            P.T = RowText(Row, "Value");
            P.T.text = V.Value;
            PropertiesToUpdate.Add(P);
            Vars.Add(V);
        }
    }

    static Text RowText(GameObject row, string name)
    {
        GameObject G = new GameObject(name);
        G.transform.SetParent(row.transform, false);
        return G.AddComponent<Text>();
    }

    // The values are kept current while the window is open
    void Update()
    {
        for (int i = 0; i < Vars.Count; i++)
            PropertiesToUpdate[i].T.text = Vars[i].Value;
    }
}
