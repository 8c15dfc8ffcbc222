using System.Collections.Generic;
using System.Security;
using System.Text;
using System.Xml;
using UnityEngine;

// Queue of script steps, filled from any thread and run on the main thread by the
// ScriptQueue on the DataCore; a step that waits (waitforclick) holds the ones after it.
public class ScriptQueue : MonoBehaviour
{
    static readonly object Lock = new object();
    static List<string> Queued = new List<string>();        //Script texts not yet read
    static List<ScriptStep> Pending = new List<ScriptStep>();
    static ScriptStep Running;

    public static void AddScript(string xml)
    {
        lock (Lock)
        {
            Queued.Add(xml);
        }
    }

    // Queues <tag name="value" … /> (values escaped)
    public static void AssembleScript(string tag, string[] attrNames, string[] attrValues)
    {
        StringBuilder SB = new StringBuilder("<" + tag);
        for (int i = 0; i < attrNames.Length; i++)
            SB.Append(" " + attrNames[i] + "=\"" + SecurityElement.Escape(attrValues[i]) + "\"");
        SB.Append(" />");
        AddScript(SB.ToString());
    }

    // The steps still to run, as script text; withRunning includes the one now running
    public static string ProcessAll(bool withRunning)
    {
        StringBuilder SB = new StringBuilder();
        if (withRunning && Running != null)
            SB.Append(Running.Node.OuterXml);
        foreach (ScriptStep S in Pending)
            SB.Append(S.Node.OuterXml);
        lock (Lock)
        {
            foreach (string X in Queued)
                SB.Append(X);
        }
        return SB.ToString();
    }

    void Update()
    {
        while (true)
        {
            if (Running != null)
            {
                if (!Running.Done())
                    return;
                Running = null;
            }
            if (Pending.Count == 0)
            {
                string[] Texts;
                lock (Lock)
                {
                    Texts = Queued.ToArray();
                    Queued.Clear();
                }
                if (Texts.Length == 0)
                    return;
                foreach (string X in Texts)
                {
                    foreach (XmlElement E in ScriptSystem2.Parse(X))
                    {
                        ScriptStep S = ScriptStep.Create(E);
                        if (S != null)
                            Pending.Add(S);
                    }
                }
                continue;
            }
            Running = Pending[0];
            Pending.RemoveAt(0);
            Running.Begin();
        }
    }

    // The queue belongs to the scene that runs it
    void OnDestroy()
    {
        lock (Lock)
        {
            Queued.Clear();
        }
        Pending.Clear();
        Running = null;
    }
}
