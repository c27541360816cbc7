// The player: does the host's part that Unity's player does for the built game. It builds in code
// what the scenes and prefabs hold, runs the frame loop and feeds it touches, clicks and the
// physics contacts that a physics engine would report.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

public static class Host
{
    // Gravity and ball mass put a falling ball at a few hundred units a second, the scale that
    // ball_script's speed thresholds and the bumper's impulse are written for.
    public const float GRAVITY = -900f;
    public const float BALL_MASS = 200f;

    static readonly List<(GameObject obj, GameObject other)> stays = new List<(GameObject, GameObject)>();

    /// <summary>Sets up the device, registers the prefabs and scenes, and loads the main scene.</summary>
    public static void Start(string persistent_path, int width = 640, int height = 1136)
    {
        PlayerLoop.Reset();
        DOTween.KillAll();
        stays.Clear();
        Directory.CreateDirectory(persistent_path);
        Application.dataPath = Path.Combine(RepoRoot(), "Assets");
        Application.persistentDataPath = persistent_path;
        Screen.width = width;
        Screen.height = height;
        Physics2D.gravity = new Vector2(0, GRAVITY);
        UnityEngine.Random.InitState(0);
        RegisterPrefabs();
        SceneManager.RegisterScene("main", BuildMain);
        SceneManager.RegisterScene("select", BuildSelect);
        SceneManager.RegisterScene("edit", BuildEdit);
        SceneManager.RegisterScene("menu", BuildMenu);
        SceneManager.LoadScene("main", LoadSceneMode.Single);
    }

    static string RepoRoot()
    {
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (dir != null && !Directory.Exists(Path.Combine(dir.FullName, "Assets", "StreamingAssets"))) dir = dir.Parent;
        return dir?.FullName ?? Directory.GetCurrentDirectory();
    }

    /// <summary>Runs n frames; trigger contacts that have begun and not ended are reported each frame.</summary>
    public static void Frames(int n)
    {
        for (int i = 0; i < n; i++)
        {
            stays.RemoveAll(s => s.obj == null || s.other == null);
            foreach (var s in stays.ToList()) s.obj.SendMessage("OnTriggerStay2D", s.other.GetComponent<Collider2D>());
            PlayerLoop.RunFrame();
        }
    }

    /// <summary>Runs a script of lines "frame command args", in frame order, up to its last frame.</summary>
    public static void Run(TextReader script)
    {
        int frame = 0;
        string line;
        while ((line = script.ReadLine()) != null)
        {
            var parts = line.Trim().Split(' ', 2);
            if (parts[0] == "" || parts[0].StartsWith("#")) continue;
            int at = int.Parse(parts[0]);
            bool dump = parts.Length > 1 && parts[1].StartsWith("dump");
            // Input comes before its frame runs; a dump shows the screen after it.
            int until = dump ? at : at - 1;
            if (until > frame) { Frames(until - frame); frame = until; }
            try
            {
                if (parts.Length > 1) Exec(parts[1]);
            }
            catch (ArgumentException e)
            {
                Console.WriteLine(e.Message);
            }
        }
    }

    /// <summary>One command: touch X Y, click NAME, (un)contact OBJ OTHER, (un)trigger OBJ OTHER, dump [NAME].</summary>
    public static void Exec(string command)
    {
        var a = command.Trim().Split(' ');
        // The contact commands name the reporting object and the one it touches.
        bool contact = a[0].EndsWith("contact") || a[0].EndsWith("trigger");
        GameObject obj = contact ? Need(a[1]) : null, other = contact ? Need(a[2]) : null;
        switch (a[0])
        {
            case "touch":
                Input.QueueTouch(new Vector2(float.Parse(a[1]), float.Parse(a[2])));
                break;
            case "click":
                Click(a[1]);
                break;
            case "contact":
            case "uncontact":
                obj.SendMessage(a[0] == "contact" ? "OnCollisionEnter2D" : "OnCollisionExit2D", new Collision2D(other, Velocity(other) - Velocity(obj)));
                break;
            case "trigger":
                obj.SendMessage("OnTriggerEnter2D", other.GetComponent<Collider2D>());
                stays.Add((obj, other));
                break;
            case "untrigger":
                stays.RemoveAll(s => s.obj == obj && s.other == other);
                obj.SendMessage("OnTriggerExit2D", other.GetComponent<Collider2D>());
                break;
            case "dump":
                Console.Write(Dump(a.Length > 1 ? Need(a[1]) : null));
                break;
            default:
                Console.WriteLine("unknown command: " + command);
                break;
        }
    }

    static GameObject Need(string name)
    {
        var obj = GameObject.Find(name);
        if (obj == null) throw new ArgumentException("no active object named " + name);
        return obj;
    }

    static Vector2 Velocity(GameObject obj)
    {
        var body = obj.GetComponentInParent<Rigidbody2D>();
        return body == null ? Vector2.zero : body.velocity;
    }

    /// <summary>Presses the active button NAME, as a tap on it would.</summary>
    public static void Click(string name)
    {
        var button = Need(name).GetComponent<Button>();
        if (button.interactable) button.onClick.Invoke();
        else Console.WriteLine(name + " is not interactable");
    }

    /// <summary>The active hierarchy (or one object's subtree), one object a line.</summary>
    public static string Dump(GameObject top = null)
    {
        var sb = new StringBuilder();
        foreach (var root in top != null ? new[] { top } : PlayerLoop.Roots().ToArray()) DumpTree(root.transform, 0, sb);
        return sb.ToString();
    }

    static void DumpTree(Transform t, int depth, StringBuilder sb)
    {
        if (!t.gameObject.activeSelf) return;
        var p = t.localPosition;
        sb.Append(new string(' ', depth * 2)).Append(t.gameObject.name).Append(FormattableString.Invariant($" ({p.x:0.#}, {p.y:0.#}, {p.z:0.#})"));
        var sprite = t.GetComponent<SpriteRenderer>()?.sprite ?? t.GetComponent<Image>()?.sprite;
        if (sprite != null) sb.Append(" sprite=").Append(sprite.name);
        var text = t.GetComponent<Text>();
        if (text != null) sb.Append(" text=\"").Append(text.text).Append('"');
        var button = t.GetComponent<Button>();
        if (button != null) sb.Append(button.interactable ? " button" : " button(off)");
        sb.Append('\n');
        for (int i = 0; i < t.childCount; i++) DumpTree(t.GetChild(i), depth + 1, sb);
    }

    // ---- building blocks

    static GameObject Make(string name, Transform parent, params Type[] components)
    {
        var obj = new GameObject(name, components);
        if (parent != null) obj.transform.SetParent(parent, false);
        return obj;
    }

    static GameObject Make(string name, Transform parent, Vector3 pos, params Type[] components)
    {
        var obj = Make(name, parent, components);
        obj.transform.localPosition = pos;
        return obj;
    }

    static GameObject Trigger(string name, Transform parent)
    {
        var obj = Make(name, parent, typeof(Collider2D));
        obj.GetComponent<Collider2D>().isTrigger = true;
        return obj;
    }

    /// <summary>A UI button that calls handler when clicked.</summary>
    static GameObject Btn(string name, Transform parent, Vector3 pos, Action handler)
    {
        var obj = Make(name, parent, pos, typeof(RectTransform), typeof(Image), typeof(Button));
        obj.GetComponent<Button>().onClick.AddListener(() => handler());
        return obj;
    }

    /// <summary>Sets a [SerializeField] field, as Unity's serializer does from the scene.</summary>
    static void Field(object component, string name, object value)
    {
        component.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
    }

    static void Prefab(string name, Action<GameObject> build, params Type[] components)
    {
        Resources.RegisterPrefab(name, () =>
        {
            var obj = new GameObject(name, components);
            build?.Invoke(obj);
            return obj;
        });
    }

    // ---- prefabs

    static readonly string[] surfaces = { "cup_collision", "glass_collision", "wood_collision", "sara_collision", "alumi_collision", "metal_collision" };

    static void RegisterPrefabs()
    {
        Prefab("pf_sprite", null, typeof(SpriteRenderer));
        Prefab("pf_line", o => o.SetActive(false), typeof(LineRenderer));
        foreach (var color in new[] { "yellow", "red", "blue" })
        {
            Prefab("pf_ball_" + color, o => o.GetComponent<Rigidbody2D>().mass = BALL_MASS,
                typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(Collider2D), typeof(ball_script));
            Prefab("pf_bag_" + color, null, typeof(SpriteRenderer), typeof(Collider2D), typeof(moving_obj_script));
            Prefab("pf_dot_" + color[0], o => o.GetComponent<Collider2D>().isTrigger = true,
                typeof(SpriteRenderer), typeof(Collider2D), typeof(dot_script));
        }
        Prefab("pf_treasure_bag", null, typeof(SpriteRenderer), typeof(Collider2D), typeof(moving_obj_script));
        Prefab("pf_ball_light", null, typeof(SpriteRenderer));
        Prefab("pf_tile", null, typeof(SpriteRenderer));
        foreach (var name in new[] { "pf_fix_b", "pf_pole", "pf_moon", "pf_pipe" })
            Prefab(name, null, typeof(SpriteRenderer), typeof(Collider2D));
        Prefab("pf_start", o => Trigger("safe_zone", o.transform), typeof(SpriteRenderer));
        Prefab("pf_fix_lowbound", o => Make("block_lowbound", o.transform, typeof(SpriteRenderer), typeof(Collider2D)));
        Prefab("pf_cookie_r", o =>
        {
            Make("cookie_a", o.transform, new Vector3(-40, 0, 0), typeof(SpriteRenderer), typeof(Collider2D));
            Make("cookie_b", o.transform, new Vector3(40, 0, 0), typeof(SpriteRenderer), typeof(Collider2D));
        });
        Prefab("pf_white", o =>
        {
            Make("img", o.transform, typeof(SpriteRenderer), typeof(Collider2D));
            Trigger("hit_deep", o.transform);
            Make("pop", o.transform, typeof(SpriteRenderer));
        }, typeof(whiteblock_script));
        foreach (var side in new[] { "l", "r" })
        {
            Prefab("pf_bumper_" + side, o =>
            {
                Make("img", o.transform, typeof(SpriteRenderer));
                Make("base", o.transform, typeof(Collider2D));
                Make("bumper_" + side, o.transform, new Vector3(-40, 40, 0), typeof(SpriteRenderer), typeof(Collider2D)).SetActive(false);
            }, typeof(bumper_script));
        }
        string[] cups = { "pf_cup1", "pf_cup2", "pf_cup2b", "pf_cup2c", "pf_cup3", "pf_cup4", "pf_cup5a", "pf_cup5b", "pf_cup5c", "pf_cup6", "pf_cup7", "pf_cup8", "pf_cup9",
            "pf_cup10a", "pf_cup10b", "pf_cup10c", "pf_cup10d", "pf_cup10e", "pf_cup11", "pf_cup12a", "pf_cup12b", "pf_cup12c", "pf_cup13" };
        for (int i = 0; i < cups.Length; i++)
        {
            string surface = surfaces[i % surfaces.Length];
            bool two_arrows = cups[i] == "pf_cup11";
            Prefab(cups[i], o =>
            {
                Make("arrow", o.transform, new Vector3(0, 120, 0), typeof(SpriteRenderer)).SetActive(false);
                if (two_arrows) Make("arrow2", o.transform, new Vector3(80, 120, 0), typeof(SpriteRenderer)).SetActive(false);
                Trigger("goal", o.transform);
                Trigger("goal_deep", o.transform);
                Trigger("move", o.transform);
                Make(surface, o.transform, typeof(SpriteRenderer), typeof(Collider2D));
            }, typeof(moving_obj_script));
        }
        Prefab("pf_stage", o => Make("num", o.transform, typeof(RectTransform), typeof(Text)),
            typeof(RectTransform), typeof(Image), typeof(Button));
        Prefab("pf_bar", o =>
        {
            Make("fill", o.transform, typeof(RectTransform), typeof(Image));
            Make("full", o.transform, typeof(RectTransform), typeof(Image));
            Make("level_now", o.transform, new Vector3(-180, 0, 0), typeof(RectTransform), typeof(Text));
            Make("level_next", o.transform, new Vector3(180, 0, 0), typeof(RectTransform), typeof(Text));
            Make("level_up", o.transform, typeof(RectTransform), typeof(Image));
        }, typeof(RectTransform));
        Prefab("pf_fade", o =>
        {
            Make("black", o.transform, typeof(SpriteRenderer));
            Make("hole", o.transform, typeof(SpriteRenderer));
        });
        Prefab("pf_st_change01", null, typeof(SpriteRenderer));
        Prefab("pf_canvas_tuto", null, typeof(RectTransform), typeof(Canvas));
        Prefab("pf_result", null, typeof(RectTransform), typeof(Text));
        Prefab("pf_amazing", null, typeof(RectTransform), typeof(Text));
        Prefab("pf_eff_perfect01", null, typeof(eff_perfect01));
        Prefab("eff_bag_break", o =>
        {
            Make("frame", o.transform, typeof(SpriteRenderer));
            Make("flap", o.transform, typeof(SpriteRenderer));
        });
    }

    // ---- scenes

    static void BuildMain()
    {
        Make("Main Camera", null, new Vector3(0, 0, -1000), typeof(Camera));
        var controller = Make("script_controller_start", null);
        controller.AddComponent<data>();
        controller.AddComponent<sound_controller>();
        var effect = controller.AddComponent<effect_controller>();
        var start = controller.AddComponent<start_controller>();

        var bg_img = Make("bg_img", null, new Vector3(0, 0, 500), typeof(SpriteRenderer));
        var root = Make("root", null);
        var root_block = Make("root_block", root.transform);
        var root_effect = Make("root_effect", null);
        var canvas1 = Make("canvas1", null, typeof(RectTransform), typeof(Canvas));
        var text_score = Make("text_score", canvas1.transform, new Vector3(0, 500, 0), typeof(RectTransform), typeof(Text));
        var btn_pause = Btn("btn_pause", canvas1.transform, Vector3.zero, start.menu_open);
        Btn("btn_select", canvas1.transform, new Vector3(232, -360, 0), start.stage_select_open);
        var btn_gameover = Btn("btn_gameover", canvas1.transform, Vector3.zero, start.go_new_play);
        var btn_continue = Btn("btn_continue", canvas1.transform, Vector3.zero, start.go_continue);
        var btn_skip = Btn("btn_skip", canvas1.transform, Vector3.zero, start.skip_stage);
        var fade = Make("fade", canvas1.transform, typeof(RectTransform), typeof(Image));
        var eventsystem = Make("EventSystem", null, typeof(EventSystem));

        Field(start, "bg_img", bg_img);
        Field(start, "root_block", root_block);
        Field(start, "root", root);
        Field(start, "canvas1", canvas1);
        Field(start, "eventsystem1", eventsystem.GetComponent<EventSystem>());
        Field(start, "text_score", text_score.GetComponent<Text>());
        Field(start, "btn_pause", btn_pause);
        Field(start, "btn_gameover", btn_gameover);
        Field(start, "btn_continue", btn_continue);
        Field(start, "btn_skip", btn_skip);
        Field(start, "fade", fade);
        Field(effect, "root", root_effect);
    }

    static void BuildSelect()
    {
        var select = Make("script_controller_select", null).AddComponent<stage_select>();
        var canvas = Make("canvas_select", null, typeof(RectTransform), typeof(Canvas));
        var root = Make("root_select", canvas.transform, typeof(RectTransform));
        var cursor = Make("cursor", root.transform, typeof(RectTransform), typeof(Image));
        Field(select, "root", root);
        Field(select, "cursor", cursor);
        Field(select, "btn_close", Btn("btn_close", canvas.transform, new Vector3(232, -460, 0), select.close));
        Btn("btn_page_up", canvas.transform, new Vector3(232, -360, 0), select.page_up);
        Btn("btn_page_down", canvas.transform, new Vector3(-232, -360, 0), select.page_down);
        Btn("btn_edit", canvas.transform, new Vector3(-232, -460, 0), select.go_edit);
        Btn("btn_play", canvas.transform, new Vector3(0, -460, 0), select.go_play);
        Btn("btn_retry", canvas.transform, new Vector3(0, -360, 0), select.push_retry);
    }

    static void BuildEdit()
    {
        var edit = Make("script_controller_edit", null).AddComponent<edit_mode>();
        var root_block = Make("root_block_edit", null, new Vector3(-320, 480, 0));
        var canvas = Make("canvas_edit", null, typeof(RectTransform), typeof(Canvas));
        var ui_edit = Make("ui_edit", canvas.transform, typeof(RectTransform));
        var ui_page = Make("ui_page", ui_edit.transform, typeof(RectTransform));
        var text_stage = Make("text_stage", canvas.transform, new Vector3(0, 500, 0), typeof(RectTransform), typeof(Text));
        Field(edit, "ui_edit", ui_edit);
        Field(edit, "ui_page", ui_page);
        Field(edit, "root_block", root_block);
        Field(edit, "text_stage", text_stage.GetComponent<Text>());
        Btn("btn_quit", canvas.transform, new Vector3(232, 500, 0), edit.quit_edit_mode);
        for (int p = 1; p <= 3; p++)
        {
            int page = p;
            Btn("btn_page" + p, ui_edit.transform, new Vector3(-400 + 200 * p, 140, 0), () => edit.page_change(page));
        }
        Btn("btn_scroll_up", canvas.transform, new Vector3(-232, 500, 0), edit.scroll_up);
        Btn("btn_scroll_down", canvas.transform, new Vector3(-100, 500, 0), edit.scroll_down);

        // The palette: btn_gim0 is the eraser; the others offer the catalogue's types three to a
        // button, ten buttons to each 640-wide page.
        var types = new List<obj_type> { obj_type.NONE, obj_type.EMPTY, obj_type.EMPTY };
        types.AddRange(GameObject.Find("script_controller_start").GetComponent<data>().obj_param
            .Select(p => p.type).Where(t => t != obj_type.NONE));
        while (types.Count % 3 != 0) types.Add(obj_type.EMPTY);
        for (int i = 0; i < types.Count / 3; i++)
        {
            var pos = new Vector3(640 * (i / 10) - 256 + 128 * (i % 5), 60 - 120 * (i % 10 / 5), 0);
            var btn = Make("btn_gim" + i, ui_page.transform, pos, typeof(RectTransform), typeof(Image), typeof(Button));
            var gim = btn.AddComponent<btn_gimmik>();
            gim.gim_type1 = types[i * 3];
            gim.gim_type2 = types[i * 3 + 1];
            gim.gim_type3 = types[i * 3 + 2];
            btn.GetComponent<Button>().onClick.AddListener(() => gim.push_my_btn());
        }
        Field(edit, "cursor1", Make("cursor1", ui_page.transform, typeof(RectTransform), typeof(Image)));
    }

    static void BuildMenu()
    {
        var menu1 = Make("script_controller_menu", null).AddComponent<menu>();
        var canvas = Make("canvas_menu", null, typeof(RectTransform), typeof(Canvas));
        var root = Make("root_menu", canvas.transform, typeof(RectTransform));
        Field(menu1, "root", root);
        Field(menu1, "canvas1", canvas.GetComponent<Canvas>());
        Field(menu1, "text_score", Make("text_best", root.transform, new Vector3(0, 200, 0), typeof(RectTransform), typeof(Text)).GetComponent<Text>());
        Field(menu1, "pic", Make("pic", root.transform, new Vector3(0, 360, 0), typeof(RectTransform), typeof(Image)));
        Field(menu1, "btn_close", Btn("btn_close", root.transform, Vector3.zero, menu1.close));
        Field(menu1, "btn_pp", Btn("btn_pp", root.transform, Vector3.zero, menu1.push_privacypolicy));
        Field(menu1, "btn_mail", Btn("btn_mail", root.transform, Vector3.zero, menu1.OpenMailer));
        Field(menu1, "btn_sound", Btn("btn_sound", root.transform, Vector3.zero, menu1.push_sound));
        Field(menu1, "btn_bgm", Btn("btn_bgm", root.transform, Vector3.zero, menu1.push_bgm));
    }
}
