// The console player: does the Unity host's part. It builds the four scenes, runs frames,
// and takes the player's clicks as typed commands (click, or a button handler's name).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public static class Player
{
    /// <summary>
    /// All reports go through this writer, so replacing it sends the player's whole output
    /// elsewhere.
    /// </summary>
    public static TextWriter Out = System.Console.Out;
    /// <summary>
    /// Caps the frames one Run steps while coroutines are alive; with the stub's 0.1 second step,
    /// 3000 frames are 300 seconds of game time.
    /// </summary>
    public static int MaxFrames = 3000;
    /// <summary>
    /// Last seen activeSelf of each object, keyed by its hierarchy path; objects that share a path
    /// share one entry.
    /// </summary>
    static Dictionary<string, bool> active = new Dictionary<string, bool>();
    /// <summary>
    /// Last content printed for each Text, so the same content is not printed twice in a row.
    /// </summary>
    static Dictionary<Text, string> shown = new Dictionary<Text, string>();
    /// <summary>
    /// The content each Text holds now and the game time it took it, used to drop text that changes
    /// again within half a second.
    /// </summary>
    static Dictionary<Text, (string text, float since)> held = new Dictionary<Text, (string, float)>();
    /// <summary>
    /// Build sets this inside a frame, so Run keeps stepping right after a scene switch even when
    /// no coroutine is running yet.
    /// </summary>
    static bool fresh;

    static void Main()
    {
        Start();
        string line;
        while ((line = System.Console.ReadLine()) != null) Command(line.Trim());
    }

    public static void Start()
    {
        // Must be set before the first frame, because loading a scene calls it.
        Host.BuildScene = Build;
        // This only queues the scene; it is built at the end of the first frame that Run steps.
        SceneManager.LoadScene("Title");
        Run();
    }

    public static void Command(string command)
    {
        if (command == "click")
        {
            // The click is only flagged here; the next frame Run steps turns it into a
            // mouse-button press.
            Host.Click();
        }
        else
        {
            // Picks the first behaviour, in hierarchy order, whose own type declares a public
            // parameterless instance method with exactly this name; inherited methods do not
            // count.
            var handler = Host.Behaviours()
                .Select(b => (b, m: b.GetType().GetMethod(command, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly, System.Type.EmptyTypes)))
                .FirstOrDefault(h => h.m != null && !h.m.IsGenericMethod);
            if (handler.m == null)
            {
                // An unknown name prints this and skips Run, so no frame passes.
                Out.WriteLine("no button here calls " + command);
                return;
            }
            handler.m.Invoke(handler.b, null);
        }
        Run();
    }

    // Runs frames until no coroutine is running and one more for the Updates, then prints what changed.
    static void Run()
    {
        // Loops at least once, goes on while coroutines run or a scene was just built, and stops
        // at MaxFrames.
        int frames = 0;
        do
        {
            fresh = false;
            Host.Frame();
            Texts(false);
        } while ((Host.Running > 0 || fresh) && ++frames < MaxFrames);
        // One more frame lets Update react to the state the last coroutine left; then every Text's
        // final content is printed.
        Host.Frame();
        Texts(true);
        foreach (var o in Host.All())
        {
            string path = Path(o.transform);
            // A path seen for the first time is recorded silently; a known path prints + when it
            // was switched on and - when it was switched off.
            if (active.TryGetValue(path, out bool was) && was != o.activeSelf) Out.WriteLine((o.activeSelf ? "+" : "-") + path);
            active[path] = o.activeSelf;
        }
    }

    // Prints a Text's content when it is replaced after standing half a second, and at the end of a command.
    static void Texts(bool end)
    {
        foreach (var text in Host.All().Select(o => o.GetComponent<Text>()).Where(t => t != null))
        {
            // A Text that is not yet held gives null content and time 0.
            held.TryGetValue(text, out var h);
            if (h.text != text.text)
            {
                // Example: a Text shows A at 1.0 s and B at 1.6 s, and 0.6 ≥ 0.5, so A is printed;
                // had B come at 1.2 s, A would be dropped as passing.
                if (Host.Time - h.since >= 0.5f) Show(text, h.text);
                held[text] = (text.text, Host.Time);
            }
            // At the end the current content is printed even if it stood less than half a second.
            if (end) Show(text, text.text);
        }
    }

    static void Show(Text text, string content)
    {
        // Null or empty content is recorded but not printed, so a later return to earlier content
        // still prints.
        if (shown.TryGetValue(text, out string last) && last == content) return;
        shown[text] = content;
        if (!string.IsNullOrEmpty(content)) Out.WriteLine(text.gameObject.name + ": " + content.Replace("\n", " "));
    }

    /// <summary>
    /// Joins names from the root down, as in Dungeon/Skill/1; sibling order is not part of the
    /// path.
    /// </summary>
    static string Path(Transform t) => t.parent == null ? t.gameObject.name : Path(t.parent) + "/" + t.gameObject.name;

    /// <summary>
    /// The object's active flag is set before its components are added; no Awake runs here, because
    /// the host calls it after the whole scene is built.
    /// </summary>
    static GameObject Obj(string name, GameObject parent, bool active, params System.Type[] components)
    {
        var o = new GameObject(name);
        if (parent != null) o.transform.SetParent(parent.transform);
        o.SetActive(active);
        foreach (var c in components) o.AddComponent(c);
        return o;
    }

    /// <summary>
    /// Adds empty, inactive children and returns the parent, so the calls can nest.
    /// </summary>
    static GameObject Children(GameObject parent, params string[] names)
    {
        foreach (var n in names) Obj(n, parent, false);
        return parent;
    }

    static void StatusWindow(GameObject parent)
    {
        // Status (inactive) holds an active Window with the Status behaviour, and the Window has
        // six inactive children named 0 to 5.
        Children(Obj("Window", Obj("Status", parent, false), true, typeof(Status)), "0", "1", "2", "3", "4", "5");
    }

    static void Build(string scene)
    {
        // Prints the last held content of each Text from the old scene before the maps are
        // cleared; Show skips whatever was already printed.
        foreach (var pair in held.ToList()) Show(pair.Key, pair.Value.text);
        held.Clear();
        shown.Clear();
        // The old scene's objects are gone, so their paths must not be compared with the new
        // scene's.
        active.Clear();
        Out.WriteLine(scene);
        fresh = true;
        switch (scene)
        {
            case "Title":
                Obj("Fade", Obj("Title", null, true, typeof(AudioSource), typeof(Save), typeof(Database), typeof(Title)), false);
                break;
            case "City":
                var city = Obj("City", null, true, typeof(AudioSource), typeof(Save), typeof(City), typeof(Shop), typeof(Adventure), typeof(Story), typeof(Movieint));
                Children(Obj("Shop", city, false), "決定");
                Children(Obj("Save", city, false), "Select");
                Children(Obj("Adventure", city, false), "決定", "1", "2", "3", "4", "5", "6");
                StatusWindow(city);
                Children(city, "Stoper", "Wait", "Fade");
                Obj("AdfurikunMovieInterstitialUtility", null, true, typeof(AdfurikunMovieInterstitialUtility));
                // Shop, Adventure and Story share the scene's single AudioSource.
                var citySound = city.GetComponent<AudioSource>();
                city.GetComponent<Shop>().audioSource = citySound;
                city.GetComponent<Adventure>().audioSource = citySound;
                city.GetComponent<Story>().audioSource = citySound;
                break;
            case "Dungeon":
                var dungeon = Obj("Dungeon", null, true, typeof(AudioSource), typeof(Dungeon), typeof(Battle));
                StatusWindow(dungeon);
                Children(dungeon, "Back", "Heel", "Wait", "Battle");
                Children(Obj("Skill", dungeon, false), "決定", "1", "2", "3", "4", "5", "6");
                var own = Obj("自分ステート", dungeon, false, typeof(SpriteRenderer));
                var foe = Obj("敵ステート", dungeon, false, typeof(SpriteRenderer));
                Obj("Fade", dungeon, false);
                var enemy = Obj("Enemy", dungeon, true, typeof(SpriteRenderer));
                var drop = Obj("Drop", dungeon, true, typeof(Image));
                var d = dungeon.GetComponent<Dungeon>();
                var b = dungeon.GetComponent<Battle>();
                // Dungeon and Battle point at the same Enemy object, and below they share one
                // AudioSource.
                d.Enemy = b.Enemy = enemy;
                d.EmenyImag = enemy.GetComponent<SpriteRenderer>();
                d.Drop = drop;
                d.DropImag = drop.GetComponent<Image>();
                b.PStateImag = own.GetComponent<SpriteRenderer>();
                b.EStateImag = foe.GetComponent<SpriteRenderer>();
                d.audioSource = b.audioSource = dungeon.GetComponent<AudioSource>();
                break;
            case "Ending":
                var ending = Obj("Ending", null, true, typeof(Ending));
                ending.GetComponent<Ending>().End = Obj("End", ending, true);
                break;
        }
        // Every scene gets a camera, even a scene name this switch does not know.
        Obj("Main Camera", null, true, typeof(Camera), typeof(MainCamera));
        // Only behaviours whose type is in this program's assembly are filled; Behaviours() is a
        // snapshot, so behaviours that Placeholder creates are not filled in turn.
        foreach (var c in Host.Behaviours().Where(c => c.GetType().Assembly == typeof(Player).Assembly))
            Fill(c);
        // Sets the baseline, so Run reports only changes made after the build.
        foreach (var o in Host.All()) active[Path(o.transform)] = o.activeSelf;
    }

    // Fills each public field that is still null, and each null array element, with a blank placeholder.
    static void Fill(Component component)
    {
        // Only fields declared by the component's own type are looked at; fields that Build
        // already set are kept because they are not null.
        foreach (var field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
        {
            string label = component.GetType().Name + "." + field.Name;
            // An existing array keeps its length; only its null elements are filled, each labelled
            // Type.field[i].
            if (field.FieldType.IsArray && field.GetValue(component) is System.Array array)
            {
                for (int i = 0; i < array.Length; i++)
                    if (array.GetValue(i) == null) array.SetValue(Placeholder(field.FieldType.GetElementType(), label + "[" + i + "]"), i);
            }
            else if (!field.FieldType.IsValueType && field.GetValue(component) == null)
            {
                field.SetValue(component, Placeholder(field.FieldType, label));
            }
        }
    }

    /// <summary>
    /// Placeholder GameObjects are new roots named by the label, so they join the scene and its
    /// path reports; other types are made with their parameterless constructor.
    /// </summary>
    static object Placeholder(System.Type type, string label)
    {
        if (type == typeof(GameObject)) return new GameObject(label);
        if (typeof(Component).IsAssignableFrom(type)) return new GameObject(label).AddComponent(type);
        return System.Activator.CreateInstance(type);
    }
}
