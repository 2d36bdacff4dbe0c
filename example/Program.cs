// Host: stands in for the engine player and the scene files; this part runs frames and feeds the pointer from typed commands.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public static class Program
{
    const string Usage = "commands: wait S | click X Y|NAME | down X Y|NAME | drag X Y|NAME | up | swipe N X1 Y1 X2 Y2 | look | quit";
    static Vector2 pointer;
    static bool held;

    public static int Main(string[] args)
    {
        string scene = "Splash", script = null;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--scene" && i + 1 < args.Length) scene = args[++i];
            else script = args[i];
        }
        Engine.Reset();
        Scenes.Register();
        // The select and main screens need the characters the title screen makes, so they start from it.
        if (scene == "SelectScreen" || scene == "MainScreen")
        {
            Application.LoadLevel("StartScreen");
            Frames(2);
        }
        Application.LoadLevel(scene);
        Engine.Frame();
        TextReader input = script != null ? new StreamReader(script) : Console.In;
        string line;
        while ((line = input.ReadLine()) != null && Command(line)) { }
        return 0;
    }

    // Runs one command line (echoed after "> "; '#' starts a comment); false on quit.
    public static bool Command(string line)
    {
        int hash = line.IndexOf('#');
        line = (hash >= 0 ? line.Substring(0, hash) : line).Trim();
        if (line.Length == 0) return true;
        Console.WriteLine("> " + line);
        return Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries));
    }

    static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

    static void Frames(int n) { for (int i = 0; i < n; i++) Engine.Frame(); }

    static bool Run(string[] a)
    {
        try
        {
            switch (a[0])
            {
                case "quit": return false;
                case "wait": Engine.Run(F(a[1])); return true;
                case "look": foreach (string s in Engine.Look()) Console.WriteLine(s); return true;
                case "click":
                    Vector2 p = Point(a, "click");
                    Engine.SetPointer(pointer = p);
                    Frames(3);
                    Engine.SetPointer();
                    Frames(3);
                    held = false;
                    return true;
                case "down":
                    Engine.SetPointer(pointer = Point(a, "down"));
                    held = true;
                    Frames(2);
                    return true;
                case "drag":
                    if (held) Move(pointer, Point(a, "drag"), 1, false);
                    else Console.WriteLine("drag: nothing is held (use down first)");
                    return true;
                case "up":
                    Console.WriteLine("up at " + pointer);
                    Engine.SetPointer();
                    held = false;
                    Frames(3);
                    return true;
                case "swipe":
                    int n = int.Parse(a[1]);
                    Vector2 from = new Vector2(F(a[2]), F(a[3])), to = new Vector2(F(a[4]), F(a[5]));
                    Console.WriteLine("swipe " + n + " fingers from " + from + " to " + to);
                    Move(from, to, n, true);
                    Engine.SetPointer();
                    held = false;
                    Frames(3);
                    return true;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
        {
            Console.WriteLine(e is ArgumentException ? e.Message : Usage);
            return true;
        }
        Console.WriteLine(Usage);
        return true;
    }

    // Moves the pointer (n fingers 60 pixels apart, pressed first if asked) from one point to another over ten frames.
    static void Move(Vector2 from, Vector2 to, int n, bool press)
    {
        for (int step = press ? 0 : 1; step <= 10; step++)
        {
            Vector2 p = Vector2.Lerp(from, to, step / 10f);
            Engine.SetPointer(Enumerable.Range(0, n).Select(i => p + new Vector2(60 * i, 0)).ToArray());
            Engine.Frame();
            pointer = p;
        }
        Frames(1);
    }

    // A screen point from "X Y", or the screen centre of the active object NAME (or of what shows "sprite NAME").
    static Vector2 Point(string[] a, string verb)
    {
        float x, y;
        if (a.Length == 3 && float.TryParse(a[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
            && float.TryParse(a[2], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
        {
            Console.WriteLine(verb + " at (" + x + ", " + y + ")");
            return new Vector2(x, y);
        }
        string name = string.Join(" ", a.Skip(1));
        if (name.Length == 0) throw new IndexOutOfRangeException();
        Vector2[] found = UnityEngine.Object.FindObjectsOfType<GameObject>()
            .Where(g => g.name == name || g.renderer != null && g.renderer.enabled && g.renderer.shows == "sprite " + name)
            .Select(Centre).ToArray();
        if (found.Length == 0) throw new ArgumentException(verb + ": no active object " + name);
        Vector2[] shown = found.Where(v => v.x >= 0 && v.y >= 0 && v.x <= Screen.width && v.y <= Screen.height).ToArray();
        if (shown.Length == 0) throw new ArgumentException(verb + ": " + name + " is off the screen");
        Vector2 p = shown[0];
        Console.WriteLine(verb + " " + name + " at (" + Mathf.RoundToInt(p.x) + ", " + Mathf.RoundToInt(p.y) + ")");
        return new Vector2(Mathf.RoundToInt(p.x), Mathf.RoundToInt(p.y));
    }

    static Vector2 Centre(GameObject g)
    {
        Vector3 w = g.transform.position;
        if (g.renderer != null && g.renderer.bounds.size != Vector3.zero) w = g.renderer.bounds.center;
        else if (g.GetComponent<BoxCollider>() != null) w = g.transform.TransformPoint(g.GetComponent<BoxCollider>().center);
        else if (g.GetComponent<BoxCollider2D>() != null) w = g.transform.TransformPoint(g.GetComponent<BoxCollider2D>().center);
        return Camera.main.WorldToScreenPoint(w);
    }
}
