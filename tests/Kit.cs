// Shared test helpers: each test starts the player's main scene on a fresh persistentDataPath.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
    protected readonly string dir = Path.Combine(Path.GetTempPath(), "candy_" + Guid.NewGuid().ToString("N"));
    readonly TextWriter console_out = Console.Out;
    protected readonly StringWriter output = new StringWriter();

    protected GameTest()
    {
        Console.SetOut(output);
        Host.start(dir);
    }

    /// <summary>set by a test that makes the game log an exception on purpose.</summary>
    protected bool errors_expected;

    public void Dispose()
    {
        Console.SetOut(console_out);
        if (Directory.Exists(dir)) Directory.Delete(dir, true);
        // An exception in a frame is logged and the frame goes on, as Unity does: a test fails on it.
        if (!errors_expected) Assert.DoesNotContain("Exception:", output.ToString());
    }

    protected static GameObject controller => GameObject.Find("script_controller_start");
    protected static start_controller start1 => controller.GetComponent<start_controller>();
    protected static data data1 => controller.GetComponent<data>();
    protected static sound_controller sound1 => controller.GetComponent<sound_controller>();
    protected static effect_controller effect1 => controller.GetComponent<effect_controller>();
    protected static gamemode mode => data1.mode_now;

    const BindingFlags ANY = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    /// <summary>A private field of one of the game's scripts.</summary>
    protected static T get<T>(object obj, string field) => (T)obj.GetType().GetField(field, ANY).GetValue(obj);
    protected static void set(object obj, string field, object value) => obj.GetType().GetField(field, ANY).SetValue(obj, value);

    /// <summary>Calls a private method of one of the game's scripts, as its own code does.</summary>
    protected static object call(object obj, string method, params object[] args) =>
        obj.GetType().GetMethods(ANY).First(m => m.Name == method && m.GetParameters().Length == args.Length).Invoke(obj, args);

    protected static void frames(int n) => Host.frames(n);

    protected static void run_until(Func<bool> done, int max = 1200)
    {
        for (int i = 0; i < max && !done(); i++) Host.frames(1);
        Assert.True(done(), "condition not reached in " + max + " frames");
    }

    protected static void to_play() => run_until(() => mode == gamemode.PLAY);

    /// <summary>Plays stage num from its start, as the stage select's stage buttons do.</summary>
    protected static void play_stage(int num)
    {
        to_play();
        start1.current_stage = num;
        start1.setting_stage();
    }

    /// <summary>The screen point over world point w.</summary>
    protected static Vector2 screen_of(Vector3 w)
    {
        var cam = Camera.main;
        float scale = Screen.height / (2 * cam.orthographicSize);
        return new Vector2((w.x - cam.transform.position.x) * scale + Screen.width / 2f, (w.y - cam.transform.position.y) * scale + Screen.height / 2f);
    }

    /// <summary>Touches map cell (mx, my) of root_block and runs that frame.</summary>
    protected static void tap(int mx, int my, GameObject root_block = null)
    {
        var w = (root_block ?? start1.root_block).transform.TransformPoint(new Vector3(mx * 80, -my * 80, 0));
        var s = screen_of(w);
        Host.exec(FormattableString.Invariant($"touch {s.x} {s.y}"));
        frames(1);
    }

    /// <summary>Index in start_controller.objs of the first object of that type, -1 if none.</summary>
    protected static int obj(obj_type type, int mx = -1, int my = -1)
    {
        for (int i = 0; i < data.OBJMAX; i++)
        {
            var o = data1.objdata[i];
            if (o.type == type && (mx < 0 || (o.mx == mx && o.my == my))) return i;
        }
        return -1;
    }

    /// <summary>Places an object on the map through start_controller's own set_object, as map_make does.</summary>
    protected static GameObject place(obj_type type, int mx, int my) =>
        (GameObject)call(start1, "set_object", type, new Vector2(mx, my), Vector2.zero);

    /// <summary>Holds every ball still, as if resting where the physics engine would stop it.</summary>
    protected static void rest()
    {
        foreach (var b in balls()) { b.GetComponent<Rigidbody2D>().isKinematic = true; b.GetComponent<Rigidbody2D>().velocity = Vector2.zero; }
    }

    protected static GameObject[] balls() => get<GameObject[]>(start1, "ball").Where(b => b != null).ToArray();
}
