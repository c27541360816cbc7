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

    /// <summary>
    /// Trigger pairs opened by a trigger command and not yet closed by untrigger, held as
    /// (reporting object, other). A pair triggered twice is held twice and gets two stay messages a
    /// frame, and one untrigger drops both.
    /// </summary>
    static readonly List<(GameObject obj, GameObject other)> stays = new List<(GameObject, GameObject)>();

    /// <summary>Sets up the device, registers the prefabs and scenes, and loads the main scene.</summary>
    public static void start(string persistent_path, int width = 640, int height = 1136)
    {
        // Resets the frame loop, kills every tween and drops open trigger pairs before anything is
        // built for this start.
        PlayerLoop.Reset();
        DOTween.KillAll();
        stays.Clear();
        Directory.CreateDirectory(persistent_path);
        // dataPath points at the Assets folder under the ancestor found by repo_root. Saved data
        // goes to the folder given by the caller, which is created just above if it is missing.
        Application.dataPath = Path.Combine(repo_root(), "Assets");
        Application.persistentDataPath = persistent_path;
        Screen.width = width;
        Screen.height = height;
        Physics2D.gravity = new Vector2(0, GRAVITY);
        // A fixed seed makes UnityEngine.Random draw the same values on every run.
        UnityEngine.Random.InitState(0);
        // Prefabs and the four scene builders are registered under their names before the first
        // LoadScene asks for main.
        register_prefabs();
        SceneManager.RegisterScene("main", build_main);
        SceneManager.RegisterScene("select", build_select);
        SceneManager.RegisterScene("edit", build_edit);
        SceneManager.RegisterScene("menu", build_menu);
        SceneManager.LoadScene("main", LoadSceneMode.Single);
    }

    static string repo_root()
    {
        // Climbs from the executable's folder to the first ancestor that holds
        // Assets/StreamingAssets. If no ancestor up to the root has one, dir ends as null and the
        // current directory is used instead.
        var dir = new DirectoryInfo(AppContext.BaseDirectory);
        while (dir != null && !Directory.Exists(Path.Combine(dir.FullName, "Assets", "StreamingAssets"))) dir = dir.Parent;
        return dir?.FullName ?? Directory.GetCurrentDirectory();
    }

    /// <summary>Runs n frames; trigger contacts that have begun and not ended are reported each frame.</summary>
    public static void frames(int n)
    {
        for (int i = 0; i < n; i++)
        {
            // Before each frame, pairs with an end that now compares equal to null, as a destroyed
            // object does, are dropped. The rest get OnTriggerStay2D ahead of the frame's own
            // updates. The loop runs over a copy, so stays may change during a handler.
            stays.RemoveAll(s => s.obj == null || s.other == null);
            foreach (var s in stays.ToList()) s.obj.SendMessage("OnTriggerStay2D", s.other.GetComponent<Collider2D>());
            PlayerLoop.RunFrame();
        }
    }

    /// <summary>Runs a script of lines "frame command args", in frame order, up to its last frame.</summary>
    public static void run(TextReader script)
    {
        int frame = 0;
        string line;
        while ((line = script.ReadLine()) != null)
        {
            var parts = line.Trim().Split(' ', 2);
            // The line is split into the frame number and the rest, kept whole for exec. Blank
            // lines and lines starting with # are skipped.
            if (parts[0] == "" || parts[0].StartsWith("#")) continue;
            // A first field that is not an integer throws FormatException, which the catch below
            // does not take.
            int at = int.Parse(parts[0]);
            bool dump = parts.Length > 1 && parts[1].StartsWith("dump");
            // Input comes before its frame runs; a dump shows the screen after it.
            int until = dump ? at : at - 1;
            // From frame 0, "10 touch 5 5" runs 9 frames, queues the touch and leaves frame 10 to
            // see it, while "10 dump" runs 10 frames and prints the result. A number at or below
            // the frames already run advances nothing, and the command runs at once.
            if (until > frame) { frames(until - frame); frame = until; }
            // Only ArgumentException is caught, which need throws for a missing name: its message
            // is printed and the script goes on. A line holding just a number only advances time.
            try
            {
                if (parts.Length > 1) exec(parts[1]);
            }
            catch (ArgumentException e)
            {
                Console.WriteLine(e.Message);
            }
        }
    }

    /// <summary>One command: touch X Y, click NAME [N], (un)contact OBJ OTHER, (un)trigger OBJ OTHER, dump [NAME].</summary>
    public static void exec(string command)
    {
        // The split is on single spaces, so a doubled space yields an empty argument.
        var a = command.Trim().Split(' ');
        // The contact commands name the reporting object and the one it touches.
        bool contact = a[0].EndsWith("contact") || a[0].EndsWith("trigger");
        // Both names are looked up before the switch, so a missing one throws and nothing is sent.
        // The test matches contact, uncontact, trigger and untrigger.
        GameObject obj = contact ? need(a[1]) : null, other = contact ? need(a[2]) : null;
        switch (a[0])
        {
            case "touch":
                Input.QueueTouch(new Vector2(float.Parse(a[1]), float.Parse(a[2])));
                break;
            case "click":
                click(a[1], a.Length > 2 ? int.Parse(a[2]) : 1);
                break;
            case "contact":
            case "uncontact":
                // The collision carries other's velocity minus obj's. A ball falling at (0, -300)
                // that reports a contact with a still bumper gets (0, 300). An object with no
                // Rigidbody2D on itself or an ancestor counts as still.
                obj.SendMessage(a[0] == "contact" ? "OnCollisionEnter2D" : "OnCollisionExit2D", new Collision2D(other, velocity(other) - velocity(obj)));
                break;
            case "trigger":
                obj.SendMessage("OnTriggerEnter2D", other.GetComponent<Collider2D>());
                // Because the pair is held in stays, frames sends it OnTriggerStay2D before every
                // frame it runs, until untrigger.
                stays.Add((obj, other));
                break;
            case "untrigger":
                // The pair leaves stays before the exit message, so no stay follows the exit.
                stays.RemoveAll(s => s.obj == obj && s.other == other);
                obj.SendMessage("OnTriggerExit2D", other.GetComponent<Collider2D>());
                break;
            case "dump":
                // With a name, only that object's subtree is printed; without one, every root's.
                Console.Write(dump(a.Length > 1 ? need(a[1]) : null));
                break;
            default:
                Console.WriteLine("unknown command: " + command);
                break;
        }
    }

    static Vector2 velocity(GameObject obj)
    {
        // GetComponentInParent searches the object and then its ancestors, so a collider child of
        // a body reports that body's velocity.
        var body = obj.GetComponentInParent<Rigidbody2D>();
        return body == null ? Vector2.zero : body.velocity;
    }

    /// <summary>The nth (from 1) active object named name, in hierarchy order.</summary>
    static GameObject need(string name, int n = 1)
    {
        // Objects are visited root by root, each tree depth-first with a parent before its
        // children, skipping inactive objects and their whole subtrees. n counts from 1, so n = 2
        // takes the second match. An n of 0 or less, or one beyond the number of matches, finds
        // nothing and throws.
        var obj = PlayerLoop.Roots().SelectMany(r => active_tree(r.transform)).Where(g => g.name == name).ElementAtOrDefault(n - 1);
        if (obj == null) throw new ArgumentException("no active object named " + name + (n > 1 ? " number " + n : ""));
        return obj;
    }

    /// <summary>
    /// Testing activeSelf on each visited object is enough, because an inactive parent cuts off its
    /// children. The walk therefore yields exactly the objects active in the hierarchy.
    /// </summary>
    static IEnumerable<GameObject> active_tree(Transform t) => !t.gameObject.activeSelf ? Enumerable.Empty<GameObject>() :
        Enumerable.Range(0, t.childCount).SelectMany(i => active_tree(t.GetChild(i))).Prepend(t.gameObject);

    /// <summary>Presses the nth active button NAME, as a tap on it would: Start has run for every awake
    /// behaviour first, and an exception in its handler is logged as one in a frame.</summary>
    public static void click(string name, int n = 1)
    {
        PlayerLoop.StartPending();
        var button = need(name, n).GetComponent<Button>();
        if (button.interactable) PlayerLoop.Guard(button.onClick.Invoke);
        else Console.WriteLine(name + " is not interactable");
    }

    /// <summary>The active hierarchy (or one object's subtree), one object a line.</summary>
    public static string dump(GameObject top = null)
    {
        var sb = new StringBuilder();
        foreach (var root in top != null ? new[] { top } : PlayerLoop.Roots().ToArray()) dump_tree(root.transform, 0, sb);
        return sb.ToString();
    }

    static void dump_tree(Transform t, int depth, StringBuilder sb)
    {
        // An inactive object and all its children are left out, just as need leaves them out.
        if (!t.gameObject.activeSelf) return;
        var p = t.localPosition;
        // Each level indents two spaces. The local position prints with the invariant culture and
        // at most one decimal, so it reads " (-40, 40.5, 0)" under any locale.
        sb.Append(new string(' ', depth * 2)).Append(t.gameObject.name).Append(FormattableString.Invariant($" ({p.x:0.#}, {p.y:0.#}, {p.z:0.#})"));
        // A SpriteRenderer's sprite comes first. The Image's sprite is used when there is no
        // renderer or the renderer's sprite is null.
        var sprite = t.GetComponent<SpriteRenderer>()?.sprite ?? t.GetComponent<Image>()?.sprite;
        if (sprite != null) sb.Append(" sprite=").Append(sprite.name);
        var text = t.GetComponent<Text>();
        if (text != null) sb.Append(" text=\"").Append(text.text).Append('"');
        var button = t.GetComponent<Button>();
        if (button != null) sb.Append(button.interactable ? " button" : " button(off)");
        sb.Append('\n');
        for (int i = 0; i < t.childCount; i++) dump_tree(t.GetChild(i), depth + 1, sb);
    }

    // ---- building blocks

    static GameObject make(string name, Transform parent, params Type[] components)
    {
        // SetParent with worldPositionStays false keeps the new object's local transform as given,
        // relative to the parent. A null parent leaves the object at the scene root.
        var obj = new GameObject(name, components);
        if (parent != null) obj.transform.SetParent(parent, false);
        return obj;
    }

    static GameObject make(string name, Transform parent, Vector3 pos, params Type[] components)
    {
        var obj = make(name, parent, components);
        // The position is set after parenting, so it is local to the parent.
        obj.transform.localPosition = pos;
        return obj;
    }

    static GameObject trigger(string name, Transform parent)
    {
        var obj = make(name, parent, typeof(Collider2D));
        // The trigger commands pass the other object's Collider2D, so a child made here, such as
        // goal or safe_zone, can be named as the other side.
        obj.GetComponent<Collider2D>().isTrigger = true;
        return obj;
    }

    /// <summary>A UI button that calls handler when clicked.</summary>
    static GameObject btn(string name, Transform parent, Vector3 pos, Action handler)
    {
        var obj = make(name, parent, pos, typeof(RectTransform), typeof(Image), typeof(Button));
        // The lambda adapts the Action to the listener type that onClick expects.
        obj.GetComponent<Button>().onClick.AddListener(() => handler());
        return obj;
    }

    /// <summary>Sets a [SerializeField] field, as Unity's serializer does from the scene.</summary>
    static void field(object component, string name, object value)
    {
        // Looks up an instance field, public or not, by exact name. If no such field exists,
        // GetField returns null and SetValue throws NullReferenceException. A value of the wrong
        // type makes SetValue throw ArgumentException.
        component.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(component, value);
    }

    static void prefab(string name, Action<GameObject> build, params Type[] components)
    {
        // Registers a factory rather than an object. Each call builds a new object with the given
        // components, then lets build add children or set values; a null build leaves just the
        // components.
        Resources.RegisterPrefab(name, () =>
        {
            var obj = new GameObject(name, components);
            build?.Invoke(obj);
            return obj;
        });
    }

    // ---- prefabs

    static readonly string[] surfaces = { "cup_collision", "glass_collision", "wood_collision", "sara_collision", "alumi_collision", "metal_collision" };

    static void register_prefabs()
    {
        prefab("pf_sprite", null, typeof(SpriteRenderer));
        prefab("pf_line", null, typeof(LineRenderer));
        foreach (var color in new[] { "yellow", "red", "blue" })
        {
            // Yellow, red and blue each get a ball whose body mass is BALL_MASS and a bag. Each
            // also gets a dot named by the color's first letter (pf_dot_y, pf_dot_r, pf_dot_b),
            // whose collider is a trigger.
            prefab("pf_ball_" + color, o => o.GetComponent<Rigidbody2D>().mass = BALL_MASS,
                typeof(SpriteRenderer), typeof(Rigidbody2D), typeof(Collider2D), typeof(ball_script));
            prefab("pf_bag_" + color, null, typeof(SpriteRenderer), typeof(Collider2D), typeof(moving_obj_script));
            prefab("pf_dot_" + color[0], o => o.GetComponent<Collider2D>().isTrigger = true,
                typeof(SpriteRenderer), typeof(Collider2D), typeof(dot_script));
        }
        prefab("pf_treasure_bag", null, typeof(SpriteRenderer), typeof(Collider2D), typeof(moving_obj_script));
        prefab("pf_ball_light", null, typeof(SpriteRenderer));
        prefab("pf_tile", null, typeof(SpriteRenderer));
        foreach (var name in new[] { "pf_fix_b", "pf_pole", "pf_moon", "pf_pipe" })
            prefab(name, null, typeof(SpriteRenderer), typeof(Collider2D));
        prefab("pf_start", o => trigger("safe_zone", o.transform), typeof(SpriteRenderer));
        prefab("pf_fix_lowbound", o => make("block_lowbound", o.transform, typeof(SpriteRenderer), typeof(Collider2D)));
        prefab("pf_cookie_r", o =>
        {
            make("cookie_a", o.transform, new Vector3(-40, 0, 0), typeof(SpriteRenderer), typeof(Collider2D));
            make("cookie_b", o.transform, new Vector3(40, 0, 0), typeof(SpriteRenderer), typeof(Collider2D));
        });
        prefab("pf_white", o =>
        {
            make("img", o.transform, typeof(SpriteRenderer), typeof(Collider2D));
            trigger("hit_deep", o.transform);
            make("pop", o.transform, typeof(SpriteRenderer));
        }, typeof(whiteblock_script));
        foreach (var side in new[] { "l", "r" })
        {
            prefab("pf_bumper_" + side, o =>
            {
                make("img", o.transform, typeof(SpriteRenderer));
                make("base", o.transform, typeof(Collider2D));
                // The bumper_ child starts inactive, so need and dump skip it until something
                // activates it.
                make("bumper_" + side, o.transform, new Vector3(-40, 40, 0), typeof(SpriteRenderer), typeof(Collider2D)).SetActive(false);
            }, typeof(bumper_script));
        }
        string[] cups = { "pf_cup1", "pf_cup2", "pf_cup2b", "pf_cup2c", "pf_cup3", "pf_cup4", "pf_cup5a", "pf_cup5b", "pf_cup5c", "pf_cup6", "pf_cup7", "pf_cup8", "pf_cup9",
            "pf_cup10a", "pf_cup10b", "pf_cup10c", "pf_cup10d", "pf_cup10e", "pf_cup11", "pf_cup12a", "pf_cup12b", "pf_cup12c", "pf_cup13" };
        for (int i = 0; i < cups.Length; i++)
        {
            // Surfaces cycle through the six names by index. pf_cup1 (index 0) gets cup_collision,
            // pf_cup5a (6) gets cup_collision again, and pf_cup13 (22) gets alumi_collision, since
            // 22 % 6 is 4.
            string surface = surfaces[i % surfaces.Length];
            // Only pf_cup11 gets a second arrow, at (80, 120), and both arrows start inactive.
            // Both locals are declared inside the loop, so each factory keeps its own cup's
            // values.
            bool two_arrows = cups[i] == "pf_cup11";
            prefab(cups[i], o =>
            {
                make("arrow", o.transform, new Vector3(0, 120, 0), typeof(SpriteRenderer)).SetActive(false);
                if (two_arrows) make("arrow2", o.transform, new Vector3(80, 120, 0), typeof(SpriteRenderer)).SetActive(false);
                trigger("goal", o.transform);
                trigger("goal_deep", o.transform);
                trigger("move", o.transform);
                make(surface, o.transform, typeof(SpriteRenderer), typeof(Collider2D));
            }, typeof(moving_obj_script));
        }
        prefab("pf_stage", o => make("num", o.transform, typeof(RectTransform), typeof(Text)),
            typeof(RectTransform), typeof(Image), typeof(Button));
        prefab("pf_bar", o =>
        {
            make("fill", o.transform, typeof(RectTransform), typeof(Image));
            make("full", o.transform, typeof(RectTransform), typeof(Image));
            make("level_now", o.transform, new Vector3(-180, 0, 0), typeof(RectTransform), typeof(Text));
            make("level_next", o.transform, new Vector3(180, 0, 0), typeof(RectTransform), typeof(Text));
            make("level_up", o.transform, typeof(RectTransform), typeof(Image));
        }, typeof(RectTransform));
        prefab("pf_fade", o =>
        {
            make("black", o.transform, typeof(SpriteRenderer));
            make("hole", o.transform, typeof(SpriteRenderer));
        });
        prefab("pf_st_change01", null, typeof(SpriteRenderer));
        prefab("pf_canvas_tuto", null, typeof(RectTransform), typeof(Canvas));
        prefab("pf_result", null, typeof(RectTransform), typeof(Text));
        prefab("pf_amazing", null, typeof(RectTransform), typeof(Text));
        prefab("pf_eff_perfect01", null, typeof(eff_perfect01));
        prefab("eff_bag_break", o =>
        {
            make("frame", o.transform, typeof(SpriteRenderer));
            make("flap", o.transform, typeof(SpriteRenderer));
        });
    }

    // ---- scenes

    static void build_main()
    {
        // The camera sits at z -1000 and the background at z 500, on either side of the objects
        // built at z 0.
        make("Main Camera", null, new Vector3(0, 0, -1000), typeof(Camera));
        // Four behaviours share this controller object. build_edit later looks it up by this name
        // to reach data.
        var controller = make("script_controller_start", null);
        controller.AddComponent<data>();
        controller.AddComponent<sound_controller>();
        var effect = controller.AddComponent<effect_controller>();
        var start = controller.AddComponent<start_controller>();

        var bg_img = make("bg_img", null, new Vector3(0, 0, 500), typeof(SpriteRenderer));
        var root = make("root", null);
        var root_block = make("root_block", root.transform);
        var root_effect = make("root_effect", null);
        var canvas1 = make("canvas1", null, typeof(RectTransform), typeof(Canvas));
        var text_score = make("text_score", canvas1.transform, new Vector3(0, 500, 0), typeof(RectTransform), typeof(Text));
        var btn_pause = btn("btn_pause", canvas1.transform, Vector3.zero, start.menu_open);
        btn("btn_select", canvas1.transform, new Vector3(232, -360, 0), start.stage_select_open);
        var btn_gameover = btn("btn_gameover", canvas1.transform, Vector3.zero, start.go_new_play);
        var btn_continue = btn("btn_continue", canvas1.transform, Vector3.zero, start.go_continue);
        var btn_skip = btn("btn_skip", canvas1.transform, Vector3.zero, start.skip_stage);
        var fade = make("fade", canvas1.transform, typeof(RectTransform), typeof(Image));
        var eventsystem = make("EventSystem", null, typeof(EventSystem));

        // Fields are filled by name after every object exists. Each name must match a field of
        // start_controller or effect_controller exactly, or field throws.
        field(start, "bg_img", bg_img);
        field(start, "root_block", root_block);
        field(start, "root", root);
        field(start, "canvas1", canvas1);
        field(start, "eventsystem1", eventsystem.GetComponent<EventSystem>());
        field(start, "text_score", text_score.GetComponent<Text>());
        field(start, "btn_pause", btn_pause);
        field(start, "btn_gameover", btn_gameover);
        field(start, "btn_continue", btn_continue);
        field(start, "btn_skip", btn_skip);
        field(start, "fade", fade);
        field(effect, "root", root_effect);
    }

    static void build_select()
    {
        // Of the six buttons, only btn_close is also stored in the controller's btn_close field;
        // the other five are only wired to their handlers.
        var select = make("script_controller_select", null).AddComponent<stage_select>();
        var canvas = make("canvas_select", null, typeof(RectTransform), typeof(Canvas));
        var root = make("root_select", canvas.transform, typeof(RectTransform));
        var cursor = make("cursor", root.transform, typeof(RectTransform), typeof(Image));
        field(select, "root", root);
        field(select, "cursor", cursor);
        field(select, "btn_close", btn("btn_close", canvas.transform, new Vector3(232, -460, 0), select.close));
        btn("btn_page_up", canvas.transform, new Vector3(232, -360, 0), select.page_up);
        btn("btn_page_down", canvas.transform, new Vector3(-232, -360, 0), select.page_down);
        btn("btn_edit", canvas.transform, new Vector3(-232, -460, 0), select.go_edit);
        btn("btn_play", canvas.transform, new Vector3(0, -460, 0), select.go_play);
        btn("btn_retry", canvas.transform, new Vector3(0, -360, 0), select.push_retry);
    }

    static void build_edit()
    {
        var edit = make("script_controller_edit", null).AddComponent<edit_mode>();
        var root_block = make("root_block_edit", null, new Vector3(-320, 480, 0));
        var canvas = make("canvas_edit", null, typeof(RectTransform), typeof(Canvas));
        var ui_edit = make("ui_edit", canvas.transform, typeof(RectTransform));
        var ui_page = make("ui_page", ui_edit.transform, typeof(RectTransform));
        var text_stage = make("text_stage", canvas.transform, new Vector3(0, 500, 0), typeof(RectTransform), typeof(Text));
        field(edit, "ui_edit", ui_edit);
        field(edit, "ui_page", ui_page);
        field(edit, "root_block", root_block);
        field(edit, "text_stage", text_stage.GetComponent<Text>());
        btn("btn_quit", canvas.transform, new Vector3(232, 500, 0), edit.quit_edit_mode);
        for (int p = 1; p <= 3; p++)
        {
            // page copies p so that each lambda keeps its own page. All iterations share the loop
            // variable, which would be 4 when a button is pressed.
            int page = p;
            // The page buttons sit at x -200, 0 and 200 for pages 1 to 3.
            btn("btn_page" + p, ui_edit.transform, new Vector3(-400 + 200 * p, 140, 0), () => edit.page_change(page));
        }
        btn("btn_scroll_up", canvas.transform, new Vector3(-232, 500, 0), edit.scroll_up);
        btn("btn_scroll_down", canvas.transform, new Vector3(-100, 500, 0), edit.scroll_down);

        // The palette: btn_gim0 is the eraser; the others offer the catalogue's types three to a
        // button, ten buttons to each 640-wide page.
        var types = new List<obj_type> { obj_type.NONE, obj_type.EMPTY, obj_type.EMPTY };
        // The list starts with the eraser's NONE and two EMPTY, followed by every non-NONE type in
        // data's obj_param order. Because data is read from script_controller_start, that object
        // from main must exist when edit is built.
        types.AddRange(GameObject.Find("script_controller_start").GetComponent<data>().obj_param
            .Select(p => p.type).Where(t => t != obj_type.NONE));
        while (types.Count % 3 != 0) types.Add(obj_type.EMPTY);
        for (int i = 0; i < types.Count / 3; i++)
        {
            // Buttons run five to a row, two rows to a page, with pages 640 apart. Button 0 sits
            // at (-256, 60), button 4 at (256, 60), button 5 at (-256, -60) and button 12 at (640,
            // 60).
            var pos = new Vector3(640 * (i / 10) - 256 + 128 * (i % 5), 60 - 120 * (i % 10 / 5), 0);
            var btn = make("btn_gim" + i, ui_page.transform, pos, typeof(RectTransform), typeof(Image), typeof(Button));
            var gim = btn.AddComponent<btn_gimmik>();
            gim.gim_type1 = types[i * 3];
            gim.gim_type2 = types[i * 3 + 1];
            gim.gim_type3 = types[i * 3 + 2];
            // gim is declared inside the loop, so each listener calls its own button's btn_gimmik.
            btn.GetComponent<Button>().onClick.AddListener(() => gim.push_my_btn());
        }
        field(edit, "cursor1", make("cursor1", ui_page.transform, typeof(RectTransform), typeof(Image)));
    }

    static void build_menu()
    {
        var menu1 = make("script_controller_menu", null).AddComponent<menu>();
        var canvas = make("canvas_menu", null, typeof(RectTransform), typeof(Canvas));
        var root = make("root_menu", canvas.transform, typeof(RectTransform));
        field(menu1, "root", root);
        field(menu1, "canvas1", canvas.GetComponent<Canvas>());
        // The object is named text_best but fills menu's text_score field.
        field(menu1, "text_score", make("text_best", root.transform, new Vector3(0, 200, 0), typeof(RectTransform), typeof(Text)).GetComponent<Text>());
        field(menu1, "pic", make("pic", root.transform, new Vector3(0, 360, 0), typeof(RectTransform), typeof(Image)));
        // The menu's five buttons all sit at the origin, and each is also stored in the menu field
        // of the same name.
        field(menu1, "btn_close", btn("btn_close", root.transform, Vector3.zero, menu1.close));
        field(menu1, "btn_pp", btn("btn_pp", root.transform, Vector3.zero, menu1.push_privacypolicy));
        field(menu1, "btn_mail", btn("btn_mail", root.transform, Vector3.zero, menu1.OpenMailer));
        field(menu1, "btn_sound", btn("btn_sound", root.transform, Vector3.zero, menu1.push_sound));
        field(menu1, "btn_bgm", btn("btn_bgm", root.transform, Vector3.zero, menu1.push_bgm));
    }
}
