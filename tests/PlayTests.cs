/*
 * Drives the game's main scene frame by frame through the GameTest helpers and checks play rules
 * by their visible effects. Touches go in as screen points through tap or Host.exec "touch",
 * physics events as Host.exec contact, trigger, uncontact and untrigger commands that name a ball
 * and an object, and buttons through Host.click. Private fields and methods of start_controller
 * are read, set and called by reflection. Each test starts on a fresh save folder, and calling
 * Host.start(dir) again restarts the scene on that same folder, so what the game saved there is
 * read back.
 */
using System.Linq;
using System.Text.RegularExpressions;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayTests : GameTest
{
    /// <summary>
    /// Reads start_controller's touch state from its own Update, so a test sees what game scripts
    /// see during a frame; the starting Moved and Vector3.one differ from the None and zero
    /// asserted later, so a match proves each value was overwritten.
    /// </summary>
    class TouchProbe : MonoBehaviour
    {
        public TouchInfo info = TouchInfo.Moved;
        public Vector3 pos = Vector3.one;
        void Update()
        {
            var s = GameObject.Find("script_controller_start").GetComponent<start_controller>();
            info = s.GetTouch();
            pos = s.GetTouchPosition();
        }
    }

    /// <summary>
    /// Name of the yellow ball clone; the contact and trigger commands find objects by this name.
    /// </summary>
    const string BALL = "pf_ball_yellow(Clone)";

    /// <summary>
    /// Counts every objdata slot of a type, where obj gives only the first index.
    /// </summary>
    static int count(obj_type type) => data1.objdata.Count(o => o.type == type);

    static GameObject child(GameObject obj, string name) => obj.transform.Find(name).gameObject;

    /// <summary>Stage 1 with its ball spawned and held still, as if resting.</summary>
    static GameObject still_ball()
    {
        play_stage(1);
        // Two frames let stage 1's ball spawn; rest then holds it kinematic at zero velocity, so
        // later checks start from the velocities the test sets.
        frames(2);
        rest();
        return balls().Single();
    }

    static Vector2 vel(GameObject ball) => ball.GetComponent<Rigidbody2D>().velocity;
    static void set_vel(GameObject ball, Vector2 v) => ball.GetComponent<Rigidbody2D>().velocity = v;

    /// <summary>Starts with total_score saved, lets the tutorial's ball fall out and waits for the miss buttons.</summary>
    static void to_miss_wait(int total)
    {
        frames(1);
        data1.dr_save1.total_score = total;
        run_until(() => mode == gamemode.MISS_WAIT, 600);
        frames(1);
    }

    /// <summary>
    /// Texts of the bar's children 2 and 3, read as the current and next level numbers shown.
    /// </summary>
    static string[] bar_texts(GameObject bar) => new[] { 2, 3 }.Select(i => bar.transform.GetChild(i).GetComponent<Text>().text).ToArray();

    [Fact]
    public void start_plays_tutorial_with_map_and_finger()
    {
        to_play();
        Assert.Equal(0, start1.current_stage);
        // Sorted by (mx, my) so the check does not depend on objdata order.
        var tiles = data1.objdata.Where(o => o.type == obj_type.TILE).Select(o => (o.mx, o.my)).OrderBy(p => p).ToArray();
        Assert.Equal(new[] { (3, 1), (4, 2), (5, 3), (5, 7), (6, 6), (7, 5) }, tiles);
        Assert.NotEqual(-1, obj(obj_type.START_YELLOW, 3, 1));
        Assert.NotEqual(-1, obj(obj_type.GOAL1, 4, 10));
        var root_block = start1.root_block.transform;
        // Any root_block child whose sprite is named finger counts; the ?. steps skip children
        // without a SpriteRenderer.
        Assert.Contains(Enumerable.Range(0, root_block.childCount).Select(root_block.GetChild),
            t => t.GetComponent<SpriteRenderer>()?.sprite?.name == "finger");
    }

    [Fact]
    public void tap_places_white_block_and_removes_it_after_20_frames()
    {
        to_play();
        // On the tutorial (6, 6) gives no block while (5, 7), the first cell of the order the
        // continue test taps, does.
        tap(6, 6);
        Assert.Equal(-1, obj(obj_type.WHITE));
        tap(5, 7);
        int w = obj(obj_type.WHITE, 5, 7);
        Assert.Equal("pf_white(Clone)", start1.objs[w].name);

        play_stage(1);
        // The first tap runs frame 1 and the 18 frames bring it to 19; the next tap's frame 20
        // still has the block and does not renew it, and the third tap's frame 21 finds it gone
        // with no new one placed.
        tap(1, 3);
        Assert.NotEqual(-1, obj(obj_type.WHITE, 1, 3));
        frames(18);
        tap(1, 3);
        Assert.NotEqual(-1, obj(obj_type.WHITE, 1, 3));
        tap(1, 3);
        Assert.Equal(-1, obj(obj_type.WHITE, 1, 3));
        // map_collision is indexed [y, x], so this is cell (1, 3) back to 0.
        Assert.Equal(0, data1.map_collision[3, 1]);
    }

    [Fact]
    public void tap_fires_bumper_unless_white_block_where_it_kicks()
    {
        play_stage(1);
        var bumper = place(obj_type.BUMPER_L, 3, 5);
        var kicker = child(bumper, "bumper_l");
        frames(1);
        tap(3, 5);
        // The kicker stays active for the tap's frame and the two after it, and is off on the
        // fourth.
        Assert.True(kicker.activeSelf);
        frames(2);
        Assert.True(kicker.activeSelf);
        frames(1);
        Assert.False(kicker.activeSelf);

        // Once a white block stands at (2, 4), a tap on (3, 5) leaves the kicker off.
        tap(2, 4);
        Assert.NotEqual(-1, obj(obj_type.WHITE, 2, 4));
        tap(3, 5);
        Assert.False(kicker.activeSelf);
    }

    [Fact]
    public void ball_that_falls_out_is_lost_and_play_misses()
    {
        to_play();
        frames(1);
        var ball = balls().Single();
        Assert.Equal(BALL, ball.name);
        // Casting to Vector2 drops z; this is the ball's local position one frame after play
        // starts.
        Assert.Equal(new Vector2(242, -120), (Vector2)ball.transform.localPosition);
        run_until(() => data1.lost_alot == 1);
        // Unity's object equality makes a destroyed object equal null while the reference itself
        // remains.
        Assert.True(ball == null);
        Assert.Empty(balls());
        run_until(() => mode == gamemode.MISS);
    }

    [Fact]
    public void ball_collects_bag_dot_of_its_colour_and_treasure_when_fast()
    {
        var ball = still_ball();
        var bag = place(obj_type.BAG_BALL_Y, 2, 7);
        // The yellow ball touching a yellow bag adds a second ball one unit right of the bag,
        // removes the bag and scores 1.
        Host.exec($"contact {BALL} pf_bag_yellow(Clone)");
        Assert.Equal(2, balls().Length);
        Assert.Equal((Vector2)bag.transform.localPosition + new Vector2(1, 0), (Vector2)balls()[1].transform.localPosition);
        Assert.Equal(-1, obj(obj_type.BAG_BALL_Y));
        Assert.Equal(1, start1.now_score);

        // The yellow ball leaves the blue dot in place; after the yellow-dot trigger one
        // DOT_YELLOW remains and the score has risen by 1.
        place(obj_type.DOT_BLUE, 2, 9);
        Host.exec($"trigger {BALL} pf_dot_b(Clone)");
        Assert.Equal(1, count(obj_type.DOT_BLUE));
        Host.exec($"trigger {BALL} pf_dot_y(Clone)");
        Assert.Equal(1, count(obj_type.DOT_YELLOW));
        Assert.Equal(2, start1.now_score);

        place(obj_type.TREASURE, 6, 9);
        // Treasure is taken on uncontact only at enough speed: velocity (0, 39) leaves it, (0, 40)
        // takes it and scores 1.
        set_vel(ball, new Vector2(0, 39));
        Host.exec($"uncontact {BALL} pf_treasure_bag(Clone)");
        Assert.NotEqual(-1, obj(obj_type.TREASURE));
        set_vel(ball, new Vector2(0, 40));
        Host.exec($"uncontact {BALL} pf_treasure_bag(Clone)");
        Assert.Equal(-1, obj(obj_type.TREASURE));
        Assert.Equal(3, start1.now_score);
    }

    [Fact]
    public void ball_is_kicked_damped_flagged_and_carried()
    {
        var ball = still_ball();
        var bumper = place(obj_type.BUMPER_L, 3, 5);
        frames(1);
        tap(3, 5);
        set_vel(ball, new Vector2(0, -100));
        Host.exec($"contact {BALL} bumper_l");
        // A fired BUMPER_L kicker turns a fall of (0, -100) into (-300, 260).
        Assert.Equal(-300f, vel(ball).x, 2);
        Assert.Equal(260f, vel(ball).y, 2);

        set_vel(ball, new Vector2(0, -100));
        Host.exec($"contact {BALL} cup_collision");
        // The cup turns a fall of 100 into 70 but leaves a fall of 50 as it is.
        Assert.Equal(-70f, vel(ball).y, 3);
        set_vel(ball, new Vector2(0, -50));
        Host.exec($"contact {BALL} cup_collision");
        Assert.Equal(-50f, vel(ball).y, 3);
        place(obj_type.GOAL3, 4, 20);
        set_vel(ball, new Vector2(0, -100));
        Host.exec($"contact {BALL} alumi_collision");
        // With a GOAL3 placed, alumi_collision turns a fall of 100 into 50.
        Assert.Equal(-50f, vel(ball).y, 3);
        set_vel(ball, Vector2.zero);

        tap(1, 3);
        var white = start1.objs[obj(obj_type.WHITE, 1, 3)];
        // After hit_deep the block tapped on frame 1 is at scale 0.1 on frame 18 and gone on frame
        // 19, sooner than the frame 21 of an untouched block.
        Host.exec($"trigger {BALL} hit_deep");
        frames(17);
        Assert.NotEqual(-1, obj(obj_type.WHITE, 1, 3));
        Assert.Equal(0.1f, child(white, "img").transform.localScale.x, 3);
        frames(1);
        Assert.Equal(-1, obj(obj_type.WHITE, 1, 3));

        var bs = ball.GetComponent<ball_script>();
        Host.exec($"trigger {BALL} goal");
        Assert.True(bs.goal_nml);
        // goal_obj_num holds the objdata index of the GOAL1 the ball entered; each untrigger
        // clears its flag.
        Assert.Equal(obj(obj_type.GOAL1), bs.goal_obj_num);
        Host.exec($"trigger {BALL} goal_deep");
        Assert.True(bs.goal_deep);
        Host.exec($"untrigger {BALL} goal");
        Host.exec($"untrigger {BALL} goal_deep");
        Assert.False(bs.goal_nml);
        Assert.False(bs.goal_deep);

        var cup = place(obj_type.GOAL1YOKO, 4, 8);
        // With the other goals hidden, a goal trigger then a move trigger carry the ball with the
        // moving GOAL1YOKO: each frame the ball shifts by the cup's speed, read just before that
        // frame.
        start1.objs[obj(obj_type.GOAL1)].SetActive(false);
        start1.objs[obj(obj_type.GOAL3)].SetActive(false);
        frames(2);
        Host.exec($"trigger {BALL} goal");
        Host.exec($"trigger {BALL} move");
        for (int i = 0; i < 3; i++)
        {
            var p = ball.transform.localPosition;
            var speed = cup.GetComponent<moving_obj_script>().speed;
            Assert.NotEqual(0f, speed.x);
            frames(1);
            Assert.Equal(p.x + speed.x, ball.transform.localPosition.x, 3);
            Assert.Equal(p.y + speed.y, ball.transform.localPosition.y, 3);
        }
    }

    [Fact]
    public void balls_resting_in_goal_clear_the_stage_and_change_it()
    {
        to_play();
        frames(2);
        Assert.Single(balls());
        rest();
        // A resting ball inside goal_deep is enough to reach CLEAR; clear_time counts this first
        // clear as 1.
        Host.exec($"trigger {BALL} goal_deep");
        run_until(() => mode == gamemode.CLEAR);
        frames(1);
        Assert.NotNull(GameObject.Find("root").transform.Find("pf_eff_perfect01(Clone)"));
        Assert.Equal(1, start1.clear_time);
        run_until(() => data1.flg_eff_end);
        run_until(() => mode == gamemode.STAGE_CHANGE);
        run_until(() => mode == gamemode.PLAY);
        // The next stage after stage 0 falls in 1 to 8, the range select_stage gives for
        // clear_time 1.
        Assert.InRange(start1.current_stage, 1, 8);
    }

    [Fact]
    public void miss_saves_scores_counts_level_bar_and_withholds_continue_below_level_4()
    {
        frames(1);
        data1.dr_save1.total_score = 1280;
        to_play();
        // 30 points this play take 1280 to 1310, across 1300, so the bar shows 4 and 5, stops at
        // 1300 for a level-up with child 1 shown, then shows 5 and 6.
        start1.now_score = 30;
        run_until(() => mode == gamemode.MISS_BAR_PLUS, 600);
        var bar = GameObject.Find("canvas1").transform.Find("pf_bar(Clone)").gameObject;
        Assert.Equal(new[] { "4", "5" }, bar_texts(bar));
        run_until(() => mode == gamemode.MISS_LEVELUP);
        Assert.Equal(1300, get<int>(start1, "total_score_buf"));
        Assert.True(bar.transform.GetChild(1).gameObject.activeSelf);
        run_until(() => mode == gamemode.MISS_WAIT);
        Assert.Equal(new[] { "5", "6" }, bar_texts(bar));
        frames(1);
        var cont = get<GameObject>(start1, "btn_continue");
        // Continue stays disabled with sprite btn_continue0 even though the total has reached
        // 1310, since play began at 1280.
        Assert.False(cont.GetComponent<Button>().interactable);
        Assert.Equal("btn_continue0", cont.GetComponent<Image>().sprite.name);

        // Restarting on the same folder reads back the best score 30 and the total 1310 saved on
        // the miss.
        Host.start(dir);
        frames(1);
        Assert.Equal(30, data1.dr_save1.best_score);
        Assert.Equal(1310, data1.dr_save1.total_score);
    }

    [Fact]
    public void continue_rebuilds_stage_and_new_play_shows_ad_below_level_6()
    {
        to_miss_wait(1300);
        var cont = get<GameObject>(start1, "btn_continue");
        // With 1300 saved continue is offered, and the music stays stopped until it is pressed.
        Assert.True(cont.GetComponent<Button>().interactable);
        Assert.Equal("btn_continue1", cont.GetComponent<Image>().sprite.name);
        Assert.False(sound1.bgm_is_playing());
        Host.click("btn_continue");
        run_until(() => mode == gamemode.PLAY);
        Assert.True(sound1.bgm_is_playing());
        // Continue rebuilds the tutorial, with its start at (3, 1) again, and removes the level
        // bar.
        Assert.NotEqual(-1, obj(obj_type.START_YELLOW, 3, 1));
        Assert.Null(GameObject.Find("pf_bar(Clone)"));

        run_until(() => mode == gamemode.MISS_WAIT, 600);
        frames(1);
        // A second miss in the same run no longer offers continue.
        Assert.False(cont.GetComponent<Button>().interactable);
        var ad = get<InterstitialAd>(start1, "interstitial1");
        // Game over with 1300 saved shows the interstitial once, then replaces it with a new
        // loaded one before stage 0's logo.
        Host.click("btn_gameover");
        frames(2);
        Assert.NotNull(GameObject.Find("pf_fade(Clone)"));
        run_until(() => mode == gamemode.PLAY_LOGO);
        Assert.Equal(0, start1.current_stage);
        var next = get<InterstitialAd>(start1, "interstitial1");
        Assert.NotSame(ad, next);
        Assert.True(next.IsLoaded());
        Assert.Single(Regex.Matches(output.ToString(), "InterstitialAd: shown"));

        Host.start(dir);
        // With 5300 saved (level 6) game over keeps the same ad object; output is not cleared by
        // Host.start, so one "shown" line means none was added.
        to_miss_wait(5300);
        ad = get<InterstitialAd>(start1, "interstitial1");
        Host.click("btn_gameover");
        run_until(() => mode == gamemode.PLAY_LOGO);
        Assert.Same(ad, get<InterstitialAd>(start1, "interstitial1"));
        Assert.Single(Regex.Matches(output.ToString(), "InterstitialAd: shown"));
    }

    [Fact]
    public void continue_on_the_tutorial_shows_the_finger_and_its_taps_place_blocks()
    {
        to_miss_wait(1300);
        Host.click("btn_continue");
        run_until(() => mode == gamemode.PLAY);
        // The tutorial canvas is present exactly once among the scene roots after continue.
        Assert.Single(PlayerLoop.Roots(), g => g.name == "pf_canvas_tuto(Clone)");
        var root_block = start1.root_block.transform;
        var finger = Enumerable.Range(0, root_block.childCount).Select(root_block.GetChild).Single(t => t.GetComponent<SpriteRenderer>()?.sprite?.name == "finger");
        // The finger sits 40 right and 30 down from cell (5, 7)'s root_block position.
        Assert.Equal(start1.rootblock_pos(new Vector2(5, 7)) + new Vector2(40, -30), (Vector2)finger.localPosition);
        // Tapped in this order, each tutorial cell takes a white block.
        foreach (var (mx, my) in new[] { (5, 7), (6, 6), (7, 5), (5, 3), (4, 2) })
        {
            tap(mx, my);
            Assert.NotEqual(-1, obj(obj_type.WHITE, mx, my));
        }
    }

    [Fact]
    public void skip_adds_score_and_changes_stage()
    {
        frames(1);
        data1.dr_save1.total_score = 50;
        to_play();
        Host.click("btn_skip");
        // With 50 saved, level 1 by level_exp_calc's table, the skip button makes the score 51 and
        // clear_time 1, and the next frame is in STAGE_CHANGE.
        Assert.Equal(51, start1.now_score);
        Assert.Equal(1, start1.clear_time);
        frames(1);
        Assert.Equal(gamemode.STAGE_CHANGE, mode);
        run_until(() => mode == gamemode.PLAY);
        Assert.InRange(start1.current_stage, 1, 8);
    }

    [Fact]
    public void get_touch_reports_first_touch_during_its_frame()
    {
        var probe = new GameObject("probe").AddComponent<TouchProbe>();
        Host.exec("touch 100 200");
        frames(1);
        // A touch reads Began at its screen point during the frame it is injected, and None at (0,
        // 0, 0) one frame later.
        Assert.Equal(TouchInfo.Began, probe.info);
        Assert.Equal(new Vector3(100, 200, 0), probe.pos);
        frames(1);
        Assert.Equal(TouchInfo.None, probe.info);
        Assert.Equal(Vector3.zero, probe.pos);
    }

    [Fact]
    public void score_counts_up_in_steps_and_caps()
    {
        to_play();
        start1.now_score = 100;
        // score_disp steps toward now_score by less as the gap shrinks: 0 to 25 with 100 to go, 85
        // to 90, 95 to 96, and the score text follows.
        call(start1, "score_proc");
        Assert.Equal(25, get<int>(start1, "score_disp"));
        set(start1, "score_disp", 85);
        call(start1, "score_proc");
        Assert.Equal(90, get<int>(start1, "score_disp"));
        set(start1, "score_disp", 95);
        call(start1, "score_proc");
        Assert.Equal(96, get<int>(start1, "score_disp"));
        Assert.Equal("96", GameObject.Find("text_score").GetComponent<Text>().text);
        start1.now_score = 9990;
        // score_add caps now_score: 9990 + 20 gives 9999.
        call(start1, "score_add", 20);
        Assert.Equal(9999, start1.now_score);
    }

    [Fact]
    public void select_stage_by_clear_time_and_history_reset()
    {
        to_play();
        (int clear, int lo, int hi, int point)[] cases = { (0, 0, 0, 0), (1, 1, 8, 0), (2, 9, 16, 0), (7, 45, 49, 30), (15, 80, 99, 100), (40, 80, 99, 100) };
        foreach (var c in cases)
        {
            start1.clear_time = c.clear;
            call(start1, "select_stage");
            Assert.InRange(start1.current_stage, c.lo, c.hi);
            Assert.Equal(c.point, get<int>(start1, "stage_challenge_point"));
        }
        var history = get<bool[]>(start1, "selected_stage");
        // selected_stage marks stages already drawn; with 1 to 8 all marked, clear_time 1 finds
        // none free, logs that message, clears the history, stage 50's mark included, and marks
        // only the new pick.
        for (int i = 0; i < history.Length; i++) history[i] = i >= 1 && i <= 8 || i == 50;
        start1.clear_time = 1;
        call(start1, "select_stage");
        Assert.Contains("みつけられない", output.ToString());
        Assert.InRange(start1.current_stage, 1, 8);
        Assert.Equal(new[] { start1.current_stage }, Enumerable.Range(0, history.Length).Where(i => history[i]));
    }

    [Fact]
    public void level_from_total_score_and_level_bar()
    {
        to_play();
        (int exp, int level, int remain)[] cases = { (49, 0, 49), (50, 1, 0), (199, 1, 149), (5299, 5, 2399), (5300, 6, 0), (100000, 6, 0) };
        foreach (var c in cases)
        {
            call(start1, "level_exp_calc", c.exp);
            Assert.Equal((c.level, c.remain), (get<int>(start1, "now_level"), get<int>(start1, "now_exp_remain")));
        }

        call(start1, "level_bar_init");
        var bar = get<GameObject>(start1, "level_bar");
        (int exp, int level, float width, string now, string next, bool full)[] bars =
            { (0, 0, 0, "1", "2", false), (125, 1, 152, "2", "3", false), (200, 2, 304, "2", "3", true), (6000, 6, 304, "6", "7", true) };
        foreach (var b in bars)
        {
            Assert.Equal(b.level, (int)call(start1, "disp_level_bar", b.exp));
            var fill = bar.transform.GetChild(0);
            Assert.Equal(new Vector2(b.width, 16), ((RectTransform)fill).sizeDelta);
            Assert.Equal(-152f + b.width / 2, fill.localPosition.x);
            Assert.Equal(new[] { b.now, b.next }, bar_texts(bar));
            Assert.Equal(b.full, bar.transform.GetChild(1).gameObject.activeSelf);
        }
        Assert.True(bar.transform.GetChild(4).gameObject.activeSelf);
    }

    [Fact]
    public void skip_by_level()
    {
        to_play();
        (int level, int score, int clear)[] cases = { (0, 50, 0), (2, 60, 3), (6, 60, 3) };
        foreach (var c in cases)
        {
            set(start1, "now_level", c.level);
            start1.now_score = 0;
            start1.clear_time = 0;
            start1.skip_stage();
            Assert.Equal((c.score, c.clear), (start1.now_score, start1.clear_time));
            Assert.Equal(gamemode.STAGE_CHANGE, data1.mode_next);
        }
    }
}
