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
    static GameObject[] Kids(GameObject g) => Enumerable.Range(0, g.transform.childCount).Select(i => g.transform.GetChild(i).gameObject).ToArray();
    static string Sp(GameObject g) => (g.GetComponent<SpriteRenderer>()?.sprite ?? g.GetComponent<Image>()?.sprite)?.name;
    static string Sp(string name) => Sp(GameObject.Find(name));
    static string[] At(GameObject root, int mx, int my) =>
        Kids(root).Where(g => g.transform.localPosition.x == mx * 80 && g.transform.localPosition.y == -my * 80).Select(Sp).ToArray();
    static int ActiveSlots() => Get<Array>(effect1, "eff_datas").Cast<object>().Count(o => (bool)o.GetType().GetField("active").GetValue(o));

    static GameObject[] StageButtons()
    {
        RunUntil(() => GameObject.Find("pf_stage(Clone)") != null);
        return Kids(GameObject.Find("root_select")).Where(g => g.name == "pf_stage(Clone)").ToArray();
    }

    [Fact]
    public void stage_select_pages_and_plays_a_stage_with_the_balls_paused()
    {
        ToPlay();
        Frames(5);
        var body = Balls()[0].GetComponent<Rigidbody2D>();
        Host.Click("btn_select");
        var btns = StageButtons();
        Assert.Equal(gamemode.SELECT, mode);
        var kept = body.GetComponent<Velocity2DTmp>().Velocity;
        Assert.True(body.isKinematic);
        Assert.Equal(Vector2.zero, body.velocity);
        Assert.True(kept.y < 0);
        Assert.Equal(25, btns.Length);
        Assert.Equal(Enumerable.Range(1, 25).Select(i => i.ToString()), btns.Select(b => b.transform.Find("num").GetComponent<Text>().text));
        Assert.Equal(Enumerable.Range(0, 25).Select(i => i < 9 ? "stage_normal" : "stage_empty"), btns.Select(Sp));
        Host.Click("btn_page_down");
        Assert.Equal("1", btns[0].transform.Find("num").GetComponent<Text>().text);
        for (int i = 0; i < 6; i++) Host.Click("btn_page_up");
        Assert.Equal(Enumerable.Range(126, 25).Select(i => i.ToString()), btns.Select(b => b.transform.Find("num").GetComponent<Text>().text));
        Assert.All(btns, b => Assert.Equal("stage_empty", Sp(b)));

        Host.Click("btn_close");
        Frames(5);
        Assert.NotNull(GameObject.Find("root_select"));
        RunUntil(() => mode == gamemode.PLAY, 3);
        Assert.Null(GameObject.Find("root_select"));
        Assert.False(body.isKinematic);
        Assert.Equal(kept, body.velocity);

        Host.Click("btn_select");
        StageButtons()[3].GetComponent<Button>().onClick.Invoke();
        Assert.Equal(3, start1.current_stage);
        Assert.Equal(new Vector3(128, 256, 0), GameObject.Find("cursor").transform.localPosition);
        Assert.NotEqual(-1, Obj(obj_type.START_RED, 6, 1));
        Assert.NotEqual(-1, Obj(obj_type.GOAL3, 3, 12));
        Assert.Equal(-1, Obj(obj_type.START_YELLOW));
    }

    [Fact]
    public void editor_shows_places_and_saves_the_stage()
    {
        ToPlay();
        Host.Click("btn_select");
        StageButtons();
        Host.Click("btn_edit");
        RunUntil(() => GameObject.Find("root_block_edit")?.transform.childCount > 0);
        Assert.Equal(gamemode.EDIT, mode);
        var root = GameObject.Find("root_block_edit");
        Assert.Equal(7, root.transform.childCount);
        Assert.All(Kids(root), g => Assert.Equal("pf_sprite(Clone)", g.name));
        Assert.Equal(new[] { "edit41" }, At(root, 3, 1));
        Assert.Equal(new[] { "edit05" }, At(root, 5, 7));
        Assert.Equal(new[] { "edit11" }, At(root, 4, 10));

        var edit = GameObject.Find("script_controller_edit").GetComponent<edit_mode>();
        Func<string, obj_type> push = name => { Host.Click(name); return edit.current_gimmik; };
        Assert.Equal(new[] { obj_type.TILE, obj_type.WHITE, obj_type.FIX, obj_type.TILE }, Enumerable.Range(0, 4).Select(_ => push("btn_gim1")));
        Assert.Equal("edit05", Sp("btn_gim1"));
        Assert.Equal(GameObject.Find("btn_gim1").transform.localPosition, GameObject.Find("cursor1").transform.localPosition);
        Assert.Equal(obj_type.NONE, push("btn_gim0"));
        Assert.Equal(obj_type.NONE, push("btn_gim0"));
        GameObject.Find("btn_gim2").GetComponent<btn_gimmik>().gim_type3 = obj_type.EMPTY;
        Assert.Equal(new[] { obj_type.FIX_LOWBOUND, obj_type.BUMPER_L, obj_type.FIX_LOWBOUND }, Enumerable.Range(0, 3).Select(_ => push("btn_gim2")));

        Tap(2, 4, root);
        Tap(5, 7, root);
        Assert.Equal(new[] { "edit28" }, At(root, 2, 4));
        Assert.Equal(new[] { "edit28" }, At(root, 5, 7));
        Assert.Equal((int)obj_type.FIX_LOWBOUND, data1.stage_buf[7, 5]);
        var before = (int[,])data1.stage_buf.Clone();
        Tap(3, 9, root);
        Host.Click("btn_scroll_up");
        Frames(15);
        Tap(3, -1, root);
        Assert.Equal(before, data1.stage_buf);
        Assert.Equal(8, root.transform.childCount);

        Host.Click("btn_quit");
        RunUntil(() => mode == gamemode.START_FIRST, 2);
        Frames(1);
        Assert.Equal(gamemode.PLAY_LOGO, mode);
        Assert.Null(GameObject.Find("root_block_edit"));
        int[] saved;
        using (var f = File.OpenRead(Path.Combine(dir, "dr_st001"))) saved = (int[])new XmlSerializer(typeof(int[])).Deserialize(f);
        Assert.Equal(360, saved.Length);
        Assert.Equal(new[] { 105, 4, 4, 0 }, new[] { saved[1 * 9 + 3], saved[4 * 9 + 2], saved[7 * 9 + 5], saved[9 * 9 + 3] });
    }

    void OpenMenu()
    {
        Host.Click("btn_pause");
        RunUntil(() => Marks().Length == 6);
    }

    void CloseMenu()
    {
        Host.Click("btn_close");
        RunUntil(() => mode == gamemode.PLAY && GameObject.Find("root_menu") == null, 3);
    }

    static string[] Marks() => PlayerLoop.Roots().Where(g => g.name == "pf_sprite(Clone)" && g.GetComponent<SpriteRenderer>().sortingOrder == 801)
        .OrderByDescending(g => g.transform.localPosition.y).Select(Sp).ToArray();

    [Fact]
    public void menu_shows_rank_and_level_and_saves_only_a_change()
    {
        ToPlay();
        foreach (var (best, pic) in new[] { (19, "pic1"), (20, "pic2"), (59, "pic2"), (60, "pic3"), (99, "pic3"), (100, "pic4"), (299, "pic4"), (300, "pic5"), (499, "pic5"), (500, "pic6") })
        {
            data1.dr_save1.best_score = best;
            OpenMenu();
            Assert.Equal(pic, Sp("pic"));
            Assert.Equal(best.ToString(), GameObject.Find("text_best").GetComponent<Text>().text);
            CloseMenu();
        }
        data1.dr_save1.total_score = 499;
        OpenMenu();
        Assert.Equal(new[] { "green2", "green3", "check4", "check5", "check6", "check7" }, Marks());
        Assert.False(GameObject.Find("btn_bgm").GetComponent<Button>().interactable);
        Host.Click("btn_bgm");
        Assert.Contains("btn_bgm is not interactable", output.ToString());
        CloseMenu();

        data1.dr_save1.total_score = 500;
        OpenMenu();
        Assert.Equal(new[] { "green2", "green3", "green4", "check5", "check6", "check7" }, Marks());
        Assert.Equal("btn_bgm1", Sp("btn_bgm"));
        Host.Click("btn_bgm");
        Assert.Equal((1, "btn_bgm2"), (data1.dr_save1.bgm_num, Sp("btn_bgm")));
        Host.Click("btn_bgm");
        Assert.Equal((0, "btn_bgm1"), (data1.dr_save1.bgm_num, Sp("btn_bgm")));
        CloseMenu();
        Assert.False(File.Exists(Path.Combine(dir, "candy1")));

        OpenMenu();
        Assert.Equal("btn_sound1", Sp("btn_sound"));
        var cycle = Enumerable.Range(0, 3).Select(_ =>
        {
            Host.Click("btn_sound");
            return (data1.dr_save1.sound, sound1.volume_se, sound1.volume_music, Sp("btn_sound"));
        });
        Assert.Equal(new[] { (sound_mode.NOBGM, 1f, 0f, "btn_sound2"), (sound_mode.ALLOFF, 0f, 0f, "btn_sound3"), (sound_mode.ALLON, 1f, 0.4f, "btn_sound1") }, cycle.ToArray());
        Host.Click("btn_pp");
        Host.Click("btn_mail");
        Assert.Contains("OpenURL: http://games.example/privacypolicy.html", output.ToString());
        Assert.Matches(@"OpenURL: mailto:support@games\.example\?subject=\w+&body=" + Regex.Escape(Uri.EscapeDataString("\n\n\n ---------------------- \nDevice   : \n")), output.ToString());
        CloseMenu();
        Assert.True(File.Exists(Path.Combine(dir, "candy1")));
    }

    [Fact]
    public void effects_free_their_slots_and_a_full_pool_drops_new_ones()
    {
        PlayStage(1);
        Frames(1);
        Rest();
        Frames(125);
        Assert.Equal(0, ActiveSlots());
        var fx = GameObject.Find("root_effect");
        var pause = Screen_of(GameObject.Find("btn_pause").transform.position);
        Host.Exec(FormattableString.Invariant($"touch {pause.x} {pause.y}"));
        Frames(1);
        var touch = Kids(fx).Single(g => Sp(g) == "effect1");
        Assert.Equal(1, ActiveSlots());
        Frames(46);
        Assert.True(touch != null);
        Frames(2);
        Assert.True(touch == null);
        Assert.Equal(0, ActiveSlots());

        var parent = new GameObject("ripple");
        effect1.group_circle_ripple(Vector3.zero, parent, color_name.PINK);
        Frames(40);
        Assert.Equal(4, Kids(parent).Count(g => g.name == "pf_line(Clone)"));
        Assert.Equal(5, ActiveSlots());
        Frames(160);
        Assert.Empty(Kids(parent));
        Assert.Equal(0, ActiveSlots());

        for (int i = 0; i < 200; i++) effect1.touch1(Vector3.zero, 0);
        int made = fx.transform.childCount;
        effect1.touch1(Vector3.zero, 0);
        Assert.Equal(200, ActiveSlots());
        Assert.Equal(made, fx.transform.childCount);
        Frames(50);
        Assert.Equal(0, ActiveSlots());

        UnityEngine.Object.Instantiate(Resources.Load<GameObject>("pf_eff_perfect01")).transform.SetParent(GameObject.Find("root").transform);
        Frames(1);
        Assert.False(data1.flg_eff_end);
        Frames(40);
        Assert.False(data1.flg_eff_end);
        RunUntil(() => data1.flg_eff_end, 3);

        var p2 = new GameObject("perfect2");
        p2.AddComponent<eff_perfect02>();
        Frames(1);
        Assert.False(data1.flg_eff_end);
        Frames(30);
        Assert.Equal(6, Kids(p2).Count(g => g.name == "pf_line(Clone)"));
        Frames(60);
        Assert.Contains("challenge100", Kids(p2).Select(Sp));
        Frames(80);
        Assert.False(data1.flg_eff_end);
        RunUntil(() => data1.flg_eff_end, 6);
    }
}
