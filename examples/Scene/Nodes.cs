using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// What the builders make a scene of: nodes, and the controls bound to their handlers as a prefab binds them
public static class Nodes
{
    // A node under parent (none: a root); a node under a UI node (one with a RectTransform) is a UI node too
    public static GameObject Node(string name, GameObject parent = null, bool active = true)
    {
        GameObject G = new GameObject(name);
        if (parent != null)
        {
            if (parent.GetComponent<RectTransform>() != null)
                G.AddComponent<RectTransform>();
            G.transform.SetParent(parent.transform, false);
        }
        G.SetActive(active);
        return G;
    }

    public static T Node<T>(string name, GameObject parent = null) where T : Component
    {
        return Node(name, parent).AddComponent<T>();
    }

    // A 3D node at a local position
    public static Transform Node(string name, Vector3 local, Transform parent = null)
    {
        Transform T = Node(name, parent != null ? parent.gameObject : null).transform;
        T.localPosition = local;
        return T;
    }

    public static Text Label(string name, GameObject parent, string text)
    {
        Text T = Node<Text>(name, parent);
        T.text = text;
        return T;
    }

    // A button with its label, a click calling the handler
    public static Button Button(string name, GameObject parent, string label, UnityAction click)
    {
        Button B = Node<Button>(name, parent);
        Label("Text", B.gameObject, label);
        B.onClick.AddListener(click);
        return B;
    }

    // The pointer entering and leaving g calls enter and exit (an EventTrigger's entries)
    public static void Hover(GameObject g, UnityAction enter, UnityAction exit)
    {
        EventTrigger T = g.AddComponent<EventTrigger>();
        EventTrigger.Entry In = new EventTrigger.Entry(), Out = new EventTrigger.Entry();
        In.eventID = EventTriggerType.PointerEnter;
        In.callback.AddListener(e => enter());
        Out.eventID = EventTriggerType.PointerExit;
        Out.callback.AddListener(e => exit());
        T.triggers.Add(In);
        T.triggers.Add(Out);
    }
}
