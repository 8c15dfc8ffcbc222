using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Pinned values: each pin is a row under this panel showing its variable's live value.
public class PinnedUI : MonoBehaviour
{
    public class MyPin
    {
        public SharedVariable Var;
    }

    List<MyPin> pins = new List<MyPin>();
    List<Text> rows = new List<Text>();

    // A property that is not a SharedVariable arrives as null and is not pinned
    public void AddTag(SharedVariable v)
    {
        if (v == null)
            return;
        MyPin p = new MyPin();
        p.Var = v;
        pins.Add(p);

        GameObject row = new GameObject(v.Name);
        row.transform.SetParent(transform, false);
        rows.Add(row.AddComponent<Text>());
    }

    public List<MyPin> GetList()
    {
        return pins;
    }

    void Update()
    {
        for (int i = 0; i < pins.Count; i++)
            rows[i].text = pins[i].Var.Name + ": " + pins[i].Var.Value;
    }
}
