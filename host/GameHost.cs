// Runs the game the way the engine would: loads a scene, runs the frame loop and turns one typed
// command at a time into the player's input. Tests drive it in process exactly as Program does.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameHost
{
    public void Start(string scene)
    {
        Engine.Clear();
        Engine.Scenes = Scenes.Names;
        Engine.BuildScene = Scenes.Build;
        Engine.LoadPrefab = Scenes.LoadPrefab;
        SceneManager.LoadScene(scene);
        Wait(0.1f);
    }

    public void Stop()
    {
        Engine.Clear();
    }

    public void Wait(float seconds)
    {
        for (int i = 0; i < Math.Max(1, (int)Math.Round(seconds / Engine.FrameTime)); i++)
            Engine.Frame();
    }

    /// <summary>Carries out one typed command and lets 0.1 s pass; false once the run should end.</summary>
    public bool Run(string line)
    {
        var parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0)
            return true;
        var arg = parts.Length > 1 ? parts[1] : "";
        switch (parts[0])
        {
            case "key": Input.PressKey(Key(arg)); break;
            case "hold": Input.HoldKey(Key(arg)); break;
            case "release": Input.ReleaseKey(Key(arg)); break;
            case "mouse":
                var xy = arg.Split(' ').Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray();
                Input.SetMousePosition(new Vector3(xy[0], xy[1], 0));
                break;
            case "click": Input.Click(); break;
            case "wheel": Input.ScrollWheel(float.Parse(arg, CultureInfo.InvariantCulture)); break;
            case "type": TMP_InputField.focused.text = arg; break;
            case "press": Press(arg); break;
            case "wait": Wait(float.Parse(arg, CultureInfo.InvariantCulture)); return true;
            case "screen": Screen(); return true;
            case "quit": return false;
            default: Console.WriteLine("Unknown command: " + parts[0]); return true;
        }
        Wait(0.1f);
        return true;
    }

    static KeyCode Key(string name) => (KeyCode)Enum.Parse(typeof(KeyCode), name, true);

    // "press Type.Method [value]" or "press Type#object.Method [value]": calls the public handler
    // that the scene wires to a button, toggle or slider, on the active object of that type; where
    // the scene has such controls, only while one of them is shown and interactable. A UI control
    // itself (Toggle#red) is one of Unity's UI types; a click handler (OnPointerClick) gets the
    // pointer's event, as a click on the object gives it.
    static void Press(string arg)
    {
        var words = arg.Split(' ', 2);
        var dot = words[0].LastIndexOf('.');
        var target = words[0].Substring(0, Math.Max(0, dot)).Split('#');
        var type = typeof(Main).Assembly.GetType(target[0]) ?? typeof(Toggle).Assembly.GetType("UnityEngine.UI." + target[0]);
        bool Pointer(MethodInfo m) => words.Length == 1 && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType == typeof(PointerEventData);
        var method = type?.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public)
            .FirstOrDefault(m => m.Name == words[0].Substring(dot + 1) && (m.GetParameters().Length == (words.Length > 1 ? 1 : 0) || Pointer(m)));
        if (method == null)
        {
            Console.WriteLine("No handler " + words[0]);
            return;
        }
        var component = UnityEngine.Object.FindObjectsOfType(type).Cast<Component>()
            .FirstOrDefault(c => target.Length == 1 || c.gameObject.name == target[1]);
        if (component == null && !method.IsStatic)
        {
            Console.WriteLine("Nothing active of type " + target[0]);
            return;
        }
        var controls = Resources.FindObjectsOfTypeAll<Selectable>().Where(control => Wired(control, component, method.Name)).ToList();
        if (controls.Count > 0 && !controls.Any(control => control.IsInteractable()))
        {
            Console.WriteLine("Hidden or disabled: " + words[0]);
            return;
        }
        var value = words.Length > 1
            ? new[] { Convert.ChangeType(words[1], method.GetParameters()[0].ParameterType, CultureInfo.InvariantCulture) }
            : method.GetParameters().Length == 1 ? new object[] { new PointerEventData { position = Input.mousePosition } } : null;
        method.Invoke(method.IsStatic ? null : component, value);
    }

    static bool Wired(Selectable control, Component target, string method)
    {
        UnityEventBase calls = control is Button button ? button.onClick : control is Toggle toggle ? toggle.onValueChanged : (control as Slider)?.onValueChanged;
        return calls != null && Enumerable.Range(0, calls.GetPersistentEventCount()).Any(i => calls.GetPersistentTarget(i) == target && calls.GetPersistentMethodName(i) == method);
    }

    static void Screen()
    {
        Console.WriteLine("scene: " + SceneManager.GetActiveScene().name);
        Console.WriteLine("dialogs: " + string.Join(", ", Dialogs.Modals.Where(d => d).Select(d => d.name)));
        foreach (var text in UnityEngine.Object.FindObjectsOfType<TMP_Text>().Where(t => !string.IsNullOrEmpty(t.text)))
            Console.WriteLine("text " + text.name + ": " + text.text);
        if (LevelInterface.instance || BoardEditor.instance)
            Scenes.LevelScreen();
    }
}
