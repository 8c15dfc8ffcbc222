// Stand-in for the web API server: the model tweak tool's paths (/api/vemodeldetails and the model files it names).
using System.IO;
using System.Text.RegularExpressions;

public partial class WebApiServer
{
    // Keyed by asset id: models/<model id>.xml holds a model's details (<model>, <metadata>, any default
    // <binding>/<behaviours>); a POST keeps its content (<binding> + <behaviours>) in details/<asset id>.xml, served in their place
    partial void AddModelRoutes()
    {
        Routes["GET /api/vemodeldetails"] = r => Found(ModelDetails(Arg(r.Query, "id")));
        Routes["POST /api/vemodeldetails"] = r =>
        {
            Write("details/" + Arg(r.Form, "id") + ".xml", Arg(r.Form, "content"));
            return Reply.Text("Saved model details " + Arg(r.Form, "id"));
        };

        // The geometry and skin files the details name ("/models/1.obj") are served as they are
        string dir = Path.Combine(dataDir, "models");
        if (!Directory.Exists(dir))
            return;
        foreach (string f in Directory.GetFiles(dir, "*.xml"))
        {
            foreach (Match m in Regex.Matches(File.ReadAllText(f), @"<(geometry|skin|skinpath)>\s*(/[^<\s]+)\s*</"))
            {
                string file = Path.Combine(dataDir, m.Groups[2].Value.TrimStart('/'));
                Routes["GET " + m.Groups[2].Value] = r => File.Exists(file) ? new Reply { Body = File.ReadAllBytes(file) } : Found(null);
            }
        }
    }

    // Asset id's details: its model's (the modelid of assets/<id>.xml) with the binding and behaviours saved for it
    string ModelDetails(string id)
    {
        Match model = Regex.Match(Read("assets/" + id + ".xml") ?? string.Empty, @"<modelid>\s*(\d+)\s*</modelid>");
        string xml = model.Success ? Read("models/" + model.Groups[1].Value + ".xml") : null;
        string saved = Read("details/" + id + ".xml");
        if (xml == null || saved == null)
            return xml;
        foreach (string tag in new string[] { "binding", "behaviours" })
        {
            string old = Element(xml, tag);
            if (old != null)
                xml = xml.Replace(old, string.Empty);
        }
        int end = xml.LastIndexOf("</");
        return xml.Substring(0, end) + saved + "\r\n" + xml.Substring(end);
    }
}
