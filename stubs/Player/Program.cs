// Stand-in for the Unity player: starts at Menu_Start, runs frames, reads typed commands from standard input
// and prints what happened and what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Player
{
    /// <summary>Game time that runs after each input, enough for a pending scene change (0.5 s) to happen.</summary>
    public const float SettleSeconds = 0.6f;
    static readonly List<string> s_Printed = new List<string>();

    public static void Main()
    {
        Start();
        Console.WriteLine(TakePrinted() + Screen());
        string line;
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            string result;
            try
            {
                result = Execute(line);
            }
            catch (Exception e)
            {
                result = TakePrinted() + "error: " + e.Message + "\n";
            }
            Console.WriteLine("> " + line.Trim());
            Console.Write(result + (line.Trim() == "show" ? "" : Screen()));
            Console.WriteLine();
        }
    }

    /// <summary>A fresh world at Menu_Start, its first frames run.</summary>
    public static void Start()
    {
        World.Reset();
        World.Output = s_Printed.Add;
        World.SceneBuilder = Scenes.Build;
        World.LoadScene("Menu_Start");
        Run(SettleSeconds);
    }

    public static void Run(float seconds)
    {
        for (int i = 0; i < Math.Round(seconds / World.FrameTime); i++)
            World.Step();
    }

    public static string TakePrinted()
    {
        string text = string.Concat(s_Printed.Select(l => l + "\n"));
        s_Printed.Clear();
        return text;
    }

    /// <summary>Runs one typed command and returns what it printed; "show" returns the screen.</summary>
    public static string Execute(string line)
    {
        string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float F(int i) => float.Parse(w[i], CultureInfo.InvariantCulture);
        switch (w.Length == 0 ? "" : w[0])
        {
            case "show":
                return TakePrinted() + Screen();
            case "tap":
                GameObject target = GameObject.Find(string.Join(" ", w.Skip(1)));
                if (target == null)
                    return TakePrinted() + "no active object named '" + string.Join(" ", w.Skip(1)) + "'\n";
                Vector2 centre = Centre(target);
                return Click(centre.x, centre.y);
            case "click":
                return Click(F(1), F(2));
            case "drag":
                // Unity's Input only reads the device and has no setter. Here the pointer is
                // placed by hand: it is held down at the start point for one frame, then moved in
                // ten equal one-frame steps while held, then released at the end point before the
                // settle time runs.
                Input.SetMouse(new Vector2(F(1), F(2)), true);
                World.Step();
                for (int i = 1; i <= 10; i++)
                {
                    Input.SetMouse(new Vector2(F(1) + (F(3) - F(1)) * i / 10, F(2) + (F(4) - F(2)) * i / 10), true);
                    World.Step();
                }
                Input.SetMouse(new Vector2(F(3), F(4)), false);
                Run(SettleSeconds);
                return TakePrinted();
            case "key":
                Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true));
                Run(SettleSeconds);
                return TakePrinted();
            case "pick":
                GameObject picked = GameObject.Find(w[1]);
                Dropdown dropdown = picked ? picked.GetComponent<Dropdown>() : null;
                if (dropdown == null)
                    return TakePrinted() + "no active dropdown named '" + w[1] + "'\n";
                dropdown.value = int.Parse(w[2], CultureInfo.InvariantCulture);
                Run(SettleSeconds);
                return TakePrinted();
            case "wait":
                Run(F(1));
                return TakePrinted();
            default:
                return "commands: show, tap NAME, click X Y, drag X1 Y1 X2 Y2, key Escape, pick NAME INDEX, wait SECONDS, quit\n";
        }
    }

    static string Click(float x, float y)
    {
        Input.SetMouse(new Vector2(x, y), true);
        World.Step();
        Input.SetMouse(new Vector2(x, y), false);
        Run(SettleSeconds);
        return TakePrinted();
    }

    public static Vector2 Centre(GameObject go)
    {
        Vector3[] c = new Vector3[4];
        ((RectTransform)go.transform).GetWorldCorners(c);
        return (c[0] + c[2]) * 0.5f;
    }

    /// <summary>The scene, then each active object with what it shows, indented by depth.</summary>
    public static string Screen()
    {
        StringBuilder sb = new StringBuilder("[" + World.SceneName + "]\n");
        int skipBelow = int.MaxValue;
        foreach ((GameObject go, int depth) in World.DrawOrder())
        {
            if (depth > skipBelow)
                continue;
            skipBelow = int.MaxValue;
            Image image = go.GetComponent<Image>();
            Text text = go.GetComponent<Text>();
            Dropdown dropdown = go.GetComponent<Dropdown>();
            Animator animator = go.GetComponent<Animator>();
            string line = new string(' ', depth * 2) + go.name;
            if (go.name == "LayerDecorations")
            {
                skipBelow = depth;
                sb.AppendLine(line + ": " + go.transform.childCount + " decorations");
                continue;
            }
            if (image == null && text == null && dropdown == null && animator == null && go.GetComponent<Button>() == null)
            {
                sb.AppendLine(line);
                continue;
            }
            Vector3[] c = new Vector3[4];
            ((RectTransform)go.transform).GetWorldCorners(c);
            Vector2 centre = Centre(go);
            line += string.Format(CultureInfo.InvariantCulture, " @({0:0},{1:0}) {2:0}x{3:0}", centre.x, centre.y, Math.Abs(c[2].x - c[0].x), Math.Abs(c[2].y - c[0].y));
            float angle = go.transform.rotation.ClockwiseDegrees;
            if (angle != 0)
                line += " rot " + angle;
            if (image != null)
            {
                line += " [" + (image.sprite ? image.sprite.name : "none") + "]";
                Color32 col = image.color;
                if (col.r != 255 || col.g != 255 || col.b != 255)
                    line += " colour " + col;
            }
            if (text != null)
                line += " \"" + text.text.Replace("\n", " ") + "\"";
            if (dropdown != null)
                line += " value " + dropdown.value + " (" + dropdown.options[dropdown.value].text + ")";
            if (animator != null)
                line += " anim " + animator.stateName;
            sb.AppendLine(line);
        }
        return sb.ToString();
    }
}
