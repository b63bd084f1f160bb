/*
 * Builds a whole scene in code and then drives it from one text command at a time. The constructor
 * clears the engine's static state, creates every object, and sends Awake before any command can
 * run. Run splits a line into a command and its arguments, then advances frames, presses keys,
 * sets mouse axes, reports a collision or trigger between named objects, or prints UI texts and
 * sound counts. Every object registers in the static Engine, so constructing another Game discards
 * the previous scene.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Builds the scene that the scripts look up, in place of a scene file, and runs the start program's commands on it.
/// </summary>
public class Game
{
    readonly TextWriter _out;

    /// <summary>
    /// The order matters: Reset comes first, because each GameObject constructor adds itself to the
    /// engine's root list. Begin comes after the build, so every Awake already sees the finished
    /// scene. Start only runs with the first frame.
    /// </summary>
    public Game(TextWriter output)
    {
        _out = output;
        Engine.Reset();
        BuildScene();
        Engine.Begin();
    }

    public void Run(string line)
    {
        // Only the first space splits, so "hit Ball, Side Wall, 1 0" gives the command "hit" and
        // names ["Ball", "Side Wall", "1 0"]. An empty line gives the command "" and does nothing.
        string[] words = line.Trim().Split(' ', 2);
        string argument = words.Length > 1 ? words[1] : "";
        string[] names = argument.Split(',', StringSplitOptions.TrimEntries);
        switch (words[0]) {
            // A non-integer argument falls through to the unknown-command message. Zero or a
            // negative count runs no frame, and a quit stops the loop early.
            case "frames" when int.TryParse(argument, out int frames):
                for (; frames > 0 && !Application.quitRequested; frames--) {
                    Engine.Frame();
                }
                break;
            // Parsing ignores case, so "key f12" and "key return" name F12 and Return.
            case "key" when Enum.TryParse(argument, true, out KeyCode key):
                Input.PressKey(key);
                break;
            // The axes keep these values in every later frame until another mouse command, so
            // "mouse 2 1" goes on acting until "mouse 0 0".
            case "mouse" when TryVector(argument, out Vector3 mouse):
                Input.SetAxis("Mouse X", mouse.x);
                Input.SetAxis("Mouse Y", mouse.y);
                break;
            // The three-name form must match before the two-name one. A third part that is not two
            // numbers matches neither case and is reported as unknown.
            case "hit" when names.Length == 3 && TryVector(names[2], out Vector3 normal):
                Contact(words[0], names, normal);
                break;
            case "hit" when names.Length == 2:
            case "trigger" when names.Length == 2:
                Contact(words[0], names, null);
                break;
            case "show":
                Show();
                break;
            case "":
                break;
            default:
                _out.WriteLine("unknown command: " + line);
                break;
        }
    }

    /// <summary>
    /// The first active objects with a collider whose names start with the two given. A collision's normal is as seen
    /// from the first: given, or from the second's position towards the first's.
    /// </summary>
    void Contact(string command, string[] names, Vector3? normal)
    {
        // Names match by prefix in scene order, so "Cup" also matches "Cup (5)". Because b
        // excludes a, "hit Cup, Cup" finds two different cups.
        GameObject a = FindCollider(names[0], null);
        GameObject b = FindCollider(names[1], a);
        if (a == null || b == null) {
            _out.WriteLine($"nothing to {command}: {names[0]}, {names[1]}");
        } else if (command == "trigger") {
            Engine.Trigger(a, b);
        } else {
            // The default normal points from b to a. With a at (0, 0) and b at (-36, 0), it is
            // (36, 0) normalized, which is (1, 0).
            Engine.Collide(a, b, normal ?? (a.transform.position - b.transform.position).normalized);
        }
    }

    /// <summary>
    /// FindObjectsOfType only returns active objects, so prefabs under the inactive Prefabs object
    /// never match, but their instantiated clones can.
    /// </summary>
    static GameObject FindCollider(string prefix, GameObject other) =>
        Object.FindObjectsOfType<Collider>().Select(c => c.gameObject).FirstOrDefault(g => g != other && g.name.StartsWith(prefix));

    static bool TryVector(string text, out Vector3 vector)
    {
        // The text must be exactly two numbers, read in the invariant culture so "0.5" parses
        // whatever the locale is. z stays 0, so "1 0" gives (1, 0, 0).
        string[] parts = text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        vector = default;
        if (parts.Length != 2 || !float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out vector.x)) {
            return false;
        }
        return float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out vector.y);
    }

    /// <summary>
    /// Each active UI text, then the sounds played since the last show with their counts.
    /// </summary>
    void Show()
    {
        foreach (Text text in Object.FindObjectsOfType<Text>()) {
            _out.WriteLine($"{text.name}: {text.text}");
        }
        // Resetting playCount after printing makes each show list only the plays since the
        // previous show, so "x1" means exactly one play.
        foreach (AudioSource source in Object.FindObjectsOfType<AudioSource>().Where(s => s.playCount > 0)) {
            _out.WriteLine($"sound {source.name} x{source.playCount}");
            source.playCount = 0;
        }
    }

    static void BuildScene()
    {
        // Prefabs stay under an inactive object, out of the scene, until they are instantiated.
        var prefabs = new GameObject("Prefabs");
        // An inactive parent makes these objects inactive in the hierarchy, so Begin never awakes
        // them and Frame never runs them. Instantiate copies each child's own active flag, so
        // their clones are active.
        prefabs.SetActive(false);
        // These are top-level text objects, told apart only by their names.
        foreach (string name in new[] { "ScoreValue", "LevelValue", "HiScoreValue", "HiScoreName", "SmashedValue", "MaxCupsValue", "BallsValue" }) {
            new GameObject(name, typeof(Text));
        }
        Child(new GameObject("NewHiScore"), "Name", typeof(Text)).SetActive(false);

        GameObject sound = new GameObject("Sound", typeof(Sound));
        foreach (string name in new[] { "Wall Bounce", "Cup Hit", "Bonus Fall", "Punk Hit", "Extra Ball", "Lose Ball", "Music",
                                        "Hi Score Music", "Game Over", "Typing", "Bonus Scoring", "Bonus Scored" }) {
            // Every effect gets its own named AudioSource, so show reports each effect separately.
            Child(sound, name, typeof(AudioSource));
        }
        foreach (string group in new[] { "Smash", "Can Hit", "Can Juggle" }) {
            GameObject sources = Child(sound, group);
            for (int i = 1; i <= 3; i++) {
                // Each group has three numbered sources, such as "Smash 1" to "Smash 3".
                Child(sources, $"{group} {i}", typeof(AudioSource));
            }
        }
        new GameObject("Score", typeof(Score));
        // Added before Player, so that its Start hides it before Player's Start shows the welcome text.
        GameObject instructions = new GameObject("Instructions", typeof(Instructions));
        // These are the five text rows under Instructions, "Row 1" to "Row 5".
        for (int row = 1; row <= 5; row++) {
            Child(instructions, "Row " + row, typeof(Text));
        }

        GameObject cupsRow = Child(prefabs, "Cups Row");
        // The cups sit at x = i * 3 - 33, so i = 0 gives -33 and i = 22 gives 33, just inside the
        // side walls at ±36. They are kinematic, so the physics step leaves them in place.
        for (int i = 0; i < 23; i++) {
            Body(Child(cupsRow, i == 0 ? "Cup" : $"Cup ({i})", typeof(Rigidbody), typeof(Collider), typeof(Cup)), true)
                .transform.localPosition = new Vector3(i * 3 - 33, 0);
        }
        GameObject brokenCup = Child(prefabs, "Broken Cup", typeof(BrokenCup));
        for (int i = 0; i < 4; i++) {
            // Each shard is non-kinematic with gravity, so a cloned broken cup falls apart frame
            // by frame.
            Body(Child(brokenCup, "Shard", typeof(Rigidbody)), false, true);
        }
        GameObject hiScore = Child(prefabs, "Hi Score", typeof(HiScore));
        Body(Child(hiScore, "Wheel", typeof(Rigidbody)), true);
        Body(Child(hiScore, "Can", typeof(Rigidbody)), true);

        Cups cups = new GameObject("Cups", typeof(Cups)).GetComponent<Cups>();
        // The prefab fields are set before Begin, so the scripts' Awake already finds them.
        cups._prefabCupsRow = cupsRow;
        cups._prefabBrokenCup = brokenCup;
        new GameObject("Ball", typeof(Rigidbody), typeof(Collider), typeof(Renderer), typeof(Ball));
        Player player = Body(new GameObject("Player", typeof(Rigidbody), typeof(Collider), typeof(Renderer), typeof(Player)), true)
            .GetComponent<Player>();
        player._prefabHiScore = hiScore;
        // The bonus items also fall under gravity once cloned.
        player._prefabPunkHit = Body(Child(prefabs, "Punk Hit", typeof(Rigidbody), typeof(Collider)), false, true);
        player._prefabExtraBall = Body(Child(prefabs, "Extra Ball", typeof(Rigidbody), typeof(Collider)), false, true);

        // The playfield is bounded by walls at x = ±36, the ceiling at y = 23 and the floor at y =
        // -21.
        Place("Side Wall", -36, 0, typeof(SideWall));
        Place("Side Wall", 36, 0, typeof(SideWall));
        Place("Ceiling", 0, 23);
        Place("Floor", 0, -21, typeof(Floor));
    }

    /// <summary>
    /// The child is first created as a root, and the parent setter then moves it out of the
    /// engine's root list into the parent's children.
    /// </summary>
    static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        var child = new GameObject(name, components);
        child.transform.parent = parent.transform;
        return child;
    }

    /// <summary>
    /// The object must carry a Rigidbody, because GetComponent gives null otherwise and the next
    /// line would throw.
    /// </summary>
    static GameObject Body(GameObject gameObject, bool isKinematic, bool useGravity = false)
    {
        Rigidbody body = gameObject.GetComponent<Rigidbody>();
        body.isKinematic = isKinematic;
        body.useGravity = useGravity;
        return gameObject;
    }

    static void Place(string name, float x, float y, params Type[] components)
    {
        // Prepending a Collider to the type list lets hit and trigger commands find every placed
        // object.
        new GameObject(name, components.Prepend(typeof(Collider)).ToArray()).transform.position = new Vector3(x, y);
    }
}
