// The start: loads the first scene, runs the player loop and reads commands from standard input,
// one a line (see Commands); prints the game's log and what `show` finds on screen.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    const string Commands = "wait SECONDS | frames N | click HANDLER_OR_BUTTON [ARGS...] | touch down|move|up X Y | key escape | type FIELD TEXT | pick DROPDOWN INDEX | load SCENE | show | quit";

    public static void Main()
    {
        Scenes.Register();
        Application.quitting += () => Environment.Exit(0);
        SceneManager.LoadScene(0);
        PlayerLoop.Frame();
        Console.WriteLine("ready: " + Commands);
        for (string line; (line = Console.ReadLine()) != null;)
        {
            string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) continue;
            try
            {
                switch (w[0])
                {
                    case "quit": return;
                    case "wait": PlayerLoop.RunFrames((int)Math.Ceiling(float.Parse(w[1]) / PlayerLoop.Step - 1e-3)); break;
                    case "frames": PlayerLoop.RunFrames(int.Parse(w[1])); break;
                    case "click": Click(w[1], w.Skip(2).ToArray()); PlayerLoop.Frame(); break;
                    case "touch": Input.SetTouch(w[1] == "down" ? TouchPhase.Began : w[1] == "up" ? TouchPhase.Ended : TouchPhase.Moved, float.Parse(w[2]), float.Parse(w[3])); PlayerLoop.Frame(); break;
                    case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true)); PlayerLoop.RunFrames(2); break;
                    case "type": Field<InputField>(w[1]).text = string.Join(" ", w.Skip(2)); break;
                    case "pick": Field<Dropdown>(w[1]).value = int.Parse(w[2]); break;
                    case "load": SceneManager.LoadScene(w[1]); PlayerLoop.Frame(); break;
                    case "show": Show(); break;
                    default: Console.WriteLine("? " + Commands); break;
                }
            }
            catch (Exception e) { Console.WriteLine("! " + (e.InnerException ?? e).Message); }
        }
    }


    static MonoBehaviour[] Live() => UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.isActiveAndEnabled).ToArray();

    // A UI handler on the live component that has it, as a button wired in the scene would call it;
    // else a shown, unlocked Button of that name (a field's or an object's), whose onClick is invoked, or a Toggle, turned on.
    // TYPE.HANDLER picks the component when several have the handler (N5UIPopupPause.ON_CLICK_CONTINUE).
    static void Click(string name, string[] args)
    {
        string type = name.Contains('.') ? name.Split('.')[0] : null;
        name = name.Split('.').Last();
        foreach (MonoBehaviour b in Live().Where(b => type == null || b.GetType().Name == type))
        {
            MethodInfo m = b.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                .FirstOrDefault(x => x.Name == name && x.GetParameters().Count(p => !p.HasDefaultValue) <= args.Length && x.GetParameters().Length >= args.Length);
            if (m == null) continue;
            object[] values = m.GetParameters().Select((p, i) => i >= args.Length ? p.DefaultValue
                : p.ParameterType.IsEnum ? Enum.Parse(p.ParameterType, args[i], true) : Convert.ChangeType(args[i], p.ParameterType)).ToArray();
            object r = m.Invoke(b, values);
            if (r is System.Collections.IEnumerator co) b.StartCoroutine(co);
            return;
        }
        Selectable s = Field<Selectable>(name);
        if (s is Toggle t) t.isOn = true; else ((Button)s).onClick.Invoke();
    }

    static T Field<T>(string name) where T : Component =>
        Live().SelectMany(b => b.GetType().GetFields().Where(f => f.Name == name).Select(f => f.GetValue(b) as T)).Append(GameObject.Find(name)?.GetComponent<T>())
        .FirstOrDefault(x => x && x.gameObject.activeInHierarchy && (x as Selectable)?.interactable != false) ?? throw new ArgumentException("no " + typeof(T).Name + " " + name);

    // The scene, then each shown object holding a text or a control, with its path and text.
    static void Show()
    {
        Console.WriteLine("scene " + SceneManager.GetActiveScene().name + (N5GameMaster.Static ? " state " + N5GameMaster.Static.GetState() : ""));
        foreach (Transform root in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null)) Show(root, "");
    }

    // Returns whether anything under the object was printed; a shown panel with nothing in it is printed by its name.
    static bool Show(Transform at, string path)
    {
        path += at.name;
        bool any = false;
        foreach (Behaviour c in at.GetComponents<Behaviour>().Where(c => c.enabled && (c is Text t && t.text != "" || (c is Toggle o ? o.isOn : c is Selectable))))
        {
            Console.WriteLine("  " + path + (c is Text x ? ": " + x.text.Replace("\n", " ") : c is InputField f ? " [" + f.text + "]" : " (" + c.GetType().Name + (c is Toggle ? " on" : c is Dropdown d ? " " + d.value : "") + (((Selectable)c).interactable ? ")" : " off)")));
            any = true;
        }
        // A body on the field (knight, block), at the point of the screen it shows on.
        if (at.GetComponent<Rigidbody>() && Camera.main)
        {
            Console.WriteLine("  " + path + " @ " + Camera.main.WorldToScreenPoint(at.position));
            any = true;
        }
        foreach (Transform t in at) if (t.gameObject.activeSelf) any |= Show(t, path + "/");
        if (!any && Scenes.Panels.Contains(at.gameObject)) Console.WriteLine("  " + path);
        return any || Scenes.Panels.Contains(at.gameObject);
    }
}
