// The scenes of MegaClash, built in code: Unity's scene files are not written, and the art is blank.
// Each field that a scene wires gets an object named after it, under the behaviour's own object.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

/// <summary>
/// Builders run inside Engine.Load while Engine.building is set, so Awake waits until the whole
/// scene exists.
/// </summary>
static class Scenes
{
    /// <summary>
    /// Keys are the scene indexes given to SceneManager.LoadScene; scenes 1 to 3 are the castle
    /// with 4, 8 and 14 towers.
    /// </summary>
    public static void Register()
    {
        Engine.scenes[0] = Start;
        Engine.scenes[1] = () => Castle(4);
        Engine.scenes[2] = () => Castle(8);
        Engine.scenes[3] = () => Castle(14);
        Engine.scenes[4] = Cubes;
    }

    static GameObject Make(string name, Transform parent = null)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        return go;
    }

    static void Start()
    {
        Make("Init").AddComponent<Init>();
        Make("Ads").AddComponent<AdsUnity>();
        Wire(Make("Sound").AddComponent<SoundControler>(), 1);
    }

    static void Castle(int towers)
    {
        Controler c = Make("Castle").AddComponent<Controler>();
        Wire(c, towers);
        for (int i = 0; i < towers; i++)
        {
            // Places the towers evenly on a circle of radius 15 around the origin. With 4 towers,
            // i = 1 sits at 90 degrees, at about (0, 0, 15).
            c.towers[i].position = new Vector3(15 * MathF.Cos(i * 2 * MathF.PI / towers), 0, 15 * MathF.Sin(i * 2 * MathF.PI / towers));
        }
        // From here, texts are moved under their panels or holders. Since activeInHierarchy
        // follows parents, hiding a panel hides its texts, both in the game and in Show.
        c.txtCastleTime.transform.parent = Make("castleTimer", c.transform).transform;
        foreach (Text t in new[] { c.txtUpgradeWhat, c.txtUpgradeDetail1, c.txtUpgradeDetail2, c.txtUpgradeTime, c.txtUpgradePrice })
        {
            t.transform.parent = c.panelUpgrade;
        }
        c.txtCastleTroups.transform.parent = c.txtCastleLevel.transform.parent = c.panelCastle;
        c.txtGain[0].transform.parent = c.panelWin;
        foreach (string type in new[] { "name", "email" })
        {
            GameObject field = Make(type, c.panelSetting);
            field.AddComponent<Text>();
            // Each field object carries a Text and a Keyboardz whose type is the field's name.
            field.AddComponent<Keyboardz>().type = type;
        }
        for (int i = 0; i < 4; i++)
        {
            GameObject wall = Make("wall");
            wall.tag = "Walls";
            // Four walls stand along z = -50 at x = -30, -10, 10 and 30, turned 0, 45, 90 and 135
            // degrees.
            wall.transform.position = new Vector3(20 * i - 30, 0, -50);
            wall.transform.rotation = Quaternion.Euler(0, 45 * i, 0);
        }
        GameObject fps = Make("fps");
        fps.AddComponent<Text>();
        fps.AddComponent<FPS>();
        Make("screenshot").AddComponent<Screenshot>();
    }

    static void Cubes()
    {
        Wire(Make("Test").AddComponent<Test>(), 1);
    }

    /// <summary>
    /// Sets each public field that the behaviour's class itself declares. Fields of a type Part
    /// does not build, such as numbers or strings, get null from Part and keep their value.
    /// </summary>
    static void Wire(MonoBehaviour b, int arrayLength)
    {
        foreach (FieldInfo f in b.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
        {
            // Only a field named towers gets arrayLength elements; every other array gets one
            // element, such as txtGain.
            object part = Part(f.FieldType, f.Name, b.transform, f.Name == "towers" ? arrayLength : 1);
            if (part != null)
            {
                f.SetValue(b, part);
            }
        }
    }

    // Prefabs are kept out of the scene; a soldier's is a knight (type 1) or, named ...2, an archer.
    static object Part(Type type, string name, Transform parent, int arrayLength)
    {
        if (type.IsArray)
        {
            Array parts = Array.CreateInstance(type.GetElementType(), arrayLength);
            for (int i = 0; i < arrayLength; i++)
            {
                // Elements are named after the field plus their index: towers0, towers1 and so on.
                parts.SetValue(Part(type.GetElementType(), name + i, parent, 1), i);
            }
            return parts;
        }
        if (type == typeof(AudioClip))
        {
            return new AudioClip { name = name };
        }
        if (name.StartsWith("prefab"))
        {
            // A field named prefabRed makes an object named Red. Removed from Engine.objects, it
            // is never updated or shown; only its clones from Instantiate join the scene.
            GameObject prefab = Make(name.Substring(6));
            Engine.objects.Remove(prefab);
            if ((name.Contains("Red") || name.Contains("Blue")) && !name.Contains("Dead"))
            {
                ControlUnit unit = prefab.AddComponent<ControlUnit>();
                // The agent field points to the unit's own NavMeshAgent, so Clone repoints a
                // clone's agent to the clone's own.
                unit.agent = prefab.AddComponent<NavMeshAgent>();
                unit.type = name.EndsWith("2") ? 2 : 1;
            }
            return prefab.transform;
        }
        if (type == typeof(GameObject))
        {
            GameObject go = Make(name, parent);
            if (name.StartsWith("btn"))
            {
                // Objects whose name starts with btn get a Button, so Show lists them as buttons.
                go.AddComponent<Button>();
            }
            return go;
        }
        if (typeof(Component).IsAssignableFrom(type))
        {
            GameObject go = Make(name);
            Component part = type == typeof(Transform) ? go.transform : go.AddComponent(type);
            // The parent is set after AddComponent because a RectTransform replaces the object's
            // Transform; a parent set before would stay on the old one.
            go.transform.parent = parent;
            return part;
        }
        return null;
    }
}
