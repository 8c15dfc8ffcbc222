using UnityEngine;

// Index entry of a built environment: asset ID is GameObject G (Bound = made by a binding).
public class ObjectIndex
{
    public int ID;
    public GameObject G;
    public bool Bound;

    public ObjectIndex(int id, GameObject g)
    {
        ID = id;
        G = g;
    }
}
