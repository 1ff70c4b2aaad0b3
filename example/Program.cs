// The start: builds the level scene, runs 60 frames a second of game time and reads commands from
// stdin, printing the screen as text after each.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// Starts at the top middle of the 600 by 900 screen, (300, 900); aim replaces it, and fire's
    /// release is sent there too.
    /// </summary>
    static Vector2 aim = new Vector2(Screen.width / 2f, Screen.height);

    public static int Main(string[] args)
    {
        // The optional second argument names a NetworkReachability member such as NotReachable;
        // Enum.Parse throws on any other name.
        if (args.Length > 1) Application.internetReachability = Enum.Parse<NetworkReachability>(args[1]);
        Level.Build(args.Length > 0 ? int.Parse(args[0]) : 0);
        // One frame runs each Start before the first screen is printed; if that frame leaves the
        // level, no command is read.
        bool going = Run(() => Level.Frames(1));
        // ToScreen gives 900 / 30 = 30 pixels a unit, so world (0, -3), the camera centre, lands
        // at (300, 450).
        Vector3 cannon = Level.ToScreen(Level.manager.cannon.transform.position);
        Console.WriteLine("Screen " + Screen.width + "x" + Screen.height + ", cannon at (" + cannon.x + ", " + cannon.y.ToString("f0") + "). Commands: aim X Y | fire | click ID | wait S");
        string line;
        while (going && (line = Console.ReadLine()) != null)
        {
            string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 3 && w[0] == "aim")
            {
                aim = new Vector2(float.Parse(w[1]), float.Parse(w[2]));
                // Began and Moved go in on two frames; Moved is sent only if the first frame
                // stayed in the level.
                going = Run(() => Touch(TouchPhase.Began) && Touch(TouchPhase.Moved));
            }
            else if (w.Length == 1 && w[0] == "fire")
            {
                going = Run(() =>
                {
                    bool on = Touch(TouchPhase.Ended);
                    // After the release, frames run while _fired holds, at most 600 (ten seconds
                    // of game time), stopping early when a win or lose menu shows or the level is
                    // left.
                    for (int i = 0; on && i < 600 && Level.manager._fired && !Level.manager.MenuWin.activeSelf && !Level.manager.MenuLose.activeSelf; i++) on = Level.Frames(1);
                    return on;
                });
            }
            else if (w.Length == 2 && w[0] == "click")
            {
                // Level.Button finds only active buttons, so those of a hidden menu are reported
                // as not shown.
                GameObject button = Level.Button(w[1]);
                if (button == null) Console.WriteLine("No button '" + w[1] + "' is shown.");
                else going = Run(() =>
                {
                    Vector3 p = Level.ToScreen(button.transform.position);
                    Host.Click(p.x, p.y);
                    return Level.Frames(1);
                });
            }
            else if (w.Length == 2 && w[0] == "wait") going = Run(() => Level.Frames((int)(float.Parse(w[1]) * 60)));
            else if (w.Length > 0) Console.WriteLine("Commands: aim X Y | fire | click ID | wait S");
        }
        if (!going) Console.WriteLine(Host.quit ? "The game quit." : "Scene '" + Host.sceneAsked + "' is not part of this project: the example ends.");
        return 0;
    }

    static bool Touch(TouchPhase phase)
    {
        Host.Touch(aim.x, aim.y, phase);
        return Level.Frames(1);
    }

    /// <summary>Runs a command, printing its log with repeated lines collapsed, then the screen.</summary>
    static bool Run(Func<bool> command)
    {
        TextWriter stdout = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        bool going = command();
        Console.SetOut(stdout);
        // Equal lines are merged wherever they occur, in order of first appearance: three
        // identical lines print once, followed by (x3).
        foreach (var g in log.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries).GroupBy(l => l))
            Console.WriteLine(g.Count() > 1 ? g.Key + " (x" + g.Count() + ")" : g.Key);
        if (going) Show();
        return going;
    }

    static void Show()
    {
        BubbleManager m = Level.manager;
        BubbleGrid grid = m.GetComponent<BubbleGrid>();
        // The private _compressorLevel is read by reflection; each of its steps draws a row of =
        // above the grid.
        int lowered = (int)typeof(BubbleManager).GetField("_compressorLevel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(m);
        for (int row = 0; row < lowered; row++) Console.WriteLine(string.Concat(Enumerable.Repeat("= ", G.cols)));
        for (int row = 0; row < G.rows; row++)
            Console.WriteLine((row % 2 == 1 ? " " : "") + string.Join(" ", Enumerable.Range(0, G.cols - row % 2).Select(col => Cell(grid.Get(row, col)))));
        Bubble next = GameObject.FindGameObjectsWithTag("ball").Select(o => o.GetComponent<Bubble>()).FirstOrDefault(b => b.transform.localScale.x < 1);
        Console.WriteLine("shot " + Cell(Level.Shot()) + "  next " + Cell(next));
        GUIText timer = GameObject.Find("TimerText").guiText;
        Console.WriteLine(m.scoretext.text + " | " + m.highscore.text + " | " + timer.text + (timer.material.color.g == 0 ? " (red)" : "") + (Time.timeScale == 0 ? " | frozen" : "") + (m.compressor.GetComponent<iTween>() ? " | ceiling shakes" : ""));
        // The stars are children of MenuWin, so they show only while it is active too.
        var shown = new[] { m.MenuWin, m.MenuLose, m.Star1, m.Star2, m.Star3, Level.check.checkinternet }.Where(o => o.activeInHierarchy).Select(o => o.name);
        Console.WriteLine("shown: " + (shown.Any() ? string.Join(" ", shown) : "-"));
    }

    static string Cell(Bubble b)
    {
        return b == null || b.type == Bubble.Type.None ? "-" : ((int)b.type).ToString();
    }
}
