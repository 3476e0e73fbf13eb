using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One run of the game as the start joins it: its own persistent folder, a database file it writes,
/// and the web servers' stand-in on a free loopback port.
/// </summary>
public sealed class Game : IDisposable
{
    public const string Device = "device-1";
    public readonly string Dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    public readonly string Url;
    public JObject Db = JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "database.json")));
    public WebServer Web;
    public string Screen;

    public Game(Action<JObject> edit = null, bool web = true, bool start = true)
    {
        Engine.Reset();
        typeof(Constants).TypeInitializer.Invoke(null, null); // a new process starts from the starting values
        Directory.CreateDirectory(Dir);
        File.WriteAllText(Path.Combine(Dir, "device-id"), Device);
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        Environment.SetEnvironmentVariable("GAME_WEB_BASE", Url);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Dir);
        Environment.SetEnvironmentVariable("GAME_DATABASE_FILE", Path.Combine(Dir, "database.json"));
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        edit?.Invoke(Db);
        Save();
        if (web) StartWeb();
        if (start) Screen = Player.Start();
    }

    public void StartWeb() => Web = WebServer.Start(Url);

    /// <summary>Writes the database file whole, as a change the game sees while it runs.</summary>
    public void Save(Action<JObject> edit = null)
    {
        edit?.Invoke(Db);
        string file = Path.Combine(Dir, "database.json");
        File.WriteAllText(file + ".new", Db.ToString());
        File.Move(file + ".new", file, true);
    }

    public string Do(params string[] commands)
    {
        foreach (string command in commands) Screen = Player.Execute(command);
        return Screen;
    }

    /// <summary>Closes the game and starts it again on the same device.</summary>
    public string Restart()
    {
        Engine.Reset();
        return Screen = Player.Start();
    }

    /// <summary>Logs in with an account the server keeps and waits for the match list.</summary>
    public string ToMatches()
    {
        Web.Accounts["fan@example.com"] = new System.Collections.Generic.Dictionary<string, string> { ["Email"] = "fan@example.com", ["Password"] = "pass1" };
        return Do("type emailField fan@example.com", "type pwdField pass1", "click loginButton", "wait 3");
    }

    /// <summary>The live feed's last ball of match m2 becomes the given one.</summary>
    public void Ball(int over, int ball, string runs, string wicket = "")
    {
        var last = new JObject { ["innings"] = "1", ["over"] = over, ["ball"] = ball, ["runs"] = runs, ["wicket"] = wicket, ["comment"] = "ball " + over + "." + ball };
        Save(db =>
        {
            var match = db["roanuz-cricket"]["recent-matches"]["m2"];
            match["now"]["last_ball"] = last;
            match["balls"]["b" + over + ball] = last.DeepClone();
        });
    }

    public int Score(string match) => ScoreSubmitter.instance.GetScore(match);

    public void Dispose()
    {
        Engine.Reset();
        Web?.Dispose();
        try { Directory.Delete(Dir, true); } catch (IOException) { }
    }
}
