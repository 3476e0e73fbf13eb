// Stand-in for the game's web servers (the sign-up/login backend and the score API), which cannot be had here.
using System.Collections.Concurrent;
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Web;

public class WebServer : IDisposable
{
    // A blank white 120 x 80 PNG, served for every GET of a .png path.
    const string PlaceholderPng =
        "iVBORw0KGgoAAAANSUhEUgAAAHgAAABQCAIAAABd+SbeAAAAfElEQVR42u3QQREAAAwCIPuX1ha7PSACKSeiQLRoRIsWjWjRiBYtGtGiES1aNKJFI1q0aESLRrRo0YgWjWjRohEtGtGiRSNaNKJFi0a0aESLFo1o0YgWLRrRohEtWjSiRSNatGhEi0a0aNGIFo1o0aIRLRrRokUjWjSi/xgwQxYR2NrwMgAAAABJRU5ErkJggg==";

    public readonly ConcurrentDictionary<string, Dictionary<string, string>> Accounts = new();
    public readonly ConcurrentDictionary<string, ConcurrentDictionary<string, int>> Scores = new();
    public readonly ConcurrentQueue<Dictionary<string, string>> Entries = new();

    readonly ConcurrentDictionary<string, bool> knownIds = new();
    readonly HttpListener listener = new();
    // GAME_WEB_STATE: the JSON file that keeps all of the above across runs; unset, memory only.
    readonly string stateFile = Environment.GetEnvironmentVariable("GAME_WEB_STATE");

    record State(Dictionary<string, Dictionary<string, string>> Accounts, List<string> KnownIds,
        Dictionary<string, Dictionary<string, int>> Scores, List<Dictionary<string, string>> Entries);

    public static WebServer Start(string baseUrl)
    {
        var server = new WebServer();
        server.Load();
        server.listener.Prefixes.Add(baseUrl.EndsWith("/") ? baseUrl : baseUrl + "/");
        server.listener.Start();
        new Thread(server.Listen) { IsBackground = true }.Start();
        return server;
    }

    public void Dispose() => listener.Close();

    void Load()
    {
        if (string.IsNullOrEmpty(stateFile) || !File.Exists(stateFile)) return;
        var state = JsonSerializer.Deserialize<State>(File.ReadAllText(stateFile));
        foreach (var account in state.Accounts) Accounts[account.Key] = account.Value;
        foreach (string id in state.KnownIds) knownIds[id] = true;
        foreach (var scores in state.Scores) Scores[scores.Key] = new ConcurrentDictionary<string, int>(scores.Value);
        foreach (var entry in state.Entries) Entries.Enqueue(entry);
    }

    // Written whole after each change, through a new file so a reader never sees half of it.
    void Save()
    {
        if (string.IsNullOrEmpty(stateFile)) return;
        lock (stateFile)
        {
            var state = new State(new(Accounts), knownIds.Keys.ToList(),
                Scores.ToDictionary(s => s.Key, s => new Dictionary<string, int>(s.Value)), Entries.ToList());
            File.WriteAllText(stateFile + ".new", JsonSerializer.Serialize(state));
            File.Move(stateFile + ".new", stateFile, true);
        }
    }

    void Listen()
    {
        while (true)
        {
            HttpListenerContext context;
            try { context = listener.GetContext(); }
            catch { return; } // the listener was closed
            ThreadPool.QueueUserWorkItem(_ => Handle(context));
        }
    }

    void Handle(HttpListenerContext context)
    {
        try { Route(context.Request, context.Response); }
        catch (Exception e)
        {
            try
            {
                if (e is JsonException)
                    Reply(context.Response, 400, new { status_code = "400", status_message = "Invalid JSON" });
                else
                    Reply(context.Response, 500, "text/plain", Array.Empty<byte>());
            }
            catch { } // the answer could not be sent; the server goes on
        }
    }

    void Route(HttpListenerRequest request, HttpListenerResponse response)
    {
        string path = request.Url.AbsolutePath;
        string route = request.HttpMethod + " " + path;

        if (route == "POST /api/v1/signup")
        {
            var fields = ReadJson(request);
            string email = Field(fields, "Email");
            if (email == "")
                Reply(response, 400, new { status_code = "400", status_message = "Email required" });
            else if (Accounts.TryAdd(email, fields))
            {
                Save();
                Reply(response, 200, new { status_code = "200", status_message = "Account created" });
            }
            else
                Reply(response, 200, new { status_code = "409", status_message = "Email already registered" });
        }
        else if (route == "POST /api/v1/login")
        {
            var fields = ReadJson(request);
            bool ok = Accounts.TryGetValue(Field(fields, "Email"), out var account)
                && Field(account, "Password") == Field(fields, "Password");
            if (ok)
                Reply(response, 200, new { status_code = "200", status_message = "Login successful" });
            else
                Reply(response, 200, new { status_code = "401", status_message = "Invalid email or password" });
        }
        else if (route == "POST /api/v1/Changepassword")
        {
            var fields = ReadJson(request);
            if (Accounts.ContainsKey(Field(fields, "Email")))
                Reply(response, 200, new { status_code = "200", status_message = "Password reset link sent" });
            else
                Reply(response, 200, new { status_code = "404", status_message = "Email not registered" });
        }
        else if (route == "POST /webApi/v1/signup")
        {
            string id = Field(ReadForm(request), "ID");
            if (id == "")
            {
                Reply(response, 400, new { statusCode = 400, TotalScore = 0, flag = 0, Message = "ID required" });
                return;
            }
            int flag = knownIds.TryAdd(id, true) ? 1 : 0;
            if (flag == 1) Save();
            int total = Scores.TryGetValue(id, out var scores) ? scores.Values.Sum() : 0;
            string message = flag == 1 ? "User registered" : "User logged in";
            Reply(response, 200, new { statusCode = 200, TotalScore = total, flag, Message = message });
        }
        else if (route == "POST /webApi/v1/getScore")
        {
            string id = Field(ReadForm(request), "ID");
            if (id == "")
            {
                Reply(response, 400, new { statusCode = 400, Message = "ID required" });
                return;
            }
            var list = Scores.TryGetValue(id, out var scores)
                ? scores.OrderBy(s => s.Key, StringComparer.Ordinal).Select(s => new { matchID = s.Key, score = s.Value }).ToList()
                : new();
            Reply(response, 200, list);
        }
        else if (route == "POST /webApi/v1/submitScore")
        {
            var form = ReadForm(request);
            string id = Field(form, "ID"), matchId = Field(form, "matchID"), scoreText = Field(form, "score");
            if (id == "" || matchId == "" || scoreText == "")
                Reply(response, 400, new { statusCode = 400, Message = "ID, matchID and score required" });
            else if (!int.TryParse(scoreText, NumberStyles.Integer, CultureInfo.InvariantCulture, out int score))
                Reply(response, 400, new { statusCode = 400, Message = "score must be an integer" });
            else
            {
                Scores.GetOrAdd(id, _ => new ConcurrentDictionary<string, int>())[matchId] = score;
                Save();
                Reply(response, 200, new { statusCode = 200, Message = "Score submitted" });
            }
        }
        else if (route == "GET /webApi/v1/time")
        {
            string now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds().ToString(CultureInfo.InvariantCulture);
            Reply(response, 200, "text/plain", Encoding.UTF8.GetBytes(now));
        }
        else if (route == "POST /webApi/v1/luckyDraw" || route == "POST /webApi/v1/tournament")
        {
            var entry = ReadForm(request);
            entry["path"] = path;
            Entries.Enqueue(entry);
            Save();
            Reply(response, 200, new { Message = "Entry received", statusCode = 200 });
        }
        else if (request.HttpMethod == "GET" && path.EndsWith(".png", StringComparison.Ordinal))
        {
            Reply(response, 200, "image/png", Convert.FromBase64String(PlaceholderPng));
        }
        else
        {
            Reply(response, 404, "text/plain", Array.Empty<byte>());
        }
    }

    static string Field(Dictionary<string, string> fields, string name) =>
        fields.TryGetValue(name, out var value) && value != null ? value : "";

    static string ReadBody(HttpListenerRequest request)
    {
        using var reader = new StreamReader(request.InputStream, Encoding.UTF8);
        return reader.ReadToEnd();
    }

    // A JSON object; values that are not strings are kept as their JSON text.
    static Dictionary<string, string> ReadJson(HttpListenerRequest request)
    {
        var values = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(ReadBody(request))
            ?? throw new JsonException("the body is not a JSON object");
        return values.ToDictionary(v => v.Key,
            v => v.Value.ValueKind == JsonValueKind.String ? v.Value.GetString() : v.Value.GetRawText());
    }

    static Dictionary<string, string> ReadForm(HttpListenerRequest request)
    {
        var form = HttpUtility.ParseQueryString(ReadBody(request));
        var fields = new Dictionary<string, string>();
        foreach (string key in form.AllKeys)
            if (key != null)
                fields[key] = form[key];
        return fields;
    }

    static void Reply(HttpListenerResponse response, int status, object json) =>
        Reply(response, status, "application/json", JsonSerializer.SerializeToUtf8Bytes(json));

    static void Reply(HttpListenerResponse response, int status, string contentType, byte[] body)
    {
        response.StatusCode = status;
        if (body.Length > 0)
            response.ContentType = contentType;
        response.ContentLength64 = body.Length;
        response.OutputStream.Write(body);
        response.Close();
    }

    static int Main(string[] args)
    {
        string url = args.Length > 0 ? args[0]
            : Environment.GetEnvironmentVariable("GAME_WEB_BASE") ?? "http://127.0.0.1:5080/";
        using var server = Start(url);
        Console.WriteLine("Web stand-in listening on " + url);

        var stop = new ManualResetEventSlim();
        Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Set(); };
        new Thread(() => { while (Console.In.ReadLine() != null) { } stop.Set(); }) { IsBackground = true }.Start();
        stop.Wait();
        return 0;
    }
}
