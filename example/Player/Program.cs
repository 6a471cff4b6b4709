// The start of the game: the host's part only. It boots the engine stand-in on the game's data, loads the first
// scene, runs frames at a fixed step and passes typed input to the engine; it holds no game logic and no layout.
//   frames N      run N frames (1/30 s each)
//   touch X Y     a finger on the screen at X Y (pixels, origin bottom left); release   the finger leaves
//   tap PATH      touch where the object at PATH shows on screen, release next frame
//   click PATH    press the UI Button or Toggle at PATH
//   type PATH TEXT  write TEXT into the UI InputField at PATH and end the edit
//   key NAME      press a key (Escape is the back key)
//   accel X Y Z   the phone's acceleration in g (at rest 0 -1 0); a jolt and back is a shake
//   show          print the scenes and their active objects with their texts
//   quit
// PATH is Root/Child/... from a scene root; Name#N is the N-th (from 0) child, or active root, of that name (list and flying items share names).
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    private const float Step = 1f / 30f;

    public static void Main(string[] args)
    {
        var root = AppContext.BaseDirectory;
        while (root != null && !Directory.Exists(Path.Combine(root, "002_Assets"))) root = Path.GetDirectoryName(root.TrimEnd('/'));
        if (root == null) throw new DirectoryNotFoundException("002_Assets not found above " + AppContext.BaseDirectory);
        var persistent = args.Length > 0 ? args[0] : Path.Combine(root, ".persist");
        Engine.Boot(Path.Combine(root, "002_Assets"), persistent, "SplashWindow");
        Engine.Frame(Step);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            var rest = line.Trim().Substring(words[0].Length).Trim();
            try
            {
                switch (words[0])
                {
                    case "frames":
                        for (var i = 0; i < int.Parse(words[1]); i++) Engine.Frame(Step);
                        break;
                    case "touch":
                        Input.HostTouch(float.Parse(words[1]), float.Parse(words[2]));
                        Engine.Frame(Step);
                        break;
                    case "release":
                        Input.HostRelease();
                        Engine.Frame(Step);
                        break;
                    case "tap":
                        var target = Find(rest);
                        var screen = Camera.main.WorldToScreenPoint(target.transform.position);
                        Input.HostTouch(screen.x, screen.y);
                        Engine.Frame(Step);
                        Input.HostRelease();
                        Engine.Frame(Step);
                        break;
                    case "click":
                        Click(Find(rest));
                        Engine.Frame(Step);
                        break;
                    case "type":
                        var space = rest.IndexOf(' ');
                        var field = Find(space < 0 ? rest : rest.Substring(0, space)).GetComponent<InputField>();
                        if (field == null) throw new ArgumentException("no InputField at " + rest);
                        field.text = space < 0 ? "" : rest.Substring(space + 1);
                        field.onEndEdit.Invoke(field.text);
                        Engine.Frame(Step);
                        break;
                    case "key":
                        Input.HostKey((KeyCode)Enum.Parse(typeof(KeyCode), rest, true));
                        Engine.Frame(Step);
                        break;
                    case "accel":
                        Input.HostAcceleration(new Vector3(float.Parse(words[1]), float.Parse(words[2]), float.Parse(words[3])));
                        Engine.Frame(Step);
                        break;
                    case "show":
                        Show();
                        break;
                    case "quit":
                        Engine.Quit();
                        return;
                    default:
                        Console.WriteLine("? frames N | touch X Y | release | tap PATH | click PATH | type PATH TEXT | key NAME | accel X Y Z | show | quit");
                        break;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("! " + e.Message);
            }
        }
        Engine.Quit();
    }

    private static GameObject[] Roots()
    {
        return Enumerable.Range(0, SceneManager.sceneCount).SelectMany(i => SceneManager.GetSceneAt(i).GetRootGameObjects()).ToArray();
    }

    private static GameObject Find(string path)
    {
        var parts = path.Split(new[] { '/' }, 2);
        var hash = parts[0].LastIndexOf('#');
        var name = hash > 0 ? parts[0].Substring(0, hash) : parts[0];
        var skip = hash > 0 ? int.Parse(parts[0].Substring(hash + 1)) : 0;
        foreach (var r in Roots().Where(r => r.name == name && r.activeInHierarchy).Skip(skip))
        {
            var t = parts.Length == 1 ? r.transform : Find(r.transform, parts[1]);
            if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
        }
        throw new ArgumentException("no active object at " + path);
    }

    private static Transform Find(Transform t, string path)
    {
        foreach (var part in path.Split('/'))
        {
            var hash = part.LastIndexOf('#');
            var name = hash > 0 ? part.Substring(0, hash) : part;
            var index = hash > 0 ? int.Parse(part.Substring(hash + 1)) : 0;
            t = t.Cast<Transform>().Where(c => c.name == name).ElementAtOrDefault(index);
            if (t == null) return null;
        }
        return t;
    }

    private static void Click(GameObject go)
    {
        var button = go.GetComponent<Button>();
        var toggle = go.GetComponent<Toggle>();
        if (!(button != null && button.HostClick() || toggle != null && toggle.HostClick()))
        {
            throw new ArgumentException(go.name + " is not an interactable Button or Toggle");
        }
    }

    private static void Show()
    {
        for (var i = 0; i < SceneManager.sceneCount; i++)
        {
            Console.WriteLine("[" + SceneManager.GetSceneAt(i).name + "]");
            foreach (var r in SceneManager.GetSceneAt(i).GetRootGameObjects()) Show(r.transform, 0);
        }
    }

    private static void Show(Transform t, int depth)
    {
        if (!t.gameObject.activeInHierarchy) return;
        var line = new string(' ', depth * 2) + t.name;
        var text = t.GetComponent<Text>();
        if (text != null && text.enabled) line += " \"" + text.text + "\"";
        var tmp = t.GetComponent<TMPro.TMP_Text>();
        if (tmp != null && tmp.enabled) line += " \"" + tmp.text + "\"";
        var toggle = t.GetComponent<Toggle>();
        if (toggle != null) line += toggle.isOn ? " [on]" : " [off]";
        if (t.GetComponent<Button>() != null) line += " [button]";
        Console.WriteLine(line);
        foreach (Transform child in t) Show(child, depth + 1);
    }
}
