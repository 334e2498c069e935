// Stand-in for the app's website, which can't be had here: a small HTTP server that computes
// every JSON list the app reads, and the player page, from data.json beside it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace Website
{
    public static class Server
    {
        static JObject data;

        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://localhost:8080/";
            Start(prefix);
            Console.WriteLine("Listening on " + prefix);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Loads data.json and answers on prefix (such as "http://localhost:8080/") in the background.
        /// </summary>
        public static HttpListener Start(string prefix)
        {
            data = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data.json")));
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    try { Answer(listener.GetContext()); }
                    catch (HttpListenerException) { }
                    catch (ObjectDisposedException) { }
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        static void Answer(HttpListenerContext context)
        {
            string name = context.Request.Url.Segments.Last();
            int.TryParse(context.Request.QueryString["id"], out int id);
            string body = Body(name, id, context.Request.QueryString["ref"]);
            if (body == null)
                context.Response.StatusCode = 404;
            else
            {
                context.Response.ContentType = name == "membed.php" ? "text/html; charset=utf-8" : "application/json; charset=utf-8";
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            context.Response.Close();
        }

        static IEnumerable<JObject> Comics => data["comics"].Children<JObject>();
        static IEnumerable<JObject> Series => data["series"].Children<JObject>();
        static IEnumerable<JObject> Authors => data["authors"].Children<JObject>();

        static string Body(string name, int id, string reference)
        {
            switch (name)
            {
                case "process_app_listBD_recent.php":
                    return List(Comics.OrderByDescending(c => (string)c["date"]).Select(Comic));
                case "process_app_listPop.php":
                    return List(Comics.OrderByDescending(c => (int)c["views"]).Select(Comic));
                case "process_app_listTrends.php":
                    return List(Comics.Where(c => (bool)c["onTop"]).OrderByDescending(c => (string)c["date"]).Select(Comic));
                case "process_app_listSeries.php":
                    return List(Series.Select(Serie));
                case "process_app_listOne.php":
                    return List(Comics.Where(c => c["serie"] == null && (string)c["kind"] != "rp").Select(Comic));
                case "process_app_listRP.php":
                    return List(Comics.Where(c => (string)c["kind"] == "rp").Select(Comic));
                case "process_app_listBD_mini.php":
                    return List(Comics.Select(Mini));
                case "process_app_listAuthors.php":
                    return List(Authors.Select(Author));
                case "process_app_infoAuthor.php":
                    return List(Authors.Where(a => (int)a["id"] == id).Select(Author));
                case "process_app_listComicsAuthor.php":
                    return List(Series.Where(s => (int)s["authorId"] == id).Select(s => With(Serie(s), "type", "album"))
                        .Concat(Comics.Where(c => (int)c["authorId"] == id && c["serie"] == null).Select(c => With(Comic(c), "type", (string)c["kind"]))));
                case "process_app_Serie.php":
                    return List(Comics.Where(c => (int?)c["serie"] == id).Select(c => With(Comic(c), "name", (string)Series.First(s => (int)s["id"] == id)["name"])));
                case "membed.php":
                    JObject comic = Comics.FirstOrDefault(c => (string)c["ref"] == reference);
                    if (comic == null)
                        return "";
                    string title = WebUtility.HtmlEncode((string)comic["title"]);
                    return "<html><head><meta charset=\"utf-8\"><title>" + title + "</title></head><body><h1>" + title
                        + "</h1><img src=\"turbomedia/" + comic["authorId"] + "/" + reference + "/" + comic["filePath"] + "\"></body></html>";
            }
            return null;
        }

        // A JSON array whose text fields are HTML-encoded; no entry at all gives an empty body.
        static string List(IEnumerable<JObject> entries)
        {
            JArray array = new JArray(entries);
            if (array.Count == 0)
                return "";
            foreach (JValue value in array.Descendants().OfType<JValue>().Where(v => v.Type == JTokenType.String))
                value.Value = WebUtility.HtmlEncode((string)value.Value);
            return array.ToString();
        }

        static JObject With(JObject entry, string name, string value)
        {
            entry[name] = value;
            return entry;
        }

        static string AuthorName(JToken authorId) => (string)Authors.First(a => (int)a["id"] == (int)authorId)["name"];

        static JObject Comic(JObject c) => new JObject
        {
            ["filePath"] = c["filePath"], ["authorId"] = c["authorId"], ["turbofileRef"] = c["ref"],
            ["title"] = c["title"], ["subtitle"] = c["subtitle"], ["albumId"] = (string)c["serie"],
            ["author"] = AuthorName(c["authorId"]), ["mobileProof"] = true, ["onTop"] = c["onTop"]
        };

        // The search's short form: no subtitle, and the small cover's "mini_" file name.
        static JObject Mini(JObject c)
        {
            JObject entry = Comic(c);
            entry.Remove("subtitle");
            entry["filePath"] = "mini_" + c["filePath"];
            return entry;
        }

        static JObject Serie(JObject s) => new JObject
        {
            ["filePath"] = s["filePath"], ["authorId"] = s["authorId"], ["turbofileRef"] = "albums",
            ["title"] = s["name"], ["subtitle"] = "", ["albumId"] = (string)s["id"],
            ["author"] = AuthorName(s["authorId"]), ["mobileProof"] = true, ["onTop"] = false
        };

        static JObject Author(JObject a) => new JObject
        {
            ["authorId"] = a["id"], ["name"] = a["name"], ["photo"] = a["photo"], ["description"] = a["description"],
            ["count"] = Comics.Count(c => (int)c["authorId"] == (int)a["id"])
        };
    }
}
