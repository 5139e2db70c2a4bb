using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays from a fresh engine, a fresh server stand-in and the scripts' statics as at launch,
// with its preferences in a temporary file; what the game logs is kept in log.
public abstract class GameTest : IDisposable
{
    protected static readonly string prefs = Path.Combine(Path.GetTempPath(), "megaclash-test-prefs.txt");
    protected readonly StringWriter log = new StringWriter();
    /// <summary>
    /// Kept so that Dispose can give the console back after the constructor sends it to log.
    /// </summary>
    readonly TextWriter console = Console.Out;

    protected GameTest()
    {
        // The path is set and the file deleted before Relaunch, so no test starts with another
        // test's saved preferences. File.Delete does not throw when the file is missing.
        Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", prefs);
        File.Delete(prefs);
        Relaunch();
        Console.SetOut(log);
    }

    public void Dispose()
    {
        Console.SetOut(console);
    }

    // The scripts' statics as they were at launch.
    static readonly (FieldInfo field, object value)[] launch = typeof(StaticData).Assembly.GetTypes()
        .Where(t => t.IsSubclassOf(typeof(MonoBehaviour)) || t == typeof(FindNextPos))
        .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
        .Select(f => (f, f.GetValue(null))).ToArray();

    protected static void Relaunch()
    {
        foreach ((FieldInfo field, object value) in launch)
        {
            field.SetValue(null, value);
        }
    }

    protected static string Play(params string[] lines)
    {
        return string.Concat(lines.Select(Player.Run));
    }

    // Signed in, with the home castle shown.
    protected static void Home()
    {
        Player.Start(0);
        Play("wait 1");
        Assert.Equal(1, Engine.scene);
    }

    protected static void Until(Func<bool> done, int seconds)
    {
        // Polls in 0.1 s steps, at most seconds * 10 of them (50 gives 500). It returns without
        // failing when done never holds, so callers assert afterwards.
        for (int i = 0; i < seconds * 10 && !done(); i++)
        {
            Play("wait 0.1");
        }
    }

    protected static GameObject Find(string name)
    {
        return GameObject.Find(name);
    }

    protected static string Text(string name)
    {
        return Find(name).GetComponent<Text>().text;
    }

    protected static Controler Castle
    {
        get { return Find("Castle").GetComponent<Controler>(); }
    }

    // The first soldiers of the home castle stand on the spiral's first places, in order.
    protected static void AssertOnTheSpiral(Controler c, int soldiers)
    {
        for (int i = 0; i < soldiers; i++)
        {
            // Soldier i stands on place i + 1, and a place is 1.7 world units per step in x and z.
            FindNextPos.Pos(i + 1);
            Assert.Equal((FindNextPos.posX * 1.7f, FindNextPos.posY * 1.7f), (c.listBlue[i].tr.position.x, c.listBlue[i].tr.position.z));
        }
    }

    protected static int Count(string prefix)
    {
        // Matches on the name prefix, so clones such as "cube(Clone)" count too.
        return Engine.objects.Count(go => go.name.StartsWith(prefix));
    }
}
