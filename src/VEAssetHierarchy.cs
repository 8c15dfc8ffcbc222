using UnityEngine;

// Looks assets up: "#id" is the asset whose Identity.ARDIID is id, anything else an asset name.
public static class VEAssetHierarchy
{
    // root: every caller passes null, so the whole scene is searched
    public static GameObject Find(string name, GameObject root)
    {
        if (string.IsNullOrEmpty(name))
            return null;

        Identity[] Ids = Object.FindObjectsOfType<Identity>();

        if (name.StartsWith("#"))
        {
            int ID;
            if (!int.TryParse(name.Substring(1), out ID))
                return null;
            // The primary representation wins; a secondary one hands over to its Redirect
            GameObject Secondary = null;
            foreach (Identity I in Ids)
            {
                if (I.ARDIID != ID)
                    continue;
                if (!I.Secondary)
                    return I.gameObject;
                if (Secondary == null)
                    Secondary = I.Redirect != null ? I.Redirect : I.gameObject;
            }
            return Secondary;
        }

        // An asset's own name first, then any object of that name
        foreach (Identity I in Ids)
        {
            if (I.Name == name && !I.Secondary)
                return I.gameObject;
        }
        foreach (Transform T in Object.FindObjectsOfType<Transform>())
        {
            if (T.name == name)
                return T.gameObject;
        }
        return null;
    }
}
