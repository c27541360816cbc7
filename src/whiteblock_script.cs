/*
 * Defines the game's shared enums and save structs, plus a block behaviour that plays a
 * frame-counted DOTween scale animation. set_appear resets cnt and enters APPEAR. Each Update then
 * increments cnt and, at fixed counts, starts, replaces or ends a tween on the first child. If
 * deep_in was called, the animation becomes a shrink that ends by passing num to the
 * start_controller's del_block; otherwise the block returns to EXIST.
 */
using UnityEngine;
using DG.Tweening;

public enum TouchInfo
{
    Began = 0,
    Moved = 1,
    Stationary = 2,
    Ended = 3,
    Canceled = 4,
    /// <summary>
    /// None is set to 99, apart from the contiguous values 0 to 4 above.
    /// </summary>
    None = 99,
}

public struct digroll_save
{
    public sound_mode sound;
    public int best_score;
    public int total_score;
    public int bgm_num;
    public bool review_ended;
}

public struct stage_save
{
    public int colnum;
    public int[] map;
}

public enum color_name
{
    BLACK,
    WHITE,
    BALL_YELLOW,
    BALL_BLUE,
    BALL_RED,

    PINK,
    YELLOW,
    BLUE,
    GREEN,
    RED,
    VIOLET,
    ORANGE,
    EFF_YELLOW,
    EFF_PINK,
    EFF_GREEN,
    EFF_BLUE,
    EFF_RED,
    MENU_CLEAM,
    MENU_BLACK,
}

internal struct eff_data
{
    public eff_type type;
    public bool active;
    public int cnt;
    public int end_frame;

    public Vector3 speed;
    public float angle;
    public float prm1;
    public float prm2;

    public float var1;
    public float var2;
    public Vector3 pos;
}

public enum eff_type
{
    NONE = 0,
    CIRCLE,
    CIRCLE_BOUND,
    CIRCLE_APPEAR,
    CIRCLE_TUTO,
    ARCMOVE,
    CIRCLEWAVE,
    GLASS,
    FINGER,

    LOGOWAVE,
    PERFECT,

    GROUP,

    E01,
    E02,
    E03,
    E04,
}

public struct obj_data
{
    public obj_type type;
    public int mx;
    public int my;
    public int cnt;
    public bool mark_arrow;
}

public enum obj_type
{
    EMPTY = -1,

    NONE = 0,
    TILE,
    FIX,
    WHITE,
    FIX_LOWBOUND,

    BUMPER_L,
    BUMPER_R,

    DOT_YELLOW,
    DOT_BLUE,
    DOT_RED,
    DOT_YELLOW_AIR,
    DOT_BLUE_AIR,
    DOT_RED_AIR,
    /// <summary>
    /// Explicit values leave 13 to 16 unassigned. Members after an explicit value count up from it,
    /// so inserting a member shifts every value up to the next explicit one.
    /// </summary>
    BAG_BALL_Y = 17,
    BAG_BALL_Y_AIR,
    BAG_BALL_B,
    BAG_BALL_B_AIR,
    BAG_BALL_R,
    BAG_BALL_R_AIR,
    DOT_T3_YELLOW,
    DOT_T3_BLUE,
    DOT_T3_RED,

    POLE = 27,
    POLE_AIR,
    TREASURE,

    TREASURE_AIR = 30,
    SCR_AIR,
    SCR_FIX,
    SCR_WHITE,

    COOKIE_R = 34,
    COOKIE_MOON,
    COOKIE_PIPE,
    START_YELLOW_AIR = 100,
    START_BLUE_AIR,
    START_RED_AIR,
    START_YELLOW = 105,
    START_BLUE,
    START_RED,
    GOAL1 = 110,
    GOAL1YOKO,
    GOAL1TATE,
    GOAL2,
    GOAL2YOKO,
    GOAL2TATE,
    GOAL3,
    GOAL3YOKO,
    GOAL3TATE,
    GOAL4,
    GOAL4YOKO,
    GOAL4TATE,
    GOAL5,
    GOAL5YOKO,
    GOAL5ROUND,
    GOAL6,
    GOAL6YOKO,
    GOAL6TATE,
    GOAL7,
    GOAL7YOKO,
    GOAL7TATE,
    GOAL8,
    GOAL8YOKO,
    GOAL8TATE,
    GOAL9,
    GOAL9YOKO,
    GOAL9TATE,
    GOAL10,
    GOAL10YOKO,
    GOAL10TATE,
    GOAL10SUGAR1,
    GOAL10SUGAR2,
    GOAL11 = 143,
    GOAL11YOKO,
    GOAL11TATE,
    GOAL2MUD1,
    GOAL2MUD2,
    GOAL2MUD3,
    GOAL12,
    GOAL12YOKO,
    GOAL12ROUND,
    GOAL13,
    GOAL13YOKO,
    GOAL13TATE,
}

public enum sound_mode
{
    ALLON,
    NOBGM,
    ALLOFF
}
public enum stage_info
{
    NONE,
    PLAY,
    CLEAR,
    PERFECT,
}

public enum gamemode
{
    NONE,
    TITLE,
    START_FIRST,
    START_EDIT,
    PLAY_LOGO,
    PLAY,
    MISS,
    MISS_BAR_PLUS,
    MISS_LEVELUP,
    MISS_WAIT,
    CONTINUE,
    FADEOUT,
    CLEAR,
    STAGE_CHANGE,
    SELECT,
    EDIT,
    MENU,
}

public enum se_name
{
    DUMMY,
    BTN1,
    BTN2,
    BTN3,
    WINDOW_OPEN,
    WINDOW_CLOSE,
    BLOCKON,
    BLOCKOFF,
    BALLHIT1,
    HIT_CUP,
    GOAL0,
    START,
    DOTGET,
    BALLOUT,
    HIT_ALUMI,
    GLASS_BREAK,
    HIT_METAL,
    BAGBREAK,
    GOAL2,
    HIT_GLASS,
    HIT_WOOD,
    HIT_SARA,
    HIT_BUMPER,
    HIT_CANDY
}

public class whiteblock_script : MonoBehaviour
{
    public int num;
    public bool deep_hit;
    public int cnt;
    private start_controller start1;
    private whitemode mode_now;
    private GameObject img_obj;

    private void Awake()
    {
        // If no object with this exact name exists, Find returns null and the GetComponent call
        // throws.
        start1 = GameObject.Find("script_controller_start").GetComponent<start_controller>();
        cnt = 0;
        mode_now = whitemode.EXIST;
        // The image must be child 0; Update also uses child 2.
        img_obj = this.transform.GetChild(0).gameObject;
    }

    void Update()
    {
        // Timings count frames, not seconds, so they depend on frame rate. The first Update after
        // set_appear sees cnt == 1.
        cnt++;
        switch (mode_now)
        {
            case whitemode.APPEAR:
                if (cnt == 1)
                {
                    if (deep_hit)
                    {
                        img_obj.transform.DOScale(0.1f * Vector3.one, 0.2f);
                    }
                    else
                    {
                        img_obj.transform.DOScale(1 * Vector3.one, 0.3f).SetEase(Ease.OutElastic);
                    }
                }
                // Covers deep_in arriving after frame 1 already started the elastic grow.
                // DOKill(false) stops that tween without jumping to its end, then the shrink
                // starts; for example, deep_in on frame 2 shrinks from frame 3.
                if (cnt == 3 && deep_hit)
                {
                    img_obj.transform.DOKill(false);
                    img_obj.transform.DOScale(0.1f * Vector3.one, 0.2f);
                }

                // With deep_hit the mode stays APPEAR, so later frames match no branch. Otherwise
                // cnt restarts from zero in EXIST.
                if (cnt == 18)
                {
                    if (deep_hit)
                    {
                        start1.del_block(num);
                    }
                    else
                    {
                        cnt = 0;
                        mode_now = whitemode.EXIST;
                        this.transform.GetChild(2).gameObject.SetActive(false);
                    }
                }
                break;
            // HIDDEN has no case, so in that mode Update only counts.
            case whitemode.EXIST:
                break;
        }
    }

    public void set_appear()
    {
        cnt = 0;    
        mode_now = whitemode.APPEAR;
        img_obj = this.transform.GetChild(0).gameObject;
        // Gives the tween started at cnt == 1 a fixed size to animate from.
        img_obj.transform.localScale = 0.9f * Vector3.one;
    }

    public void deep_in()
    {
        // Only sets the flag, which Update reads at cnt 1, 3 and 18. Nothing here clears it, so it
        // also applies to later set_appear calls.
        deep_hit = true;
    }
}

public enum whitemode
{
    APPEAR,
    EXIST,
    HIDDEN,
}
