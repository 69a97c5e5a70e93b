// Stand-in for the Unity player (the host program): it loads scene 0 and runs frames in real time,
// reading typed commands from its input that stand for the user's mouse and keyboard.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Player
{
    // The object under the pointer and its parents.
    static List<GameObject> s_Hovered = new List<GameObject>();

    public static int Main(string[] args)
    {
        Run(Console.In);
        return 0;
    }

    /// <summary>Runs the program until the input ends, `quit` is typed or the program quits.</summary>
    public static void Run(TextReader input, string persistentDataPath = null)
    {
        EngineLoop.Reset();
        s_Hovered = new List<GameObject>();
        if (persistentDataPath != null)
            Application.SetPaths(Application.dataPath, persistentDataPath);
        var lines = new BlockingCollection<string>();
        var reader = new Thread(() =>
        {
            string line;
            while ((line = input.ReadLine()) != null) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true };
        reader.Start();

        EngineLoop.Boot(typeof(SplashLoader).Assembly);
        var clock = Stopwatch.StartNew();
        double last = 0, waitUntil = 0;
        while (!EngineLoop.QuitRequested)
        {
            double now = clock.Elapsed.TotalSeconds;
            EngineLoop.Frame((float)Math.Min(now - last, 0.1));
            last = now;
            if (EngineLoop.QuitRequested || now < waitUntil) { Thread.Sleep(5); continue; }
            if (lines.TryTake(out string command, 5))
            {
                string[] words = command.Trim().Split(' ', 2);
                string rest = words.Length > 1 ? words[1] : "";
                try
                {
                    if (words[0] == "quit") break;
                    if (words[0] == "wait") waitUntil = clock.Elapsed.TotalSeconds + double.Parse(rest, System.Globalization.CultureInfo.InvariantCulture);
                    else Execute(words[0], rest);
                }
                catch (Exception e)
                {
                    Console.WriteLine("player: " + command + ": " + e.Message);
                }
            }
            else if (lines.IsCompleted) break;
        }
        EngineLoop.Quit();
    }

    static void Execute(string verb, string rest)
    {
        switch (verb)
        {
            case "click": Click(Find(rest)); break;
            case "type":
                string[] pathText = rest.Split(' ', 2);
                InputField field = Find(pathText[0]).GetComponent<InputField>();
                field.text = pathText.Length > 1 ? pathText[1] : "";
                field.onEndEdit.Invoke(field.text);
                break;
            case "set":
                string[] pathValue = rest.Split(' ');
                GameObject target = Find(pathValue[0]);
                float value = float.Parse(pathValue[1], System.Globalization.CultureInfo.InvariantCulture);
                if (target.GetComponent<Slider>() != null) target.GetComponent<Slider>().value = value;
                else target.GetComponent<Scrollbar>().value = value;
                break;
            case "drag":
                string[] pathMove = rest.Split(' ');
                Drag(Find(pathMove[0]), float.Parse(pathMove[1], System.Globalization.CultureInfo.InvariantCulture),
                    float.Parse(pathMove[2], System.Globalization.CultureInfo.InvariantCulture));
                break;
            case "key":
                foreach (string key in rest.Split(' ')) Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), key));
                break;
            case "scroll":
                string[] amountKeys = rest.Split(' ', 2);
                Input.SetAxis("Mouse ScrollWheel", float.Parse(amountKeys[0], System.Globalization.CultureInfo.InvariantCulture));
                if (amountKeys.Length > 1) Execute("key", amountKeys[1]);
                break;
            case "show": Show(Find(rest).transform, rest); break;
            case "tree":
                foreach (GameObject root in rest.Length > 0 ? new[] { Find(rest) } : EngineLoop.RootObjects.ToArray())
                    if (root != null && root.activeInHierarchy) Tree(root.transform, "");
                break;
            default: Console.WriteLine("player: unknown command " + verb); break;
        }
    }

    static GameObject Find(string path)
    {
        GameObject found = path.Contains('#') ? FindNumbered(path) : GameObject.Find(path);
        if (found == null) throw new ArgumentException("no active object " + path);
        return found;
    }

    /// <summary>A path segment "name#n" picks the n-th active sibling of that name (1 is the first).</summary>
    static GameObject FindNumbered(string path)
    {
        var level = EngineLoop.RootObjects.Select(root => root.transform);
        Transform found = null;
        foreach (string segment in path.Split('/'))
        {
            string[] nameNumber = segment.Split('#');
            int number = nameNumber.Length > 1 ? int.Parse(nameNumber[1]) : 1;
            found = level.Where(node => node.name == nameNumber[0] && node.gameObject.activeInHierarchy).Skip(number - 1).FirstOrDefault();
            if (found == null) return null;
            Transform parent = found;
            level = Enumerable.Range(0, parent.childCount).Select(parent.GetChild);
        }
        return found.gameObject;
    }

    static void Click(GameObject target)
    {
        Hover(target);
        if (target.GetComponent<Button>() != null) { target.GetComponent<Button>().Press(); return; }
        if (target.GetComponent<Toggle>() != null) { target.GetComponent<Toggle>().Press(); return; }
        PointerEventData data = Press(target);
        foreach (var handler in target.GetComponents<IPointerClickHandler>()) handler.OnPointerClick(data);
    }

    /// <summary>Press on the object, begin a drag, move the pointer by (dx, dy) and drag; the button is released the frame after.</summary>
    static void Drag(GameObject target, float dx, float dy)
    {
        Hover(target);
        PointerEventData data = Press(target);
        foreach (var handler in target.GetComponents<IBeginDragHandler>()) handler.OnBeginDrag(data);
        Input.SetMousePosition(Input.mousePosition + new Vector3(dx, dy, 0f));
        data.position = Input.mousePosition;
        foreach (var handler in target.GetComponents<IDragHandler>()) handler.OnDrag(data);
    }

    /// <summary>The object becomes the one under the pointer and gets a left press.</summary>
    static PointerEventData Press(GameObject target)
    {
        EngineLoop.PointerTarget = target;
        Camera camera = Camera.main;
        Input.SetMousePosition(target.GetComponent<RectTransform>() != null || camera == null
            ? target.transform.position : camera.WorldToScreenPoint(target.transform.position));
        Input.PressMouse(0);
        var data = new PointerEventData(EventSystem.current) { position = Input.mousePosition };
        foreach (var handler in target.GetComponents<IPointerDownHandler>()) handler.OnPointerDown(data);
        return data;
    }

    /// <summary>The objects newly under the pointer (the object and its parents) get pointer-enter, those no longer under it pointer-exit.</summary>
    static void Hover(GameObject target)
    {
        var under = new List<GameObject>();
        for (Transform node = target.transform; node != null; node = node.parent) under.Add(node.gameObject);
        var data = new PointerEventData(EventSystem.current) { position = Input.mousePosition };
        foreach (GameObject left in s_Hovered.Except(under).Where(g => g != null))
            foreach (var handler in left.GetComponents<IPointerExitHandler>()) handler.OnPointerExit(data);
        foreach (GameObject entered in under.Except(s_Hovered))
            foreach (var handler in entered.GetComponents<IPointerEnterHandler>()) handler.OnPointerEnter(data);
        s_Hovered = under;
    }

    static void Show(Transform node, string path)
    {
        if (!node.gameObject.activeInHierarchy) return;
        InputField field = node.GetComponent<InputField>();
        Text text = node.GetComponent<Text>();
        if (field != null) Console.WriteLine(path + " [InputField] = " + field.text);
        else if (text != null) Console.WriteLine(path + " = " + text.text);
        for (int i = 0; i < node.childCount; i++)
            Show(node.GetChild(i), path + "/" + node.GetChild(i).name);
    }

    static void Tree(Transform node, string indent)
    {
        if (!node.gameObject.activeSelf) return;
        var names = node.GetComponents<Component>().Where(c => !(c is Transform)).Select(c => c.GetType().Name);
        Console.WriteLine(indent + node.name + " [" + string.Join(", ", names) + "]");
        for (int i = 0; i < node.childCount; i++) Tree(node.GetChild(i), indent + "  ");
    }
}
