// Stand-in for the web API server: the asset, location, relationship and behaviour paths.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

public partial class WebApiServer
{
    partial void AddEnvRoutes()
    {
        Routes["GET /api/assets"] = r => Reply.Text(string.Join("\n", AssetIds()));
        Routes["GET /api/assetdetails"] = r => Found(AssetDetails(Arg(r.Query, "id")));
        Routes["POST /api/setlocation"] = SetLocation;
        Routes["GET /api/properties"] = r => Found(Read("properties.xml"));
        Routes["GET /api/relationships"] = r => Found(Read("relationships.xml"));
        Routes["GET /api/relations"] = r => Found(Read("relations.xml") ?? "<relations />");
        Routes["GET /api/asset/copybehaviours"] = CopyBehaviours;
    }

    static string Arg(Dictionary<string, string> d, string k)
    {
        string v;
        return d.TryGetValue(k, out v) ? v : string.Empty;
    }

    static Reply Found(string s)
    {
        if (s != null)
            return Reply.Text(s);
        Reply r = Reply.Text("Not Found");
        r.Status = 404;
        return r;
    }

    // ids of the stored asset details (assets/<id>.xml)
    IEnumerable<int> AssetIds()
    {
        string dir = Path.Combine(dataDir, "assets");
        if (!Directory.Exists(dir))
            return new int[0];
        List<int> ids = new List<int>();
        foreach (string f in Directory.GetFiles(dir, "*.xml"))
        {
            int id;
            if (int.TryParse(Path.GetFileNameWithoutExtension(f), out id))
                ids.Add(id);
        }
        ids.Sort();
        return ids;
    }

    // The asset's details XML; a location stored by setlocation replaces its LOCATION ("pos|scale|qx,qy,qz,qw")
    string AssetDetails(string id)
    {
        string xml = Read("assets/" + id + ".xml");
        string loc = Read("locations/" + id);
        if (loc == null)
            return xml;
        Dictionary<string, string> f = new Dictionary<string, string>();
        foreach (string line in loc.Split('\n'))
        {
            int eq = line.IndexOf('=');
            if (eq > 0)
                f[line.Substring(0, eq)] = line.Substring(eq + 1);
        }
        float[] e = Arg(f, "rotation").Split(',').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
        UnityEngine.Quaternion q = UnityEngine.Quaternion.Euler(e[0], e[1], e[2]);
        string quat = string.Join(",", new[] { q.x, q.y, q.z, q.w }.Select(v => v.ToString(CultureInfo.InvariantCulture)));

        XmlDocument doc = new XmlDocument();
        doc.LoadXml(xml ?? "<asset><id>" + id + "</id><properties /></asset>");
        XmlNode props = doc.GetElementsByTagName("properties")[0];
        // the editor posts (x, site y, height); the location holds the scene's (x, height, site y)
        string[] p = Arg(f, "position").Split(',');
        SetProperty(doc, props, "LOCATION", p[0] + "," + p[2] + "," + p[1] + "|" + Arg(f, "scale") + "|" + quat);
        SetProperty(doc, props, "OFFSETS", Arg(f, "offsets"));
        return doc.OuterXml;
    }

    static void SetProperty(XmlDocument doc, XmlNode props, string type, string text)
    {
        XmlElement p = null;
        foreach (XmlNode n in props.ChildNodes)
            if (n is XmlElement && ((XmlElement)n).GetAttribute("type") == type)
                p = (XmlElement)n;
        if (p == null)
        {
            p = doc.CreateElement("property");
            p.SetAttribute("type", type);
            props.AppendChild(p);
        }
        p.InnerText = text;
    }

    // Stores the posted fields as EditorMode sends them, one "name=value" a line
    Reply SetLocation(Request r)
    {
        string id = Arg(r.Form, "id");
        StringBuilder sb = new StringBuilder();
        foreach (string k in new[] { "id", "position", "rotation", "scale", "offsets" })
            sb.Append(k + "=" + Arg(r.Form, k) + "\n");
        Write("locations/" + id, sb.ToString());
        return Reply.Text("Saved " + id);
    }

    // Behaviours live in the assets' model details (ModelDetails); to's binding is kept
    Reply CopyBehaviours(Request r)
    {
        string from = Arg(r.Query, "from"), to = Arg(r.Query, "to");
        string src = ModelDetails(from) ?? string.Empty, dst = ModelDetails(to) ?? string.Empty;
        string binding = Element(dst, "binding") ?? "<binding></binding>";
        string behaviours = Element(src, "behaviours") ?? "<behaviours></behaviours>";
        Write("details/" + to + ".xml", binding + "\r\n" + behaviours);
        return Reply.Text("Copied behaviours " + from + " -> " + to);
    }

    static string Element(string xml, string tag)
    {
        Match m = Regex.Match(xml, "<" + tag + @"\b[^>]*/>|<" + tag + @"\b.*?</" + tag + ">", RegexOptions.Singleline);
        return m.Success ? m.Value : null;
    }
}
