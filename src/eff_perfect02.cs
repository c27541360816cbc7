/*
 * Plays a timed burst of lines, a sprite and dots from a pool of 20 effect slots, all parented to
 * this transform so its rotation turns the whole effect. Start builds one DOTween sequence that
 * calls the spawners in order, and Update advances the line slots each frame and redraws their
 * LineRenderer endpoints. Each spawner claims the first free slot, fills eff_datas and puts a new
 * prefab instance into eff_sprite, while effect_reset releases a slot and destroys its object.
 * flg_progress tells Update when to clear the first lines, and data1.flg_eff_end reports when the
 * whole run is over.
 */
using UnityEngine;
using DG.Tweening;

public class eff_perfect02 : MonoBehaviour
{
    /// <summary>
    /// Size of the three parallel slot arrays; index n in seq_sprite, eff_sprite and eff_datas
    /// refers to the same effect.
    /// </summary>
    const int EFFECT_MAX = 20;
    /// <summary>
    /// Base sortingOrder: lines draw at ORDER, the crown at ORDER + 1 and the dots at ORDER + 2, so
    /// dots sit above the crown and the crown above the lines.
    /// </summary>
    const int ORDER = 100;

    Sequence[] seq_sprite;
    GameObject[] eff_sprite;
    eff_data[] eff_datas;

    // スクリプト
    start_controller start1;
    data data1;

    /// <summary>
    /// Stays 0 until the main sequence passes the crown step; once it is 1 nothing sets it back, so
    /// every E01 slot is cleared on its next Update.
    /// </summary>
    int flg_progress;

    void Start()
    {
        start1 = GameObject.Find("script_controller_start").GetComponent<start_controller>();
        data1 = GameObject.Find("script_controller_start").GetComponent<data>();

        // エフェクト用
        seq_sprite = new Sequence[EFFECT_MAX];
        eff_sprite = new GameObject[EFFECT_MAX];
        eff_datas = new eff_data[EFFECT_MAX];

        // Lowered here and raised only by the last callback of seq_main, so code reading data1 can
        // wait for the effect to finish.
        data1.flg_eff_end = false;

        // Needs the arrays above to exist, since it indexes all of them; afterwards every slot
        // reads as free.
        reset_all();
        // Children use local positions, so lines drawn along local x appear as 45° diagonals.
        transform.rotation = Quaternion.Euler(0, 0, 45.0f);

        flg_progress = 0;

        // シーケンス
        Sequence seq_main = DOTween.Sequence();
        // Timeline in seconds: thin lines at 0, 0.1, 0.2, 0.3 and 0.4, crown and spin at 1.4,
        // flg_progress and the shrinking red line at 1.7, dots at 2.7, flg_eff_end at 2.9.
        seq_main.AppendCallback(() => { e1_line(new Vector3(0, +160f, 0), color_name.EFF_YELLOW, 80, 0.8f); });
        seq_main.AppendInterval(0.1f);
        seq_main.AppendCallback(() => { e1_line(new Vector3(0, +080f, 0), color_name.EFF_GREEN, 80, 0.8f); });
        seq_main.AppendInterval(0.1f);
        seq_main.AppendCallback(() => { e1_line(new Vector3(0, 000, 0), color_name.EFF_PINK, 80, 0.8f); });
        seq_main.AppendInterval(0.1f);
        seq_main.AppendCallback(() => { e1_line(new Vector3(0, -080f, 0), color_name.EFF_BLUE, 80, 0.8f); });
        seq_main.AppendInterval(0.1f);
        seq_main.AppendCallback(() => { e1_line(new Vector3(0, -160f, 0), color_name.EFF_YELLOW, 80, 0.8f); });
        // No interval comes before this call, so the 400-wide red line starts in the same step as
        // the fifth thin one; its z of -1 puts it nearer the camera.
        seq_main.AppendCallback(() => { e1_line(new Vector3(0, 000, -1f), color_name.EFF_RED, 400, 1.0f); });
        seq_main.AppendInterval(1.0f);
        seq_main.AppendCallback(() => {
            e3_crown(new Vector3(0, 0, -1f));
            // Spins the parent, and every child with it, from 45° to 1080° over 1.8 s; 1080 is
            // three full turns, so the spin ends level.
            transform.DORotate(new Vector3(0, 0, 1080), 1.8f, RotateMode.FastBeyond360).SetEase(Ease.InOutQuint);
        });
        seq_main.AppendInterval(0.3f);
        // The next Update removes all E01 lines, the wide red one included, while the line from
        // the following callback takes over the same spot.
        seq_main.AppendCallback(() => { flg_progress = 1; });
        seq_main.AppendCallback(() => { e2_line(new Vector3(0, 000, -1f), color_name.EFF_RED, 400, 0.8f); });
        seq_main.AppendInterval(1.0f);
        seq_main.AppendCallback(() => {
            // Five dots spread at 0, 60, 120, 180 and 270 degrees, each then jittered inside
            // e4_diffusion.
            e4_diffusion(Vector3.zero, color_name.EFF_RED, 0);
            e4_diffusion(Vector3.zero, color_name.EFF_RED, 60);
            e4_diffusion(Vector3.zero, color_name.EFF_RED, 120);
            e4_diffusion(Vector3.zero, color_name.EFF_RED, 180);
            e4_diffusion(Vector3.zero, color_name.EFF_RED, 270);
        });
        seq_main.AppendInterval(0.2f);
        seq_main.AppendCallback(() => { data1.flg_eff_end = true; });
    }

    // Update is called once per frame
    void Update()
    {
        for (int n = 0; n < EFFECT_MAX; n++)
        {
            // Only E01 and E02 slots are driven here; the crown and dots leave type as NONE and
            // run on their own sequences.
            switch (eff_datas[n].type)
            {
                case eff_type.NONE:
                    break;
                case eff_type.E01:
                    // cnt counts Update calls since the slot was filled, so cnt == 1 marks the
                    // first frame.
                    eff_datas[n].cnt++;
                    if (eff_datas[n].cnt == 1)
                    {
                        // Per-iteration copy: the for loop's n is one shared variable, so lambdas
                        // capturing it would read its later value instead of this slot's index.
                        int n2 = n;
                        eff_datas[n].var1 = 900f;
                        DOTween.To(() => eff_datas[n2].var1,
                            x => eff_datas[n2].var1 = x, -900f, eff_datas[n].prm1).SetEase(Ease.InCubic);
                    }

                    LineRenderer lr = eff_sprite[n].GetComponent<LineRenderer>();
                    // Draws from var1 to a fixed end at x = 900, so the line grows leftward from
                    // the right end until it is 1800 long; with time 0.8 that takes 0.8 s,
                    // speeding up under InCubic.
                    lr.SetPosition(0, new Vector3(eff_datas[n].var1, 0f, 0f));
                    lr.SetPosition(1, new Vector3(900f, 0f, 0f));
                    // E01 lines have no end of their own; end_frame plays no part and only this
                    // flag removes them.
                    if (flg_progress == 1)
                    {
                        effect_reset(n);
                    }
                    break;
                case eff_type.E02:
                    eff_datas[n].cnt++;
                    if (eff_datas[n].cnt == 1)
                    {
                        int n2 = n;
                        // var1 runs from 900 down to 0 over prm1 seconds, slowing under OutCubic.
                        eff_datas[n].var1 = 900f;
                        DOTween.To(() => eff_datas[n2].var1,
                            x => eff_datas[n2].var1 = x, 0f, eff_datas[n].prm1).SetEase(Ease.OutCubic);
                    }
                    if (eff_datas[n].cnt < eff_datas[n].end_frame)
                    {
                        LineRenderer lr2 = eff_sprite[n].GetComponent<LineRenderer>();
                        // Endpoints at var1 and -var1 keep the line centred, so it shrinks from
                        // 1800 long to nothing at the middle.
                        lr2.SetPosition(0, new Vector3(eff_datas[n].var1, 0f, 0f));
                        lr2.SetPosition(1, new Vector3(-eff_datas[n].var1, 0f, 0f));
                    }
                    // The end is counted in frames: 0.8 s gives end_frame 48, so the slot is
                    // released on update 49, and at cnt == 48 it neither draws nor releases.
                    if (eff_datas[n].cnt > eff_datas[n].end_frame)
                    {
                        effect_reset(n);
                    }
                    break;
            }
        }
    }

    void OnDestroy()
    {
        reset_all();
    }

    public void reset_all()
    {
        for (int n = 0; n < EFFECT_MAX; n++)
        {
            effect_reset(n);
        }
    }

    void effect_reset(int n)
    {
        // Clearing active and type first lets search_sprite_not_using hand the slot out again and
        // makes Update skip it.
        eff_datas[n].active = false;
        eff_datas[n].type = eff_type.NONE;
        seq_sprite[n].Kill(false);
        if (eff_sprite[n] != null)
        {
            // Stops tweens on the transform, such as the crown's move, before the object is
            // destroyed.
            eff_sprite[n].transform.DOKill(false);
            Destroy(eff_sprite[n]);
        }
    }

    /// <summary>
    /// Returns the lowest index whose active flag is false, or -1 when all 20 are in use, in which
    /// case each spawner returns without drawing.
    /// </summary>
    int search_sprite_not_using()
    {
        for (int n = 0; n < EFFECT_MAX; n++)
        {
            if (eff_datas[n].active == false) return n;
        }
        return -1;
    }

    public void e1_line(Vector3 pos, color_name pri_color, float width, float time)
    {
        int n = search_sprite_not_using();
        if (n == -1) return;

        // Update picks the slot up on the next frame because type is E01 and cnt starts at 0.
        eff_datas[n].active = true;
        eff_datas[n].type = eff_type.E01;
        eff_datas[n].cnt = 0;
        eff_datas[n].end_frame = 0;
        eff_datas[n].prm1 = time;

        // ゲームオブジェクト生成
        eff_sprite[n] = Instantiate(Resources.Load<GameObject>("pf_line"));
        eff_sprite[n].transform.SetParent(this.transform);
        eff_sprite[n].transform.localPosition = pos;
        eff_sprite[n].transform.localScale = Vector3.one;
        LineRenderer lr = eff_sprite[n].GetComponent<LineRenderer>();
        lr.startColor = data1.priset_color[(int)pri_color];
        lr.endColor = data1.priset_color[(int)pri_color];
        lr.sortingOrder = ORDER;
        lr.startWidth = width;
        lr.endWidth = width;
        // In local space, the two points set by Update are relative to this child, which sits at
        // pos inside the rotated parent; the cap vertices round both ends.
        lr.useWorldSpace = false;
        lr.numCornerVertices = 0;
        lr.numCapVertices = 12;
        lr.loop = false;
        lr.positionCount = 2;
    }

    public void e2_line(Vector3 pos, color_name pri_color, float width, float time)
    {
        int n = search_sprite_not_using();
        if (n == -1) return;

        eff_datas[n].active = true;
        eff_datas[n].type = eff_type.E02;
        eff_datas[n].cnt = 0;
        // Assumes 60 updates per second; Update compares cnt against this budget.
        eff_datas[n].end_frame = (int)(time * 60.0f);
        eff_datas[n].prm1 = time;

        // ゲームオブジェクト生成
        eff_sprite[n] = Instantiate(Resources.Load<GameObject>("pf_line"));
        eff_sprite[n].transform.SetParent(this.transform);
        eff_sprite[n].transform.localPosition = pos;
        eff_sprite[n].transform.localScale = Vector3.one;
        LineRenderer lr = eff_sprite[n].GetComponent<LineRenderer>();
        lr.startColor = data1.priset_color[(int)pri_color];
        lr.endColor = data1.priset_color[(int)pri_color];
        lr.sortingOrder = ORDER;
        lr.startWidth = width;
        lr.endWidth = width;
        lr.useWorldSpace = false;
        lr.numCornerVertices = 0;
        lr.numCapVertices = 20;
        lr.loop = false;
        lr.positionCount = 2;
    }

    public void e3_crown(Vector3 pos)
    {
        int n = search_sprite_not_using();
        if (n == -1) return;

        // Only active is set, so type stays NONE from the last reset and Update ignores the slot;
        // it stays taken until effect_reset or reset_all reaches it, even after the fade.
        eff_datas[n].active = true;

        eff_sprite[n] = Instantiate(Resources.Load<GameObject>("pf_sprite"));
        eff_sprite[n].transform.SetParent(this.transform);
        eff_sprite[n].GetComponent<SpriteRenderer>().sortingOrder = ORDER + 1;
        eff_sprite[n].GetComponent<SpriteRenderer>().sprite = start1.sprite_data("challenge100");
        eff_sprite[n].GetComponent<SpriteRenderer>().color = Color.white;
        // Starts 900 units right along local x, slides to the centre in 0.4 s with a slight
        // OutBack overshoot, holds 1.6 s, then fades over 0.3 s.
        eff_sprite[n].transform.localPosition = new Vector3(900f, 0, -2f);
        eff_sprite[n].transform.localScale = 1.34f * Vector3.one;
        eff_sprite[n].transform.localRotation = Quaternion.Euler(0, 0, 0f);

        seq_sprite[n] = DOTween.Sequence();
        seq_sprite[n].Append(eff_sprite[n].transform.DOLocalMoveX(0f, 0.4f).SetEase(Ease.OutBack));
        seq_sprite[n].AppendInterval(1.6f);
        seq_sprite[n].Append(eff_sprite[n].GetComponent<SpriteRenderer>().DOFade(0f, 0.3f));
    }

    public void e4_diffusion(Vector3 pos, color_name pri_color, float angle)
    {
        int n = search_sprite_not_using();
        if (n == -1) return;

        // Example: angle 60 with jitter +10 gives 70°, so from is about (68.4, 187.9); dist sets
        // the end radius between 240 and 260, so the dot travels 40 to 60 units outward.
        angle += Random.Range(-20f, 20f);
        float dist = Random.Range(240f, 260f);
        Vector3 from = pos + (Quaternion.Euler(0, 0, angle) * new Vector3(200, 0, 0));
        Vector3 to = pos + (Quaternion.Euler(0, 0, angle) * new Vector3(dist, 0, 0));

        eff_datas[n].active = true;

        eff_sprite[n] = Instantiate(Resources.Load<GameObject>("pf_sprite"));
        eff_sprite[n].transform.SetParent(this.transform);
        eff_sprite[n].GetComponent<SpriteRenderer>().sortingOrder = ORDER + 2;
        eff_sprite[n].GetComponent<SpriteRenderer>().sprite = start1.sprite_data("eff_dot");
        eff_sprite[n].GetComponent<SpriteRenderer>().color = data1.priset_color[(int)pri_color];
        eff_sprite[n].transform.localPosition = from;
        eff_sprite[n].transform.localScale = 0.5f * Vector3.one;

        seq_sprite[n] = DOTween.Sequence();
        seq_sprite[n].Append(eff_sprite[n].transform.DOScale(0f * Vector3.one, 0.5f));
        // The dot shrinks from 0.5 to 0 while moving, both over 0.5 s; when the move finishes,
        // OnComplete releases the slot and destroys the dot.
        seq_sprite[n].Join(eff_sprite[n].transform.DOLocalMove(to, 0.5f).SetEase(Ease.OutCirc).OnComplete(() => {
            effect_reset(n);
        }));
    }

    public void e5_circle_spread(Vector3 pos, color_name pri_color, float def_rad)
    {
        int n = search_sprite_not_using();
        if (n == -1) return;

        // Registered as E01, so Update drives it through that case, prm1 serves as the tween
        // duration there, and it is removed once flg_progress is 1.
        eff_datas[n].active = true;
        eff_datas[n].type = eff_type.E01;
        eff_datas[n].cnt = 0;
        eff_datas[n].end_frame = 120;
        eff_datas[n].prm1 = def_rad;

        // ゲームオブジェクト生成
        eff_sprite[n] = Instantiate(Resources.Load<GameObject>("pf_line"));
        eff_sprite[n].transform.SetParent(this.transform);
        eff_sprite[n].transform.localPosition = pos;
        eff_sprite[n].transform.localScale = Vector3.one;
        LineRenderer lr = eff_sprite[n].GetComponent<LineRenderer>();
        lr.startColor = data1.priset_color[(int)pri_color];
        lr.endColor = data1.priset_color[(int)pri_color];
        lr.sortingOrder = ORDER;
        lr.startWidth = 80f;
        lr.endWidth = 80f;
        lr.useWorldSpace = false;
        lr.numCornerVertices = 1;
        // loop joins the last of the 30 points back to the first.
        lr.loop = true;
        lr.positionCount = 30;
    }
}
