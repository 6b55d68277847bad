// SiteServer.cs: a replacement of the viewer's web server; every reply is computed from the site folder at request time.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml.Linq;

namespace WebServer
{
    public class SiteServer : IDisposable
    {
        private const string FilePrefix = "/s/default/";

        private readonly string root;
        private HttpListener listener;

        public SiteServer(string siteFolder)
        {
            root = Path.GetFullPath(siteFolder).TrimEnd(Path.DirectorySeparatorChar);
        }

        public void Start(int port)
        {
            listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Prefixes.Add("http://localhost:" + port + "/");
            listener.Start();
            Thread thread = new Thread(Listen);
            thread.IsBackground = true;
            thread.Start(listener);
        }

        public void Stop()
        {
            if (listener != null)
            {
                listener.Close();
                listener = null;
            }
        }

        public void Dispose()
        {
            Stop();
        }

        private void Listen(object state)
        {
            HttpListener l = (HttpListener)state;
            while (l.IsListening)
            {
                try
                {
                    HttpListenerContext context = l.GetContext();
                    ThreadPool.QueueUserWorkItem(c => Handle((HttpListenerContext)c), context);
                }
                catch (Exception)
                {
                    // Stop closes the listener, which ends a pending GetContext with an exception.
                }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerResponse response = context.Response;
            try
            {
                NameValueCollection p = Parameters(context.Request);
                string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
                XElement reply = null;
                if (path.StartsWith(FilePrefix))
                {
                    string file = SiteFile(path.Substring(FilePrefix.Length));
                    if (file != null)
                    {
                        string ext = Path.GetExtension(file).ToLowerInvariant();
                        string type = ext == ".png" ? "image/png" : ext == ".xml" ? "text/xml" : "application/octet-stream";
                        Send(response, 200, type, File.ReadAllBytes(file));
                        return;
                    }
                }
                else if (path == "/api/360/scenes")
                {
                    reply = ScenesReply();
                }
                else if (path == "/api/360/assets")
                {
                    reply = AssetsReply(p["idlist"]);
                }
                else if (path == "/api/360/camerasearch")
                {
                    reply = CameraSearchReply(p["query"]);
                }
                else if (path == "/api/360/route")
                {
                    reply = RouteReply(p["from"], p["to"]);
                }
                else if (path == "/api/360/alerts")
                {
                    reply = AlertsReply();
                }

                if (reply == null)
                {
                    Send(response, 404, "text/plain", new byte[0]);
                }
                else
                {
                    Send(response, 200, "text/xml", Encoding.UTF8.GetBytes(reply.ToString(SaveOptions.DisableFormatting)));
                }
            }
            catch (Exception e)
            {
                try
                {
                    Send(response, 500, "text/plain", Encoding.UTF8.GetBytes(e.Message));
                }
                catch (Exception)
                {
                }
            }
        }

        // The query string and a POSTed url-encoded form, merged; the form wins on a shared name.
        private static NameValueCollection Parameters(HttpListenerRequest request)
        {
            NameValueCollection p = HttpUtility.ParseQueryString(request.Url.Query);
            if (request.HasEntityBody)
            {
                using (StreamReader reader = new StreamReader(request.InputStream, request.ContentEncoding))
                {
                    NameValueCollection form = HttpUtility.ParseQueryString(reader.ReadToEnd());
                    foreach (string key in form.AllKeys)
                    {
                        if (key != null)
                        {
                            p.Set(key, form[key]);
                        }
                    }
                }
            }
            return p;
        }

        private static void Send(HttpListenerResponse response, int status, string type, byte[] body)
        {
            response.StatusCode = status;
            response.ContentType = type;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }

        // The full path of an existing file inside the site folder, or null.
        private string SiteFile(string relative)
        {
            string full = Path.GetFullPath(Path.Combine(root, (relative ?? string.Empty).TrimStart('/', '\\')));
            return full.StartsWith(root + Path.DirectorySeparatorChar) && File.Exists(full) ? full : null;
        }

        private List<XElement> Load(string file, string element)
        {
            return XDocument.Load(Path.Combine(root, file)).Root.Elements(element).ToList();
        }

        private List<string> HotspotIds(XElement scene)
        {
            string file = SiteFile((string)scene.Attribute("pano"));
            if (file == null)
            {
                return new List<string>();
            }
            return XDocument.Load(file).Descendants("hotspot").Select(h => (string)h.Element("id") ?? string.Empty).ToList();
        }

        private static bool Names(XElement asset, string text)
        {
            return text == (string)asset.Attribute("id") || text == (string)asset.Attribute("lookup");
        }

        private XElement ScenesReply()
        {
            string[] names = { "id", "name", "texture", "pano", "x", "y", "z", "north" };
            return new XElement("scenes", Load("scenes.xml", "scene").Select(s =>
                new XElement("scene", names.Select(n => new XAttribute(n, (string)s.Attribute(n) ?? string.Empty)))));
        }

        private XElement AssetsReply(string idlist)
        {
            List<XElement> scenes = Load("scenes.xml", "scene");
            List<XElement> assets = Load("assets.xml", "asset");
            XElement reply = new XElement("assets");
            foreach (string item in (idlist ?? string.Empty).Split(','))
            {
                XElement scene = scenes.FirstOrDefault(s => (string)s.Attribute("id") == item);
                XElement asset = assets.FirstOrDefault(a => Names(a, item));
                if (scene != null)
                {
                    string id = (string)scene.Attribute("id");
                    reply.Add(new XElement("asset", new XAttribute("lookup", item), new XAttribute("id", id),
                        new XAttribute("scene", id), (string)scene.Attribute("name")));
                }
                else if (asset != null)
                {
                    reply.Add(new XElement("asset", new XAttribute("lookup", item), new XAttribute("id", (string)asset.Attribute("id")), asset.Value));
                }
            }
            return reply;
        }

        private XElement CameraSearchReply(string query)
        {
            string id = (query ?? string.Empty).TrimStart('#');
            XElement asset = Load("assets.xml", "asset").FirstOrDefault(a => (string)a.Attribute("id") == id);
            XElement reply = new XElement("scenes");
            if (asset == null)
            {
                return reply;
            }
            foreach (XElement scene in Load("scenes.xml", "scene"))
            {
                if (HotspotIds(scene).Any(h => Names(asset, h)))
                {
                    reply.Add(new XElement("scene", new XElement("id", (string)scene.Attribute("id")),
                        new XElement("name", (string)scene.Attribute("name")), new XElement("lookatid", id)));
                }
            }
            return reply;
        }

        // Breadth first from A over the links of each scene's hotspot file, neighbours in scene list order.
        private XElement RouteReply(string from, string to)
        {
            List<XElement> scenes = Load("scenes.xml", "scene");
            List<string> ids = scenes.Select(s => (string)s.Attribute("id")).ToList();
            XElement reply = new XElement("route");
            if (from == null || to == null || !ids.Contains(from) || !ids.Contains(to))
            {
                return reply;
            }

            Dictionary<string, List<string>> links = scenes.ToDictionary(s => (string)s.Attribute("id"), HotspotIds);
            Dictionary<string, string> previous = new Dictionary<string, string> { { from, null } };
            Queue<string> queue = new Queue<string>();
            queue.Enqueue(from);
            while (queue.Count > 0 && !previous.ContainsKey(to))
            {
                string current = queue.Dequeue();
                foreach (string next in ids.Where(i => links[current].Contains(i) && !previous.ContainsKey(i)))
                {
                    previous[next] = current;
                    queue.Enqueue(next);
                }
            }

            List<string> chain = new List<string>();
            for (string at = previous.ContainsKey(to) ? to : null; at != null; at = previous[at])
            {
                chain.Insert(0, at);
            }
            reply.Add(chain.Select(i => new XElement("point", new XAttribute("id", i))));
            return reply;
        }

        private XElement AlertsReply()
        {
            return new XElement("alerts", Load("alerts.xml", "alert").Select(a =>
                new XElement("alert", new XAttribute("asset", (string)a.Attribute("asset") ?? string.Empty), a.Value)));
        }
    }
}
