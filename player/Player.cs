// The start: a console player that does the engine's part. It starts the game's server stand-in, builds the
// scenes (Scenes), runs the frames and turns typed lines into a person's clicks and keys (see README).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Player
{
    static GameServer server;

    static void Main(string[] args)
    {
        // The optional first argument is the index of the starting scene; without it the player
        // starts in scene 0, and a non-number ends the program here with an exception.
        Start(args.Length > 0 ? int.Parse(args[0]) : 0);
        BlockingCollection<string> lines = new BlockingCollection<string>();
        // Console.ReadLine blocks, so lines are read and queued on this thread and frames keep
        // running while nobody types. Being a background thread, it does not keep the process
        // alive.
        new Thread(() =>
        {
            for (string line; (line = Console.ReadLine()) != null;)
            {
                lines.Add(line);
            }
            // At the end of input the queue is closed, and once it is empty, IsCompleted ends the
            // loop below.
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();
        while (!Engine.quit && !lines.IsCompleted)
        {
            Engine.Frame();
            // TryTake does not wait, so at most one command is handled per frame, after that
            // frame's updates.
            if (lines.TryTake(out string line))
            {
                Console.Write(Run(line));
            }
        }
        PlayerPrefs.Save();
        server.Dispose();
    }

    // A fresh engine, and a fresh server stand-in on a free loopback port; then the scene is loaded.
    public static void Start(int scene)
    {
        server?.Dispose();
        // Port 0 makes the system pick a free loopback port; the probe is then closed so the
        // server can bind that same port.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        server = new GameServer(port);
        Environment.SetEnvironmentVariable("UNITY_WWW_SERVER", "http://127.0.0.1:" + port);
        // Reset clears scene and pending, so the LoadScene below is what sets the scene to build.
        Engine.Reset();
        Scenes.Register();
        // Only marks the scene as pending; it is built, and its objects awoken, in the next
        // Engine.Frame.
        SceneManager.LoadScene(scene);
    }

    // One typed line; returns what is to be printed.
    public static string Run(string line)
    {
        // Splits into at most two parts, so the argument keeps its spaces: "type a b c" gives the
        // command "type" and the argument "a b c".
        string[] words = line.Trim().Split(' ', 2);
        string arg = words.Length > 1 ? words[1] : null;
        try
        {
            switch (words[0])
            {
                case "":
                    return string.Empty;
                case "key":
                    Input.Press(Enum.Parse<KeyCode>(arg));
                    return string.Empty;
                case "type":
                    // With no keyboard open, current is null and the NullReferenceException is
                    // reported below. After typing, the keyboard is marked done and dropped, so
                    // the next "type" needs a newly opened one.
                    TouchScreenKeyboard.current.text = arg ?? string.Empty;
                    TouchScreenKeyboard.current.done = true;
                    TouchScreenKeyboard.current = null;
                    return string.Empty;
                case "wait":
                    double seconds = double.Parse(arg, CultureInfo.InvariantCulture);
                    Stopwatch clock = Stopwatch.StartNew();
                    // Counts real seconds at about 60 frames a second, so "wait 1" runs some 60
                    // frames; it stops early if the game quits.
                    while (clock.Elapsed.TotalSeconds < seconds && !Engine.quit)
                    {
                        Engine.Frame();
                    }
                    return string.Empty;
                case "show":
                    return Show();
            }
            return Click(words[0], arg);
        }
        catch (Exception e) when (e is ArgumentException || e is FormatException || e is NullReferenceException || e is TargetInvocationException)
        {
            return "Can't do \"" + line + "\": " + e.Message + "\n";
        }
    }

    // A click on the button wired to the handler: the public method of the active behaviour that has it.
    static string Click(string handler, string arg)
    {
        // "Obj.Method" limits the search to objects named Obj; a bare "Method" takes the first
        // match in creation order.
        string[] names = handler.Split('.');
        foreach (GameObject go in Engine.objects.ToList())
        {
            foreach (Behaviour b in go.GetComponents<Behaviour>())
            {
                // With DeclaredOnly, only methods that the behaviour's own class declares count,
                // not inherited ones such as StartCoroutine.
                MethodInfo m = b.GetType().GetMethod(names[^1], BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (m != null && b.enabled && go.activeInHierarchy && (names.Length == 1 || go.name == names[0]))
                {
                    ParameterInfo[] p = m.GetParameters();
                    // A single int parameter gets the argument parsed; otherwise the raw string is
                    // passed, which is null when nothing followed the name.
                    m.Invoke(b, p.Length == 0 ? null : new[] { p[0].ParameterType == typeof(int) ? int.Parse(arg) : (object)arg });
                    return string.Empty;
                }
            }
        }
        return "Unknown command or handler: " + handler + "\n";
    }

    // What the screen shows: texts, open panels, buttons, life bars, and the field counted by kind.
    static string Show()
    {
        StringBuilder screen = new StringBuilder("scene " + Engine.scene + "\n");
        SortedDictionary<string, int> field = new SortedDictionary<string, int>();
        // Only active objects are listed, in creation order, so anything under a hidden panel is
        // left out.
        foreach (GameObject go in Engine.objects.Where(go => go.activeInHierarchy))
        {
            if (go.name.StartsWith("panel"))
            {
                screen.AppendLine("panel " + go.name);
            }
            foreach (Text t in go.GetComponents<Text>())
            {
                screen.AppendLine(go.name + ": " + t.text.Replace("\n", " "));
            }
            foreach (Button b in go.GetComponents<Button>())
            {
                screen.AppendLine("button " + go.name + (b.interactable ? string.Empty : " (not clickable)"));
            }
            if (go.transform is RectTransform)
            {
                screen.AppendLine(go.name + " scale " + go.transform.localScale);
            }
            ControlUnit unit = go.GetComponent<ControlUnit>();
            // Units count as red or blue knights or archers by name prefix and type; for example,
            // a "Red(Clone)" with type 2 counts under "red archers". Other clones count under
            // their name without "(Clone)", and anything else is not counted.
            string kind = unit != null ? (go.name.StartsWith("Red") ? "red " : "blue ") + (unit.type == 1 ? "knights" : "archers") : go.name.EndsWith("(Clone)") ? go.name.Replace("(Clone)", string.Empty) : null;
            if (kind != null)
            {
                field[kind] = field.GetValueOrDefault(kind) + 1;
            }
        }
        // The dictionary is sorted, so the counts print in the same order every time.
        foreach (KeyValuePair<string, int> kind in field)
        {
            screen.AppendLine(kind.Key + ": " + kind.Value);
        }
        return screen.ToString();
    }
}
