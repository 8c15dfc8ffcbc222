using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

// Connection to the ARDI web server (lives on the DataCore).
public class ARDIServer : MonoBehaviour
{
    // One ARDI property definition
    public class Prop
    {
        public int ID;
        public string Name;
        public string Type;     //"AOE" is special
    }

    // One ARDI relationship type
    public class Rel
    {
        public string Name;
        public string Style;    //"physical" ones can be drawn
        public string Upstream;
        public string Downstream;
        public Color Colour;
    }

    public string WebServerURL = "127.0.0.1";   //Host (and port), no scheme
    public string Username = string.Empty;
    public string Password = string.Empty;
    public bool IsEditor;

    public List<Prop> ARDIProperties = new List<Prop>();
    public List<Rel> ARDIRelationships = new List<Rel>();

    // The same host under its other name
    public string WebURL
    {
        // Both names read and write the same field.
        get { return WebServerURL; }
        set { WebServerURL = value; }
    }

    // Downloads the property and relationship catalogues
    void Start()
    {
        // Both requests run as separate coroutines and may finish in either order. Each list stays
        // empty until its reply arrives, and stays empty for good if the call fails.
        CallAPI("properties", LoadProperties);
        CallAPI("relationships", LoadRelationships);
    }

    void LoadProperties(string xml)
    {
        ARDIProperties.Clear();
        foreach (XmlElement E in Catalogue(xml, "property"))
            ARDIProperties.Add(new Prop { ID = int.Parse(E.GetAttribute("id")), Name = E.GetAttribute("name"), Type = E.GetAttribute("type") });
    }

    void LoadRelationships(string xml)
    {
        ARDIRelationships.Clear();
        foreach (XmlElement E in Catalogue(xml, "relationship"))
        {
            // "#" is stripped, so "#a0b0c0" and "a0b0c0" both become six characters. Any other
            // length, including a missing attribute, gives white.
            string C = E.GetAttribute("colour").TrimStart('#');
            Color Colour = C.Length == 6 ? TrainingEnvBuild.HexToRGB(C) : new Color(1, 1, 1);
            ARDIRelationships.Add(new Rel { Name = E.GetAttribute("name"), Style = E.GetAttribute("style"), Upstream = E.GetAttribute("upstream"), Downstream = E.GetAttribute("downstream"), Colour = Colour });
        }
    }

    internal static XmlNodeList Catalogue(string xml, string item)
    {
        XmlDocument Doc = new XmlDocument();
        // A malformed reply throws XmlException. GetElementsByTagName matches elements at any
        // depth.
        Doc.LoadXml(xml);
        return Doc.GetElementsByTagName(item);
    }

    // Calls http://host/api/<call> and hands the reply text to callback
    public void CallAPI(string call, Action<string> callback)
    {
        StartCoroutine(Call(call, callback));
    }

    IEnumerator Call(string call, Action<string> callback)
    {
        WWW www = new WWW("http://" + WebServerURL + "/api/" + call);
        yield return www;
        // On error the callback is never called.
        if (www.error != null)
        {
            Debug.LogError("API call " + call + " failed: " + www.error);
            yield break;
        }
        if (callback != null)
            callback(www.text);
    }
}
