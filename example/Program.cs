// The start: it plays Unity's part. It builds each scene in code (scenes and art are not written), runs the player
// loop at about 60 frames a second and turns typed lines into the calls that the scene's buttons make.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Replaced by Build at each scene load; Command calls its methods and Screen reads its fields.
    /// </summary>
    public static Controler controler;
    /// <summary>
    /// Restarted by Step after sleeping, so each reading covers only the latest frame's work.
    /// </summary>
    static Stopwatch clock = Stopwatch.StartNew();

    public static void Main()
    {
        ConcurrentQueue<string> typed = new ConcurrentQueue<string>();
        // ReadLine blocks, so it runs on a background thread and passes lines through the
        // concurrent queue; a final null at end of input makes Main leave its loop.
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) typed.Enqueue(line);
            typed.Enqueue(null);
        }) { IsBackground = true }.Start();
        Load(0);
        while (!Engine.quit)
        {
            // At most one typed line per frame, so each command gets at least one Step before the
            // next.
            if (typed.TryDequeue(out string line))
            {
                if (line == null) break;
                Command(line.Trim());
            }
            Step();
        }
        Environment.Exit(0);
    }

    public static void Load(int level)
    {
        Engine.sceneBuilder = Build;
        Application.LoadLevel(level);
    }

    public static void Step()
    {
        Engine.Frame();
        // Pads frames to 16 ms, about 62 a second: a 10 ms frame sleeps 6 ms, while a 20 ms frame
        // gives -4 and the next one starts at once.
        int wait = 16 - (int)clock.ElapsedMilliseconds;
        if (wait > 0) Thread.Sleep(wait);
        clock.Restart();
    }

    static void Build(int level)
    {
        controler = new GameObject("Controler").AddComponent<Controler>();
        Fill(controler);
        // txtCastleTime now shows only while btnCastleTime is active, and Screen lists that object
        // as a button.
        controler.txtCastleTime.transform.parent = new GameObject("btnCastleTime").transform;
        // Towers sit 0.7 radians apart on a circle of radius 12; tower 1 lands near (9.18, 0,
        // 7.73).
        for (int t = 0; t < controler.towers.Length; t++)
            controler.towers[t].position = new Vector3(12 * (float)Math.Cos(t * 0.7), 0, 12 * (float)Math.Sin(t * 0.7));
        foreach (Transform prefab in new[] { controler.prefabRed, controler.prefabRed2, controler.prefabBlue, controler.prefabBlue2 })
            prefab.gameObject.AddComponent<ControlUnit>();
        new GameObject("Ads").AddComponent<AdsUnity>();
        Fill(new GameObject("Sound").AddComponent<SoundControler>());
        new GameObject("FPS").AddComponent<FPS>();
    }

    /// <summary>
    /// Each public instance field whose type, or array element type, derives from
    /// UnityEngine.Object gets new objects named after the field; other fields keep their values.
    /// </summary>
    static void Fill(Component component)
    {
        foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            Type type = field.FieldType.IsArray ? field.FieldType.GetElementType() : field.FieldType;
            if (!typeof(UnityEngine.Object).IsAssignableFrom(type)) continue;
            if (!field.FieldType.IsArray) field.SetValue(component, Make(type, field.Name));
            else
            {
                // towers gets MaxTower(16) = 9 entries, named towers0 to towers8; any other array
                // gets one entry.
                Array array = Array.CreateInstance(type, field.Name == "towers" ? StaticData.MaxTower(16) : 1);
                for (int i = 0; i < array.Length; i++) array.SetValue(Make(type, field.Name + i), i);
                field.SetValue(component, array);
            }
        }
    }

    static object Make(Type type, string name)
    {
        if (type == typeof(GameObject)) return new GameObject(name);
        if (typeof(Component).IsAssignableFrom(type)) return new GameObject(name).AddComponent(type);
        UnityEngine.Object made = (UnityEngine.Object)Activator.CreateInstance(type);
        made.name = name;
        return made;
    }

    static void Command(string line)
    {
        // At most two words: a method declared on Controler itself and one optional argument, so
        // only methods with zero or one parameter can be called.
        string[] words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        MethodInfo method = words.Length == 0 ? null : typeof(Controler).GetMethod(words[0]);
        // These two lines win over any Controler method of the same name.
        if (line == "screen") Screen();
        else if (line == "Escape") Engine.PressKey(KeyCode.Escape);
        else if (method == null || method.DeclaringType != typeof(Controler) || method.GetParameters().Length != words.Length - 1)
            Console.WriteLine("unknown: " + line);
        else
        {
            try
            {
                method.Invoke(controler, method.GetParameters().Select(p => Convert.ChangeType(words[1], p.ParameterType)).ToArray());
            }
            catch (Exception e)
            {
                // Invoke wraps what the method throws, so the inner exception is printed; a failed
                // conversion arrives unwrapped.
                Console.WriteLine(e.InnerException ?? e);
            }
        }
    }

    /// <summary>
    /// Lists non-empty texts of active objects, otherwise the names of active panels and buttons,
    /// then the clash button, unit counts and life bar widths.
    /// </summary>
    static void Screen()
    {
        foreach (GameObject go in Engine.objects.Where(o => o.activeInHierarchy))
        {
            Text text = go.GetComponent<Text>();
            if (text != null && text.text != "") Console.WriteLine(go.name + ": " + text.text.Replace("\n", " "));
            else if (go.name.StartsWith("panel") || go.name.StartsWith("btn")) Console.WriteLine("[" + go.name + "]");
        }
        Console.WriteLine("btnClash " + (controler.btnClash.interactable ? "can" : "cannot") + " be pressed");
        Console.WriteLine("blue units " + controler.listBlue.Count + ", red units " + controler.listRed.Count
            + ", life bars blue " + controler.lifeBlue.localScale.x + " red " + controler.lifeRed.localScale.x);
    }
}
