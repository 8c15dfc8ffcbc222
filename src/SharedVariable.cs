using System.Collections.Generic;
using UnityEngine;

// A named live value on an asset; Set passes a new value on to the users that Depend on it.
public class SharedVariable : SharedProperty, IAttribute
{
    public string Value = "0";
    public string Format = "{0}";   //"|0|min|max" is digital (a leading '|' is not animatable)
    public float Minimum = 0;
    public float Maximum = 100;
    public bool Animatable = true;
    public bool Visible = true;     //false hides it in the scene manager

    internal List<ISharedPropertyUser> Users = new List<ISharedPropertyUser>();

    public void Set(string value, bool notify)
    {
        Value = value;
        if (notify)
            Notify();
    }

    internal void Notify()
    {
        foreach (ISharedPropertyUser U in Users.ToArray())
        {
            // A user that was destroyed is dropped
            if (U is Object && (Object)U == null)
            {
                Users.Remove(U);
                continue;
            }
            U.PropertyUpdated();
        }
    }
}
