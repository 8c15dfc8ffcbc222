using System.Collections.Generic;
using System.Xml;
using UnityEngine;

// Runs a script at once: "<script><step …/>…</script>" or bare steps.
public static class ScriptSystem2
{
    // arg: the script's argument text (every caller passes "")
    public static void Run(GameObject core, string script, string arg)
    {
        foreach (XmlElement E in Parse(script))
        {
            ScriptStep S = ScriptStep.Create(E);
            if (S != null)
                S.Begin();
        }
    }

    // The step elements of a script text, <script> wrappers removed
    internal static List<XmlElement> Parse(string script)
    {
        List<XmlElement> Steps = new List<XmlElement>();
        XmlDocument Doc = new XmlDocument();
        Doc.LoadXml("<script>" + script + "</script>");
        Collect(Doc.DocumentElement, Steps);
        return Steps;
    }

    static void Collect(XmlElement Parent, List<XmlElement> Steps)
    {
        foreach (XmlNode N in Parent.ChildNodes)
        {
            XmlElement E = N as XmlElement;
            if (E == null)
                continue;
            if (E.Name == "script")
                Collect(E, Steps);
            else
                Steps.Add(E);
        }
    }
}
