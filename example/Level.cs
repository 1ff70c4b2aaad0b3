// The level scene as the editor would hold it: the engine's part, built by hand.
using System.Reflection;
using UnityEngine;

public static class Level
{
    public static int number;
    public static BubbleManager manager;
    public static CheckInternet check;
    public const float cameraY = -3, cameraSize = 15;

    /// <summary>Unloads the scene, keeping what lives across scenes, and builds level `number` anew.</summary>
    public static void Build(int number)
    {
        Level.number = number;
        Host.LoadScene("Level " + number, 1);
        GameObject camera = new GameObject("Main Camera") { tag = "MainCamera" };
        camera.transform.position = new Vector3(0, cameraY, -10);
        camera.AddComponent<Camera>().orthographicSize = cameraSize;

        GameObject ball = Host.Prefab(new GameObject("ball") { tag = "ball" });
        ball.AddComponent<SpriteRenderer>();
        ball.AddComponent<Bubble>();

        GameObject go = new GameObject("BubbleManager");
        go.AddComponent<BubbleGrid>();
        manager = go.AddComponent<BubbleManager>();
        manager.number = number;
        manager.ball = ball;
        manager.cannon = new GameObject("cannon");
        manager.compressor = new GameObject("compressor");
        manager.Minutes = 2;
        // Sprites, clips and texts: blank placeholders named after the fields.
        foreach (FieldInfo f in typeof(BubbleManager).GetFields())
        {
            if (f.FieldType == typeof(Sprite)) f.SetValue(manager, new Sprite { name = f.Name });
            if (f.FieldType == typeof(AudioClip)) f.SetValue(manager, new AudioClip { name = f.Name });
            if (f.FieldType == typeof(GUIText)) f.SetValue(manager, new GameObject(f.Name).AddComponent<GUIText>());
        }
        new GameObject("TimerText").AddComponent<GUIText>();
        manager.MenuWin = Menu("MenuWin", 4, "next", "again", "map", "leaderboard");
        manager.MenuLose = Menu("MenuLose", 4, "again", "menu", "exit", "achi");
        for (int i = 1; i <= 3; i++)
        {
            GameObject star = new GameObject("Star" + i);
            star.transform.parent = manager.MenuWin.transform;
            star.SetActive(false);
            typeof(BubbleManager).GetField(star.name).SetValue(manager, star);
        }

        check = new GameObject("CheckInternet").AddComponent<CheckInternet>();
        check.hurryClip = manager.hurryClip;
        check.checkinternet = Menu("checkinternet", 7, "cancel");
    }

    /// <summary>An inactive panel with a button a row for each id, from y down, at x = 0.</summary>
    static GameObject Menu(string name, float y, params string[] ids)
    {
        GameObject menu = new GameObject(name);
        menu.SetActive(false);
        for (int i = 0; i < ids.Length; i++)
        {
            GameObject button = new GameObject(ids[i]);
            button.transform.parent = menu.transform;
            button.transform.position = new Vector3(0, y - 3 * i, -2);
            button.AddComponent<BoxCollider>().size = new Vector3(8, 2, 1);
            button.AddComponent<ButtonId>().id = ids[i];
        }
        return menu;
    }

    public static Vector3 ToScreen(Vector3 world)
    {
        float pixels = Screen.height / (2 * cameraSize);
        return new Vector3(Screen.width / 2f + world.x * pixels, Screen.height / 2f + (world.y - cameraY) * pixels);
    }

    /// <summary>The active button with that id, or null.</summary>
    public static GameObject Button(string id)
    {
        return Host.objects.Find(o => o.activeInHierarchy && o.GetComponent<ButtonId>() && o.GetComponent<ButtonId>().id == id);
    }

    /// <summary>The shot waiting in the cannon, or null.</summary>
    public static Bubble Shot()
    {
        foreach (GameObject o in GameObject.FindGameObjectsWithTag("ball"))
        {
            Vector3 p = o.transform.position, c = manager.cannon.transform.position;
            if (o.transform.localScale.x == 1 && p.x == c.x && p.y == c.y) return o.GetComponent<Bubble>();
        }
        return null;
    }

    /// <summary>Frames of 1/60 s; false when a script asked for a scene that is not this level, or quit.</summary>
    public static bool Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Host.Frame();
            if (Host.sceneAsked == Application.loadedLevelName)
            {
                Build(number);
                count++; // the new scene starts
            }
            else if (Host.sceneAsked != null || Host.quit) return false;
        }
        return true;
    }
}
