// The host: it plays Unity's part and no more. It sets up the engine stand-in, loads the first
// scene, steps frames, delivers typed input (taps, drags on the board, the back key, waiting) and
// tells what the screen shows.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

public static class Host
{
    const float Frame = 1f / 60f;

    /// <summary>Starts the game on the data folder: Loading, then Play with the Director, then the intro.</summary>
    public static void Start(string dataPath)
    {
        PriveLio.Wallet.current = null;
        Engine.Reset();
        FreshStatics();
        Application.persistentDataPath = dataPath;
        PlayerPrefs.Reload();
        if (!Engine.GameAssemblies.Contains(typeof(Director).Assembly)) Engine.GameAssemblies.Add(typeof(Director).Assembly);
        Engine.SceneBuilder = name => Engine.Placeholder(name, name == "Play" ? typeof(Director) : Engine.FindGameType(name + "Handler"));
        Board.Register();
        Screens.Register();
        Engine.LoadSceneNow("Loading");
        Engine.Wait(1f, Frame);
    }

    /// <summary>A start is a new process: PackageHelper, which sets itself up once a process, is
    /// set up again.</summary>
    static void FreshStatics()
    {
        typeof(PackageHelper).GetField("initialized", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
        PriveLio.Platform.ShownAlert = null;
    }

    /// <summary>Carries out one typed command and tells what the screen then shows.</summary>
    public static string Do(string line)
    {
        string[] words = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        string said = null;
        if (words.Length == 0) return Show();
        switch (words[0])
        {
            case "tap":
                said = words.Length < 2 ? "tap METHOD [OBJECT]" : Tap(words[1], words.Length > 2 ? string.Join(" ", words.Skip(2)) : null);
                break;
            case "drag":
                said = Drag(words.Skip(1).Select(ParseCell).ToArray());
                break;
            case "mouse":
                said = Mouse(words.Skip(1).Select(ParseScreen).ToArray());
                break;
            case "swipe":
                said = Swipe(words.Length > 1 ? words[1] : null);
                break;
            case "yes":
            case "no":
                if (PriveLio.Platform.ShownAlert == null) said = "(no alert to answer)";
                else PriveLio.Platform.AnswerAlert(words[0] == "yes");
                break;
            case "back":
                Input.keysUp.Add(KeyCode.Escape);
                break;
            case "wait":
                Engine.Wait(words.Length > 1 ? float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture) : 1f, Frame);
                break;
            case "screen":
                break;
            default:
                said = "commands: tap METHOD [OBJECT NAME, PATH OR SHOWN TEXT], drag X,Y X,Y ..., mouse X,Y X,Y ..., swipe left|right, yes, no, back, wait [SECONDS], screen";
                break;
        }
        Engine.Wait(1f, Frame);
        return (said == null ? "" : said + "\n") + Show();
    }

    static Point ParseCell(string word)
    {
        string[] xy = word.Split(',');
        return new Point(int.Parse(xy[0]), int.Parse(xy[1]));
    }

    static Vector3 ParseScreen(string word)
    {
        string[] xy = word.Split(',');
        return new Vector3(float.Parse(xy[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(xy[1], System.Globalization.CultureInfo.InvariantCulture), 0);
    }

    /// <summary>The mouse (what scripts read through Input) pressed at the first screen point,
    /// moved through the others, a frame each, and released at the last.</summary>
    static string Mouse(Vector3[] points)
    {
        if (points.Length == 0) return "mouse X,Y [X,Y ...] (screen pixels)";
        for (int i = 0; i < points.Length; i++)
        {
            Input.mousePosition = points[i];
            Input.mouseDown[0] = i == 0;
            Input.mouseHeld[0] = true;
            Engine.Step(Frame);
        }
        Input.mouseHeld[0] = false;
        Input.mouseUp[0] = true;
        Engine.Step(Frame);
        return null;
    }

    /// <summary>A finger drawn sideways across the pages of the screen on top, from one side of the
    /// screen to the other: left shows the next page, right the one before.</summary>
    static string Swipe(string way)
    {
        tk2dUIScrollPage pages = InputScreens().Select(s => s.GetComponentInChildren<tk2dUIScrollPage>()).FirstOrDefault(p => p != null);
        if (pages == null || (way != "left" && way != "right")) return "swipe left|right (on a screen with pages)";
        if (!Touchable(pages.gameObject)) return "(the pages take no finger now)";
        tk2dUIItem item = pages.GetComponent<tk2dUIItem>();
        float from = way == "left" ? Screen.width * 0.9f : Screen.width * 0.1f;
        item.Press(new Vector2(from, Screen.height / 2f));
        item.Move(new Vector2(Screen.width - from, Screen.height / 2f));
        item.Release();
        return null;
    }

    /// <summary>Whether a finger reaches the object: not when its collider (its own, else the first
    /// one under it) is off, as on a device.</summary>
    static bool Touchable(GameObject g) => g.GetComponentsInChildren<Collider>().FirstOrDefault()?.enabled ?? true;

    /// <summary>The screens that take input, top first: what is shown over the screens (such as
    /// the consent pages, which lock them), then the top popup alone, else the overlays and the
    /// scene; nothing of these while the screens are locked.</summary>
    static List<GameObject> InputScreens()
    {
        List<GameObject> popups = Scene.Popups;
        var screens = new List<GameObject>(popups.Count > 0 ? new[] { popups[popups.Count - 1] } : Scene.Overlays);
        if (popups.Count == 0 && Scene.CurrentScene() != null) screens.Add(Scene.CurrentScene());
        if (Scene.IsLocked) screens.Clear();
        var shown = new HashSet<GameObject>(Scene.Popups.Concat(Scene.Overlays)) { Scene.CurrentScene() };
        screens.InsertRange(0, UnityEngine.Object.FindObjectsOfType<Transform>()
            .Where(t => t.parent == null && !shown.Contains(t.gameObject) && t.GetComponentsInChildren<MonoBehaviour>().Any(mb => mb.GetType().Assembly == typeof(Director).Assembly))
            .Select(t => t.gameObject));
        return screens;
    }

    /// <summary>The method a message of that name reaches, as SendMessage finds it: in the script's
    /// class or a class it derives from, private ones too.</summary>
    static MethodInfo Method(GameObject g, string method) =>
        g.GetComponents<MonoBehaviour>().SelectMany(mb => Classes(mb.GetType()))
            .SelectMany(t => t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            .FirstOrDefault(m => m.Name == method && m.GetParameters().Length <= 1);

    static IEnumerable<Type> Classes(Type type)
    {
        for (; type != typeof(MonoBehaviour); type = type.BaseType) yield return type;
    }

    static bool Answers(GameObject g, string method) => Method(g, method) != null;

    /// <summary>An active object by name ("name#2" for the second of that name), or by a path
    /// from a named object ("btnHint/Wrap").</summary>
    static GameObject FindIn(GameObject root, string path)
    {
        string[] parts = path.Split('/');
        string[] first = parts[0].Split('#');
        int nth = first.Length > 1 ? int.Parse(first[1]) : 1;
        Transform found = root.GetComponentsInChildren<Transform>().Where(t => t.name == first[0]).Skip(nth - 1).FirstOrDefault();
        foreach (string part in parts.Skip(1))
            found = found?.Cast<Transform>().FirstOrDefault(c => c.name == part && c.gameObject.activeInHierarchy);
        return found?.gameObject;
    }

    /// <summary>The button that shows the text: the nearest object up from the text that answers
    /// the method or is a button.</summary>
    static GameObject FindByText(GameObject root, string text, string method)
    {
        foreach (Transform t in root.GetComponentsInChildren<Transform>())
            if (Text(t) == text)
                for (Transform a = t; a != null; a = a.parent)
                    if (Answers(a.gameObject, method) || a.GetComponents<tk2dUIItem>().Length > 0) return a.gameObject;
        return null;
    }

    static string Text(Transform t) =>
        t.GetComponents<TextMesh>().FirstOrDefault()?.text ?? t.GetComponents<tk2dTextMesh>().FirstOrDefault()?.text
        ?? t.GetComponents<UnityEngine.UI.Text>().FirstOrDefault()?.text;

    /// <summary>A tap on a button: the message it sends, to its own script when that answers,
    /// else to the screen's handler or the script in the screen that answers, with the button's
    /// part the method takes (its tk2dUIItem, its Toggle, switched as a tap switches it). Nothing
    /// happens on a button whose collider is off, nor under a system alert.</summary>
    static string Tap(string method, string objectName)
    {
        if (PriveLio.Platform.ShownAlert != null) return "(the alert waits for yes or no)";
        foreach (GameObject screen in InputScreens())
        {
            GameObject target = objectName == null ? null : FindIn(screen, objectName) ?? FindByText(screen, objectName, method);
            if (objectName != null && target == null) continue;
            if (target != null && !Touchable(target)) return "(" + objectName + " takes no tap now)";
            GameObject receiver = target != null && Answers(target, method) ? target
                : screen.GetComponentsInChildren<Transform>().Select(t => t.gameObject).FirstOrDefault(g => Answers(g, method));
            if (receiver == null) continue;
            Type part = Method(receiver, method).GetParameters().Select(p => p.ParameterType).FirstOrDefault();
            object arg = null;
            if (part == typeof(GameObject)) arg = target ?? receiver;
            else if (part != null && typeof(Component).IsAssignableFrom(part))
                arg = target != null ? target.GetComponent(part) : receiver.GetComponentsInChildren<Component>().FirstOrDefault(part.IsInstanceOfType);
            if (arg is UnityEngine.UI.Toggle toggle) toggle.isOn = !toggle.isOn;
            receiver.SendMessage(method, arg, SendMessageOptions.DontRequireReceiver);
            return null;
        }
        return Scene.IsLocked ? "(the screen is locked)" : "(nothing on the screen answers " + method + (objectName == null ? "" : " on " + objectName) + ")";
    }

    static string Drag(Point[] cells)
    {
        PuzzleCtrl ctrl = InputScreens().Select(s => s.GetComponentInChildren<PuzzleCtrl>()).FirstOrDefault(c => c != null);
        if (ctrl == null || cells.Length == 0) return "(no board to drag on)";
        var path = new List<Point> { cells[0] };
        foreach (Point to in cells.Skip(1))
        {
            // The finger passes every cell on the way: along the row first, then the column.
            Point at = path[path.Count - 1];
            while (at.x != to.x) { at = new Point(at.x + Math.Sign(to.x - at.x), at.y); path.Add(at); }
            while (at.y != to.y) { at = new Point(at.x, at.y + Math.Sign(to.y - at.y)); path.Add(at); }
        }
        Board.Drag(ctrl, path.ToArray());
        return null;
    }

    /// <summary>What the screen shows: for the scene, each overlay and each popup, the texts of its
    /// active text meshes.</summary>
    public static string Show()
    {
        var sb = new StringBuilder();
        var screens = new List<GameObject>();
        if (Scene.CurrentScene() != null) screens.Add(Scene.CurrentScene());
        screens.AddRange(Scene.Overlays);
        screens.AddRange(Scene.Popups);
        screens.AddRange(InputScreens().Where(g => !screens.Contains(g) && g.GetComponentsInChildren<Transform>().Any(t => !string.IsNullOrEmpty(Text(t)))));
        foreach (GameObject screen in screens)
        {
            sb.Append("[").Append(screen.name).Append("]\n");
            foreach (Transform t in screen.GetComponentsInChildren<Transform>())
            {
                string text = Text(t);
                if (!string.IsNullOrEmpty(text) && (t.GetComponents<Renderer>().FirstOrDefault()?.enabled ?? true))
                    sb.Append("  ").Append(t.name).Append(": ").Append(text.Replace("\n", " / ")).Append("\n");
            }
        }
        PriveLio.Platform.Alert alert = PriveLio.Platform.ShownAlert;
        if (alert != null) sb.Append("[SystemAlert]\n  title: ").Append(alert.title).Append("\n  message: ").Append(alert.message)
            .Append("\n  yes: ").Append(alert.yes).Append("\n  no: ").Append(alert.no).Append("\n");
        if (Scene.IsLocked) sb.Append("(locked").Append(Scene.LockMessage == null ? "" : ": " + Scene.LockMessage).Append(")\n");
        return sb.ToString();
    }
}
