// The start: does what Unity and the scene files would do. It starts at scene VersionCheck, runs the
// frames, and takes the player's input as typed commands, printing the screen after each.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Firebase.Messaging;
using UnityEngine;
using UnityEngine.UI;

public static class Player
{
    /// <summary>Game time that passes after each command, so its effects show.</summary>
    public const float Settle = 1f;

    public static int Main(string[] args)
    {
        // The web server starts only when the --serve flag is given and GAME_WEB_BASE holds a
        // non-empty value; otherwise server is null, and a using declaration on null disposes
        // nothing at the end.
        string web = Environment.GetEnvironmentVariable("GAME_WEB_BASE");
        using WebServer server = args.Contains("--serve") && !string.IsNullOrEmpty(web) ? WebServer.Start(web) : null;
        Console.WriteLine(Start());
        string line;
        // The loop stops when the engine asks to quit, when input ends (ReadLine returns null) or
        // when the trimmed line is "quit"; each other non-blank line is echoed with "> " before
        // its result.
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            if (line.Trim().Length == 0) continue;
            Console.WriteLine("> " + line);
            // A command with a missing name (index out of range), a number that will not parse or
            // an unknown key name surfaces as one of these exceptions and is answered with the
            // help text, which "help" reaches through the default case.
            try { Console.WriteLine(Execute(line)); }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException) { Console.WriteLine(Execute("help")); }
        }
        return 0;
    }

    /// <summary>Starts the game at scene VersionCheck.</summary>
    public static string Start()
    {
        // The scene builders are registered before the first load so that "VersionCheck" has a
        // builder to run.
        Scenes.Register();
        Application.version = "1.0";
        Engine.Load("VersionCheck");
        // Letting Settle seconds pass before the first screen shows what the scene did once its
        // frames started.
        Engine.Wait(Settle);
        return Screen();
    }

    /// <summary>Carries out one command and returns the screen after it.</summary>
    public static string Execute(string command)
    {
        // Splitting into at most three parts keeps spaces inside TEXT and DATA: "type nameField
        // Ann Lee" gives ["type", "nameField", "Ann Lee"].
        string[] words = command.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        string error = null;
        switch (words[0])
        {
            case "click":
                // N counts matching usable controls in screen order from 1, so "click NextPage 2"
                // skips the first; an N of 0 or less becomes a negative Skip, which skips nothing.
                int n = words.Length > 2 ? int.Parse(words[2]) : 1;
                // A Button is looked for first, then a Toggle; objects with neither, and controls
                // that are disabled or not interactable, are not counted toward N.
                var control = Visible().Where(o => o.name == words[1]).Select(o => (Selectable)o.GetComponent<Button>() ?? o.GetComponent<Toggle>())
                    .Where(c => c != null && c.interactable && c.enabled).Skip(n - 1).FirstOrDefault();
                if (control is Button button) Engine.Run(button.onClick.Invoke);
                else if (control is Toggle toggle) toggle.isOn = !toggle.isOn;
                else error = "No button " + words[1] + " to press.";
                break;
            case "type":
                // Only the first visible, interactable field with that name is written; with no
                // TEXT the field is cleared.
                var field = Visible().Select(o => o.GetComponent<InputField>()).FirstOrDefault(f => f != null && f.name == words[1] && f.interactable);
                if (field != null) field.text = words.Length > 2 ? words[2] : string.Empty;
                else error = "No field " + words[1] + " to type in.";
                break;
            case "key":
                Input.Press(Enum.Parse<KeyCode>(words[1]));
                break;
            case "wait":
                // wait parses with the invariant culture, so "0.5" reads the same in any locale,
                // and returns the screen without the extra Settle.
                Engine.Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
                return Screen();
            case "notify":
                // Queues a push message whose data carries the "type" and "data" keys that
                // FireBaseNotificationController copies out.
                FirebaseMessaging.Queue(new Dictionary<string, string> { ["type"] = words[1], ["data"] = words.Length > 2 ? words[2] : string.Empty });
                break;
            default:
                error = "Commands: click NAME [N], type NAME TEXT, key Escape, wait SECONDS, notify TYPE DATA, quit.";
                break;
        }
        // An error returns just its message: no game time passes and no screen is drawn.
        if (error != null) return error;
        Engine.Wait(Settle);
        return Screen();
    }

    /// <summary>The active objects in screen order.</summary>
    static IEnumerable<GameObject> Visible() => Engine.Roots.Where(o => o.activeSelf).SelectMany(Tree);

    /// <summary>
    /// Depth first: the object itself is always yielded, then the subtree of each active child, so
    /// callers must check activeSelf on the starting object.
    /// </summary>
    static IEnumerable<GameObject> Tree(GameObject o) =>
        new[] { o }.Concat(o.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).SelectMany(t => Tree(t.gameObject)));

    /// <summary>A line for each control with what it shows, each of the game's parts that has no control
    /// (its texts on one line), and each other text; then what the game said outside its screens.</summary>
    public static string Screen()
    {
        var screen = new StringBuilder();
        foreach (GameObject root in Engine.Roots.Where(o => o.activeSelf)) Draw(root, screen);
        // Messages are printed after all screens and then cleared, so each appears on exactly one
        // screen.
        foreach (string said in Engine.Said) screen.AppendLine("** " + said);
        Engine.Said.Clear();
        return screen.ToString();
    }

    static void Draw(GameObject o, StringBuilder screen)
    {
        var selectable = o.GetComponent<Selectable>();
        // A part is an object carrying a script from an assembly other than GameObject's, with no
        // Selectable anywhere below it; for example the commentary object prints all its labels on
        // one line joined by " | ".
        bool part = o.GetComponents<MonoBehaviour>().Any(b => b.GetType().Assembly != typeof(GameObject).Assembly)
            && !Tree(o).Any(t => t.GetComponent<Selectable>() != null);
        if (selectable != null || part)
        {
            string shown = string.Join(" | ", Tree(o).Select(Shows).Where(s => s.Length > 0));
            string tag = selectable is InputField f ? o.name + ": [" + f.text + "]"
                : selectable is Toggle t ? "<" + o.name + (t.isOn ? " on" : " off") + ">"
                : selectable != null ? "<" + o.name + ">" : string.Empty;
            if (selectable != null && (!selectable.interactable || !selectable.enabled)) tag += " (disabled)";
            // An input field shows only its tag with the current text, not the texts below it; a
            // toggle named certifyToggle that is off, with no texts, prints "<certifyToggle off>".
            string line = (tag + " " + (selectable is InputField ? string.Empty : shown)).Trim();
            if (line.Length > 0) screen.AppendLine(line);
            // A control or part is one line, so its children are not drawn again separately.
            return;
        }
        string own = Shows(o);
        if (own.Length > 0) screen.AppendLine(own);
        // Objects that are neither print their own text and recurse only into active children,
        // which is why inactive panels vanish from the screen.
        foreach (Transform child in o.transform) if (child.gameObject.activeSelf) Draw(child.gameObject, screen);
    }

    static string Shows(GameObject o)
    {
        var text = o.GetComponent<Text>();
        // Non-black text is followed by its colour; an empty Text falls through to the image
        // check.
        if (text != null && text.text.Length > 0) return text.text + (text.color != Color.black ? " (" + text.color + ")" : string.Empty);
        Sprite sprite = o.GetComponent<Image>()?.sprite;
        // A sprite prints its name in parentheses, or its texture size when the name is null.
        if (sprite != null) return sprite.name != null ? "(" + sprite.name + ")" : "(image " + sprite.texture.width + "x" + sprite.texture.height + ")";
        return string.Empty;
    }
}
