using System;
using System.Globalization;
using System.Xml;
using UnityEngine;

// Base of the script steps: the element <tag …/> runs as the class "script" + tag.
public class ScriptStep
{
    public XmlElement Node;

    // Runs the step
    public virtual void Begin()
    {
    }

    // A step that holds the queue returns false until it has finished
    public virtual bool Done()
    {
        return true;
    }

    protected string Attr(string name)
    {
        return Node.GetAttribute(name);
    }

    // The asset the Target attribute names ("#id" or a name); logs when there is none
    protected GameObject Target()
    {
        GameObject G = VEAssetHierarchy.Find(Attr("Target"), null);
        if (G == null)
            Debug.LogWarning("Script " + Node.Name + ": no asset " + Attr("Target"));
        return G;
    }

    // "x,y,z"
    public static Vector3 ParseVector3(string s)
    {
        string[] P = s.Split(',');
        return new Vector3(Num(P[0]), Num(P[1]), Num(P[2]));
    }

    // "x,y,z,w"
    public static Quaternion ParseQuaternion(string s)
    {
        string[] P = s.Split(',');
        return new Quaternion(Num(P[0]), Num(P[1]), Num(P[2]), Num(P[3]));
    }

    static float Num(string s)
    {
        return float.Parse(s.Trim(), CultureInfo.InvariantCulture);
    }

    internal static ScriptStep Create(XmlElement e)
    {
        Type T = Type.GetType("script" + e.Name.ToLowerInvariant());
        if (T == null || !typeof(ScriptStep).IsAssignableFrom(T))
        {
            Debug.LogWarning("Unknown script step: " + e.Name);
            return null;
        }
        ScriptStep S = (ScriptStep)Activator.CreateInstance(T);
        S.Node = e;
        return S;
    }
}
