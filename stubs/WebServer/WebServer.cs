// Stand-in for the game's log server and cross-promotion server: log.php keeps the play records in
// logs.txt in its folder (one JSON record a line), and every other path is a file of that folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

public sealed class WebServer : IDisposable
{
    // The record's columns that are numbers; the rest are kept as the text posted.
    static readonly string[] Numbers = { "game", "level", "time", "movements", "movementsleft", "coins", "gems", "remainingtime" };

    readonly HttpListener listener = new HttpListener();
    readonly string folder;

    /// <summary>Serves http://address/ (host:port) from folder until disposed.</summary>
    public WebServer(string address, string folder)
    {
        this.folder = Path.GetFullPath(folder);
        Directory.CreateDirectory(this.folder);
        listener.Prefixes.Add("http://" + address + "/");
        listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    public static void Main(string[] args)
    {
        if (args.Length != 2)
        {
            Console.WriteLine("usage: WebServer host:port folder");
            return;
        }
        new WebServer(args[0], args[1]);
        Console.WriteLine("Serving http://" + args[0] + "/ from " + Path.GetFullPath(args[1]));
        Thread.Sleep(Timeout.Infinite);
    }

    public void Dispose()
    {
        listener.Close();
    }

    void Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = listener.GetContext();
            }
            catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
            {
                return;
            }
            using (var response = context.Response)
            {
                var path = context.Request.Url.AbsolutePath;
                Console.WriteLine(context.Request.HttpMethod + " " + path);
                string text = null;
                if (path.EndsWith("/log.php"))
                {
                    text = Log(Form(context.Request));
                }
                else
                {
                    var file = Path.GetFullPath(Path.Combine(folder, WebUtility.UrlDecode(path).TrimStart('/')));
                    if (file.StartsWith(folder + Path.DirectorySeparatorChar) && File.Exists(file))
                    {
                        var bytes = File.ReadAllBytes(file);
                        response.OutputStream.Write(bytes, 0, bytes.Length);
                        continue;
                    }
                    response.StatusCode = 404;
                    text = "404 Not Found";
                }
                if (text == null)
                {
                    response.StatusCode = 400;
                    text = "unknown operation";
                }
                var body = Encoding.UTF8.GetBytes(text);
                response.OutputStream.Write(body, 0, body.Length);
            }
        }
    }

    static Dictionary<string, string> Form(HttpListenerRequest request)
    {
        var form = new Dictionary<string, string>();
        var body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
        foreach (var pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            var parts = pair.Split('=', 2);
            form[WebUtility.UrlDecode(parts[0])] = parts.Length > 1 ? WebUtility.UrlDecode(parts[1]) : "";
        }
        return form;
    }

    // savelog answers 0; select the records of the game and level in the modes asked for; average
    // their minimum, maximum and mean time, moves, coins and gems in a one-element array.
    string Log(Dictionary<string, string> form)
    {
        var file = Path.Combine(folder, "logs.txt");
        form.TryGetValue("operation", out var operation);
        if (operation == "savelog")
        {
            var record = new JsonObject();
            foreach (var field in form.Where(f => f.Key != "operation"))
                record[field.Key] = Numbers.Contains(field.Key) && int.TryParse(field.Value, out var n) ? JsonValue.Create(n) : JsonValue.Create(field.Value);
            File.AppendAllText(file, record.ToJsonString() + "\n");
            return "0";
        }
        var modes = new[] { "gamemode1", "gamemode2", "gamemode3" }.Select(m => form.GetValueOrDefault(m, "")).Where(m => m != "").ToList();
        var records = (File.Exists(file) ? File.ReadAllLines(file) : new string[0])
            .Select(line => JsonNode.Parse(line).AsObject())
            .Where(r => r["game"]?.ToString() == form.GetValueOrDefault("game") && r["level"]?.ToString() == form.GetValueOrDefault("level")
                && modes.Contains(r["gamemode"]?.ToString()))
            .ToList();
        if (operation == "select")
            return new JsonArray(records.Select(r => (JsonNode)r.DeepClone()).ToArray()).ToJsonString();
        if (operation != "average")
            return null;
        var average = new JsonObject();
        foreach (var (name, column) in new[] { ("Time", "time"), ("Moves", "movements"), ("Coins", "coins"), ("Gems", "gems") })
        {
            var values = records.Select(r => (double?)(double)r[column]).ToList();
            average["Min" + name] = values.Min();
            average["Max" + name] = values.Max();
            average["Avg" + name] = values.Average();
        }
        return new JsonArray(average).ToJsonString();
    }
}
