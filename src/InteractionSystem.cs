using System.Collections.Generic;
using UnityEngine;

// Registry of the shared properties in the scene (lives on the DataCore).
public class InteractionSystem : MonoBehaviour
{
    static InteractionSystem Instance;

    public List<SharedProperty> Properties = new List<SharedProperty>();

    void OnEnable()
    {
        Instance = this;
    }

    void Start()
    {
        UpdateList();
    }

    // Rescans the scene for properties
    public void UpdateList()
    {
        Properties.RemoveAll(P => P == null);
        foreach (SharedProperty P in FindObjectsOfType<SharedProperty>())
        {
            if (!Properties.Contains(P))
                Properties.Add(P);
        }
    }

    // fullName is "Object.Prop", or the variable's own name where that already holds the asset ("Asset.Prop")
    public static IAttribute GetProp(string fullName)
    {
        if (Instance == null)
            return null;
        foreach (SharedProperty P in Instance.Properties)
        {
            if (P == null)
                continue;
            if (P.Name == fullName || P.gameObject.name + "." + P.Name == fullName)
                return P as IAttribute;
        }
        return null;
    }

    // Finds prop on g (or its parents), else by full name, and registers user for its updates.
    // Returns null while the property does not exist.
    public static SharedVariable Depend(GameObject g, ISharedPropertyUser user, string prop)
    {
        SharedVariable Found = null;
        for (Transform T = g != null ? g.transform : null; T != null && Found == null; T = T.parent)
        {
            foreach (SharedVariable S in T.GetComponents<SharedVariable>())
            {
                if (S.Name == prop)
                {
                    Found = S;
                    break;
                }
            }
        }
        if (Found == null)
            Found = GetProp(prop) as SharedVariable;
        if (Found != null && !Found.Users.Contains(user))
            Found.Users.Add(user);
        return Found;
    }

    // Pushes every value to its users again
    public static void Resync()
    {
        if (Instance == null)
            return;
        Instance.UpdateList();
        foreach (SharedProperty P in Instance.Properties)
        {
            SharedVariable V = P as SharedVariable;
            if (V != null)
                V.Notify();
        }
    }
}
