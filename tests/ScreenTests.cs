/*
 * Drives the game's screens through the GameTest host and checks what they show: paging and
 * loading stages, a button script that keeps running after a handler throws, the block editor and
 * its saved stage file, the pause menu's rank, unlock marks and settings, and the effect slot
 * pool. Each test clicks named objects through Host and lets frames pass with frames or run_until.
 * It then reads scene objects, sprite names and fields of shared objects such as data1, start1 and
 * effect1. The static helpers turn scene children into arrays of sprite names, so layouts compare
 * as plain strings.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ScreenTests : GameTest
{
    /// <summary>
    /// Direct children only, in transform order; grandchildren are not included.
    /// </summary>
    static GameObject[] kids(GameObject g) => Enumerable.Range(0, g.transform.childCount).Select(i => g.transform.GetChild(i).gameObject).ToArray();
    /// <summary>
    /// Prefers a SpriteRenderer's sprite over a UI Image's, and gives null when neither component
    /// is there or it has no sprite.
    /// </summary>
    static string sp(GameObject g) => (g.GetComponent<SpriteRenderer>()?.sprite ?? g.GetComponent<Image>()?.sprite)?.name;
    static string sp(string name) => sp(GameObject.Find(name));
    /// <summary>
    /// A grid cell maps to local position (mx*80, -my*80), so rows grow downward; cell (3,1) is
    /// (240,-80). The float comparison is exact, so only objects placed exactly on the grid match.
    /// </summary>
    static string[] at(GameObject root, int mx, int my) =>
        kids(root).Where(g => g.transform.localPosition.x == mx * 80 && g.transform.localPosition.y == -my * 80).Select(sp).ToArray();
    /// <summary>
    /// Reads the eff_datas array by reflection and counts entries whose public "active" field is
    /// true.
    /// </summary>
    static int active_slots() => get<Array>(effect1, "eff_datas").Cast<object>().Count(o => (bool)o.GetType().GetField("active").GetValue(o));

    static GameObject[] stage_buttons()
    {
        // Waits for the first button clone, then keeps only direct children of root_select with
        // that name.
        run_until(() => GameObject.Find("pf_stage(Clone)") != null);
        return kids(GameObject.Find("root_select")).Where(g => g.name == "pf_stage(Clone)").ToArray();
    }

    [Fact]
    public void stage_select_pages_and_plays_a_stage_with_the_balls_paused()
    {
        to_play();
        frames(5);
        // Taken before the selection screen opens, so its velocity can be compared after the
        // screen closes.
        var body = balls()[0].GetComponent<Rigidbody2D>();
        Host.click("btn_select");
        var btns = stage_buttons();
        Assert.Equal(gamemode.SELECT, mode);
        // Velocity2DTmp holds the velocity kept while paused; a negative y means the ball was
        // falling.
        var kept = body.GetComponent<Velocity2DTmp>().Velocity;
        Assert.True(body.isKinematic);
        Assert.Equal(Vector2.zero, body.velocity);
        Assert.True(kept.y < 0);
        Assert.Equal(25, btns.Length);
        Assert.Equal(Enumerable.Range(1, 25).Select(i => i.ToString()), btns.Select(b => b.transform.Find("num").GetComponent<Text>().text));
        Assert.Equal(Enumerable.Range(0, 25).Select(i => i < 9 ? "stage_normal" : "stage_empty"), btns.Select(sp));
        // Paging down from the first page leaves the labels unchanged.
        Host.click("btn_page_down");
        Assert.Equal("1", btns[0].transform.Find("num").GetComponent<Text>().text);
        for (int i = 0; i < 6; i++) Host.click("btn_page_up");
        // The same button objects are relabelled rather than replaced, which is why btns is still
        // valid here; 25 labels per page.
        Assert.Equal(Enumerable.Range(126, 25).Select(i => i.ToString()), btns.Select(b => b.transform.Find("num").GetComponent<Text>().text));
        Assert.All(btns, b => Assert.Equal("stage_empty", sp(b)));

        Host.click("btn_close");
        frames(5);
        // Closing is not immediate: the screen is still present five frames later.
        Assert.NotNull(GameObject.Find("root_select"));
        run_until(() => mode == gamemode.PLAY, 3);
        Assert.Null(GameObject.Find("root_select"));
        Assert.False(body.isKinematic);
        Assert.Equal(kept, body.velocity);

        // A click as soon as the scene is loaded finds the buttons its Start makes.
        Host.click("btn_select");
        frames(2);
        // The number picks one of several objects with the same name.
        Host.click("pf_stage(Clone)", 4);
        Assert.Equal(3, start1.current_stage);
        Assert.Equal(new Vector3(128, 256, 0), GameObject.Find("cursor").transform.localPosition);
        // obj gives -1 when no object of that type is at the cell.
        Assert.NotEqual(-1, obj(obj_type.START_RED, 6, 1));
        Assert.NotEqual(-1, obj(obj_type.GOAL3, 3, 12));
        Assert.Equal(-1, obj(obj_type.START_YELLOW));
    }

    [Fact]
    public void a_script_goes_on_past_an_exception_in_a_button_handler()
    {
        // Marks the logged exception as expected.
        errors_expected = true;
        to_play();
        Host.click("btn_select");
        frames(2);
        // Each script line starts with a number and then a command; after the stage click throws,
        // btn_close still runs and stage 26 is loaded.
        Host.run(new StringReader("1 click btn_page_up\n1 click pf_stage(Clone) 2\n2 click btn_close\n10 dump"));
        Assert.Contains("Exception: System.InvalidOperationException", output.ToString());
        Assert.Equal(26, start1.current_stage);
        Assert.Null(GameObject.Find("root_select"));
    }

    [Fact]
    public void editor_shows_places_and_saves_the_stage()
    {
        to_play();
        Host.click("btn_select");
        stage_buttons();
        Host.click("btn_edit");
        run_until(() => GameObject.Find("root_block_edit")?.transform.childCount > 0);
        Assert.Equal(gamemode.EDIT, mode);
        var root = GameObject.Find("root_block_edit");
        Assert.Equal(7, root.transform.childCount);
        Assert.All(kids(root), g => Assert.Equal("pf_sprite(Clone)", g.name));
        Assert.Equal(new[] { "edit41" }, at(root, 3, 1));
        Assert.Equal(new[] { "edit05" }, at(root, 5, 7));
        Assert.Equal(new[] { "edit11" }, at(root, 4, 10));

        var edit = GameObject.Find("script_controller_edit").GetComponent<edit_mode>();
        // Clicks a palette button and returns the type the editor selected as a result.
        Func<string, obj_type> push = name => { Host.click(name); return edit.current_gimmik; };
        // Repeated clicks on one button cycle its types: TILE, WHITE, FIX, then TILE again.
        Assert.Equal(new[] { obj_type.TILE, obj_type.WHITE, obj_type.FIX, obj_type.TILE }, Enumerable.Range(0, 4).Select(_ => push("btn_gim1")));
        Assert.Equal("edit05", sp("btn_gim1"));
        Assert.Equal(GameObject.Find("btn_gim1").transform.localPosition, GameObject.Find("cursor1").transform.localPosition);
        Assert.Equal(obj_type.NONE, push("btn_gim0"));
        Assert.Equal(obj_type.NONE, push("btn_gim0"));
        // With its third type set to EMPTY, btn_gim2 cycles over its other two types only.
        GameObject.Find("btn_gim2").GetComponent<btn_gimmik>().gim_type3 = obj_type.EMPTY;
        Assert.Equal(new[] { obj_type.FIX_LOWBOUND, obj_type.BUMPER_L, obj_type.FIX_LOWBOUND }, Enumerable.Range(0, 3).Select(_ => push("btn_gim2")));

        // Tapping places FIX_LOWBOUND, replacing the edit05 block at (5,7); stage_buf is indexed
        // [row, column].
        tap(2, 4, root);
        tap(5, 7, root);
        Assert.Equal(new[] { "edit28" }, at(root, 2, 4));
        Assert.Equal(new[] { "edit28" }, at(root, 5, 7));
        Assert.Equal((int)obj_type.FIX_LOWBOUND, data1.stage_buf[7, 5]);
        // After the two taps around a scroll, stage_buf equals this snapshot while the editor root
        // gains one sprite.
        var before = (int[,])data1.stage_buf.Clone();
        tap(3, 9, root);
        Host.click("btn_scroll_up");
        frames(15);
        tap(3, -1, root);
        Assert.Equal(before, data1.stage_buf);
        Assert.Equal(8, root.transform.childCount);

        Host.click("btn_quit");
        // Quitting passes through START_FIRST, and one frame later the mode is PLAY_LOGO.
        run_until(() => mode == gamemode.START_FIRST, 2);
        frames(1);
        Assert.Equal(gamemode.PLAY_LOGO, mode);
        Assert.Null(GameObject.Find("root_block_edit"));
        int[] saved;
        // The save is an XML-serialized int[] of 360 = 40 rows of 9 cells, read row-major as
        // y*9+x; cell (3,1) is saved[12].
        using (var f = File.OpenRead(Path.Combine(dir, "dr_st001"))) saved = (int[])new XmlSerializer(typeof(int[])).Deserialize(f);
        Assert.Equal(360, saved.Length);
        // 105 is the block first shown as edit41, 4 is the two tapped cells, and 0 is (3,9).
        Assert.Equal(new[] { 105, 4, 4, 0 }, new[] { saved[1 * 9 + 3], saved[4 * 9 + 2], saved[7 * 9 + 5], saved[9 * 9 + 3] });

        // The next run plays the saved copy, not the bundled one.
        Host.start(dir);
        to_play();
        Host.click("btn_select");
        frames(2);
        Host.click("pf_stage(Clone)", 1);
        Assert.NotEqual(-1, obj(obj_type.FIX_LOWBOUND, 2, 4));
    }

    void open_menu()
    {
        Host.click("btn_pause");
        // The menu counts as open once its six marks exist.
        run_until(() => marks().Length == 6);
    }

    void close_menu()
    {
        Host.click("btn_close");
        run_until(() => mode == gamemode.PLAY && GameObject.Find("root_menu") == null, 3);
    }

    /// <summary>
    /// Root-level sprites at sorting order 801, read top to bottom.
    /// </summary>
    static string[] marks() => PlayerLoop.Roots().Where(g => g.name == "pf_sprite(Clone)" && g.GetComponent<SpriteRenderer>().sortingOrder == 801)
        .OrderByDescending(g => g.transform.localPosition.y).Select(sp).ToArray();

    [Fact]
    public void menu_shows_rank_and_level_and_saves_only_a_change()
    {
        string save = Path.Combine(dir, "candy1");
        to_play();
        // Pairs straddle each threshold: the picture changes at best scores 20, 60, 100, 300 and
        // 500.
        foreach (var (best, pic) in new[] { (19, "pic1"), (20, "pic2"), (59, "pic2"), (60, "pic3"), (99, "pic3"), (100, "pic4"), (299, "pic4"), (300, "pic5"), (499, "pic5"), (500, "pic6") })
        {
            data1.dr_save1.best_score = best;
            open_menu();
            Assert.Equal(pic, sp("pic"));
            Assert.Equal(best.ToString(), GameObject.Find("text_best").GetComponent<Text>().text);
            close_menu();
        }
        data1.dr_save1.total_score = 499;
        open_menu();
        Assert.Equal(new[] { "green2", "green3", "check4", "check5", "check6", "check7" }, marks());
        Assert.False(GameObject.Find("btn_bgm").GetComponent<Button>().interactable);
        Host.click("btn_bgm");
        // A click on a button that is not interactable only logs a message.
        Assert.Contains("btn_bgm is not interactable", output.ToString());
        close_menu();
        // Nothing changed, so no save file is written.
        Assert.False(File.Exists(save));

        data1.dr_save1.total_score = 500;
        open_menu();
        // At a total of 500 the fourth mark turns green and the music button becomes usable.
        Assert.Equal(new[] { "green2", "green3", "green4", "check5", "check6", "check7" }, marks());
        Assert.Equal("btn_bgm1", sp("btn_bgm"));
        Host.click("btn_bgm");
        Assert.Equal((1, "btn_bgm2"), (data1.dr_save1.bgm_num, sp("btn_bgm")));
        Host.click("btn_bgm");
        Assert.Equal((0, "btn_bgm1"), (data1.dr_save1.bgm_num, sp("btn_bgm")));
        Host.click("btn_bgm");
        close_menu();
        Assert.Contains("<bgm_num>1</bgm_num>", File.ReadAllText(save));
        // Deleted so the later check proves the sound change writes a new file.
        File.Delete(save);

        open_menu();
        Assert.Equal("btn_sound1", sp("btn_sound"));
        // Select is lazy: the clicks happen only when ToArray runs the sequence in the assertion
        // below.
        var cycle = Enumerable.Range(0, 3).Select(_ =>
        {
            Host.click("btn_sound");
            return (data1.dr_save1.sound, sound1.volume_se, sound1.volume_music, sp("btn_sound"));
        });
        // ALLON, NOBGM, ALLOFF, then ALLON again, with the effect and music volumes that go with
        // each mode.
        Assert.Equal(new[] { (sound_mode.NOBGM, 1f, 0f, "btn_sound2"), (sound_mode.ALLOFF, 0f, 0f, "btn_sound3"), (sound_mode.ALLON, 1f, 0.4f, "btn_sound1") }, cycle.ToArray());
        Host.click("btn_pp");
        Host.click("btn_mail");
        Assert.Contains("OpenURL: http://games.example/privacypolicy.html", output.ToString());
        // The body is matched in its percent-encoded form, as Uri.EscapeDataString writes it.
        Assert.Matches(@"OpenURL: mailto:support@games\.example\?subject=\w+&body=" + Regex.Escape(Uri.EscapeDataString("\n\n\n ---------------------- \nDevice   : \n")), output.ToString());
        close_menu();
        Assert.True(File.Exists(save));
    }

    [Fact]
    public void a_collected_dot_shows_its_line_effects_and_frees_its_sprites()
    {
        play_stage(1);
        frames(2);
        rest();
        var root_block = start1.root_block;
        // Repeats the collection once for each of the six values of the private effect_pattern1
        // field.
        for (int pattern = 0; pattern < 6; pattern++)
        {
            set(start1, "effect_pattern1", pattern);
            place(obj_type.DOT_YELLOW, 2, 9);
            Host.exec("trigger pf_ball_yellow(Clone) pf_dot_y(Clone)");
            frames(20);
            // Every line effect shows, whether or not its own update switches it on.
            int lines = kids(root_block).Count(g => g.name == "pf_line(Clone)");
            // The dump indents direct children by two spaces, so this counts each line child it
            // lists.
            Assert.Equal(lines, Host.dump(root_block).Split('\n').Count(l => l.StartsWith("  pf_line(Clone)")));
            frames(105);
            // 105 frames later, no sprite whose name starts with eff_ is left.
            Assert.DoesNotContain(kids(root_block), g => sp(g)?.StartsWith("eff_") == true);
        }
    }

    [Fact]
    public void effects_free_their_slots_and_a_full_pool_drops_new_ones()
    {
        play_stage(1);
        frames(1);
        rest();
        // Lets the start-up effects finish, so the pool begins empty.
        frames(125);
        Assert.Equal(0, active_slots());
        var fx = GameObject.Find("root_effect");
        // Converts the button's world position to screen coordinates for the touch command.
        var pause = screen_of(GameObject.Find("btn_pause").transform.position);
        Host.exec(FormattableString.Invariant($"touch {pause.x} {pause.y}"));
        frames(1);
        var touch = kids(fx).Single(g => sp(g) == "effect1");
        Assert.Equal(1, active_slots());
        frames(46);
        // Unity's overloaded == makes a destroyed object compare equal to null: the touch effect
        // lives at frame 47 and is gone by frame 49.
        Assert.True(touch != null);
        frames(2);
        Assert.True(touch == null);
        Assert.Equal(0, active_slots());

        var parent = new GameObject("ripple");
        effect1.group_circle_ripple(Vector3.zero, parent, color_name.PINK);
        frames(40);
        Assert.Equal(4, kids(parent).Count(g => g.name == "pf_line(Clone)"));
        // One ripple holds five slots while drawing four lines.
        Assert.Equal(5, active_slots());
        frames(160);
        Assert.Empty(kids(parent));
        Assert.Equal(0, active_slots());

        // 200 touches fill the pool; the 201st makes no new child and leaves the count at 200.
        for (int i = 0; i < 200; i++) effect1.touch1(Vector3.zero, 0);
        int made = fx.transform.childCount;
        effect1.touch1(Vector3.zero, 0);
        Assert.Equal(200, active_slots());
        Assert.Equal(made, fx.transform.childCount);
        frames(50);
        Assert.Equal(0, active_slots());

        UnityEngine.Object.Instantiate(Resources.Load<GameObject>("pf_eff_perfect01")).transform.SetParent(GameObject.Find("root").transform);
        frames(1);
        // The flag stays false for at least 41 frames before run_until sees it set.
        Assert.False(data1.flg_eff_end);
        frames(40);
        Assert.False(data1.flg_eff_end);
        run_until(() => data1.flg_eff_end, 3);

        var p2 = new GameObject("perfect2");
        p2.AddComponent<eff_perfect02>();
        frames(1);
        Assert.False(data1.flg_eff_end);
        frames(30);
        // A bare object given eff_perfect02 draws six lines of its own.
        Assert.Equal(6, kids(p2).Count(g => g.name == "pf_line(Clone)"));
        // The layer is tilted, and the line draws in its own space: its far end stays on its own X axis.
        Assert.Equal(new Vector3(900, 0, 0), kids(p2).First(g => g.name == "pf_line(Clone)").GetComponent<LineRenderer>().GetPosition(1));
        frames(60);
        // The challenge100 sprite appears before the effect ends.
        Assert.Contains("challenge100", kids(p2).Select(sp));
        frames(80);
        Assert.False(data1.flg_eff_end);
        run_until(() => data1.flg_eff_end, 6);
    }
}
