// Stand-in for the web API server (/api/... over HTTP on 127.0.0.1): keeps what is posted as files under a data dir.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public partial class WebApiServer
{
    public class Request
    {
        public string Method, Path;
        public Dictionary<string, string> Query, Form;
    }

    public class Reply
    {
        public int Status = 200;
        public string ContentType = "text/plain";
        public byte[] Body;

        public static Reply Text(string s)
        {
            return new Reply { Body = Encoding.UTF8.GetBytes(s) };
        }
    }

    // "GET /api/x" -> handler; Read, Write and the handlers run under a lock on it
    public Dictionary<string, Func<Request, Reply>> Routes = new Dictionary<string, Func<Request, Reply>>();

    readonly string dataDir;
    HttpListener listener;

    public WebApiServer(string dataDir)
    {
        this.dataDir = Path.GetFullPath(dataDir);
        Directory.CreateDirectory(this.dataDir);
        if (Directory.GetFileSystemEntries(this.dataDir).Length == 0)
            CopySeed();
        AddEnvRoutes();
        AddModelRoutes();
    }

    partial void AddEnvRoutes();
    partial void AddModelRoutes();

    // Seed data: data/ beside the binary, else stubs/Server/data up the tree from it
    void CopySeed()
    {
        string seed = Path.Combine(AppContext.BaseDirectory, "data");
        for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null && !Directory.Exists(seed); d = d.Parent)
            seed = Path.Combine(d.FullName, "stubs", "Server", "data");
        if (!Directory.Exists(seed) || Path.GetFullPath(seed) == dataDir)
            return;
        foreach (string f in Directory.GetFiles(seed, "*", SearchOption.AllDirectories))
        {
            string to = Path.Combine(dataDir, Path.GetRelativePath(seed, f));
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.Copy(f, to);
        }
    }

    public string Read(string key)
    {
        string f = Path.Combine(dataDir, key);
        lock (Routes)
            return File.Exists(f) ? File.ReadAllText(f) : null;
    }

    public void Write(string key, string value)
    {
        string f = Path.Combine(dataDir, key);
        lock (Routes)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(f));
            File.WriteAllText(f, value);
        }
    }

    public int Start(int port)
    {
        for (int tries = 0; ; tries++)
        {
            int p = port;
            if (p == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                p = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + p + "/");
            try
            {
                listener.Start();
            }
            catch (HttpListenerException)
            {
                if (port != 0 || tries > 5)
                    throw;
                continue;
            }
            HttpListener started = listener;
            new Thread(() => Serve(started)) { IsBackground = true }.Start();
            return p;
        }
    }

    public void Stop()
    {
        if (listener == null)
            return;
        listener.Close();
        listener = null;
    }

    void Serve(HttpListener l)
    {
        while (l.IsListening)
        {
            HttpListenerContext ctx;
            try
            {
                ctx = l.GetContext();
            }
            catch (Exception)
            {
                return;
            }
            Reply reply;
            try
            {
                reply = Handle(ctx.Request);
            }
            catch (Exception e)
            {
                reply = Reply.Text(e.Message);
                reply.Status = 500;
            }
            try
            {
                ctx.Response.StatusCode = reply.Status;
                ctx.Response.ContentType = reply.ContentType;
                byte[] body = reply.Body ?? new byte[0];
                ctx.Response.ContentLength64 = body.Length;
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            }
            catch (Exception)
            {
            }
        }
    }

    Reply Handle(HttpListenerRequest r)
    {
        Request req = new Request { Method = r.HttpMethod, Path = r.Url.AbsolutePath, Query = ParseForm(r.Url.Query.TrimStart('?')) };
        string body = string.Empty;
        if (r.HasEntityBody)
            using (StreamReader sr = new StreamReader(r.InputStream, Encoding.UTF8))
                body = sr.ReadToEnd();
        req.Form = (r.ContentType ?? string.Empty).StartsWith("application/x-www-form-urlencoded") ? ParseForm(body) : new Dictionary<string, string>();
        lock (Routes)
        {
            Func<Request, Reply> h;
            return Routes.TryGetValue(req.Method + " " + req.Path, out h) ? h(req) : Found(null);
        }
    }

    static Dictionary<string, string> ParseForm(string s)
    {
        Dictionary<string, string> d = new Dictionary<string, string>();
        foreach (string pair in s.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            int eq = pair.IndexOf('=');
            string k = eq < 0 ? pair : pair.Substring(0, eq);
            string v = eq < 0 ? string.Empty : pair.Substring(eq + 1);
            d[WebUtility.UrlDecode(k)] = WebUtility.UrlDecode(v);
        }
        return d;
    }
}
