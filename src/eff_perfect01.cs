/*
 * Plays a one-shot "perfect" celebration effect from a pool of twenty slots, where each slot index
 * is shared across three parallel arrays holding a tween sequence, a GameObject and effect data.
 * Start reserves one slot for a DOTween sequence. That sequence calls the spawner methods at 0,
 * 0.2 and 0.4 seconds and sets data1.flg_eff_end at 0.7 seconds. Each spawner claims the lowest
 * free slot through search_sprite_not_using. The e1 to e4 spawners are DOTween animations, while
 * e5 marks its slot E01 so that Update redraws its ring every frame. Slots are freed by
 * effect_reset, called from a tween's completion callback, from Update's frame limit, or from
 * reset_all.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class eff_perfect01 : MonoBehaviour
{
    /// <summary>
    /// Pool size. The Start sequence asks for at most 13 slots (group, e1, e2, e3, five e4 dots,
    /// four e5 rings), which fits within 20.
    /// </summary>
    const int EFFECT_MAX = 20;
    /// <summary>
    /// Base sorting order: circles and rings draw at ORDER, the crown at ORDER + 1 and the dots at
    /// ORDER + 2 on top.
    /// </summary>
    const int ORDER = 100;
    /// <summary>
    /// The three arrays are parallel and indexed by slot number, and a slot's entries are
    /// overwritten whenever the slot is claimed.
    /// </summary>
    Sequence[] seq_sprite;                  //DOTween用スプライトのシーケンス
    GameObject[] eff_sprite;                //エフェクト用スプライト
    eff_data[] eff_datas;                   //エフェクトのデータ
    start_controller start1;
    data data1;

    void Start()
    {
        start1 = GameObject.Find("script_controller_start").GetComponent<start_controller>();
        data1 = GameObject.Find("script_controller_start").GetComponent<data>();

        seq_sprite = new Sequence[EFFECT_MAX];
        eff_sprite = new GameObject[EFFECT_MAX];
        eff_datas = new eff_data[EFFECT_MAX];

        reset_all();

        data1.flg_eff_end = false;

        // e1 and e2 share preset 17 at 90% opacity, so the circle keeps one colour across the
        // handoff between them.
        Color col_circle1 = data1.priset_color[17];
        col_circle1.a = 0.9f;


        // This group slot holds the master sequence. Update has no GROUP case, so the slot stays
        // taken until reset_all runs.
        int num = search_sprite_not_using();            //未使用の配列番号の取得
        if (num < 0) { return; }

        eff_datas[num].active = true;
        eff_datas[num].type = eff_type.GROUP;
        eff_datas[num].end_frame = 90;

        eff_sprite[num] = new GameObject("effect_perfect");
        eff_sprite[num].transform.SetParent(start1.root_block.transform);
        // Negating root_block's local position places this object at the origin of root_block's
        // parent, provided root_block is unrotated and unscaled.
        eff_sprite[num].transform.localPosition = new Vector3(-start1.root_block.transform.localPosition.x, -start1.root_block.transform.localPosition.y, 0);

        seq_sprite[num] = DOTween.Sequence();
        seq_sprite[num].AppendCallback(() => { e1_circle_fadein(Vector3.zero, col_circle1); });
        seq_sprite[num].AppendInterval(0.2f);
        seq_sprite[num].AppendCallback(() => { e2_circle_shake(Vector3.zero, col_circle1); });
        seq_sprite[num].AppendInterval(0.2f);
        // At 0.4 s the crown starts together with dots aimed at 0, 60, 120, 180 and 270 degrees
        // before jitter, and with rings whose offsets of 60, 0, -60 and -120 make them start at
        // radii 240, 180, 120 and 60.
        seq_sprite[num].AppendCallback(() => { e3_crown(Vector3.zero, color_name.WHITE);
            e4_diffusion(Vector3.zero, color_name.MENU_CLEAM, 0f);
            e4_diffusion(Vector3.zero, color_name.MENU_CLEAM, 60f);
            e4_diffusion(Vector3.zero, color_name.MENU_CLEAM, 120f);
            e4_diffusion(Vector3.zero, color_name.MENU_CLEAM, 180f);
            e4_diffusion(Vector3.zero, color_name.MENU_CLEAM, 270f);
            e5_circle_spread(Vector3.zero, color_name.MENU_CLEAM, 60f);
            e5_circle_spread(Vector3.zero, color_name.MENU_CLEAM, 0f);
            e5_circle_spread(Vector3.zero, color_name.MENU_CLEAM, -60f);
            e5_circle_spread(Vector3.zero, color_name.MENU_CLEAM, -120f);
            });
        seq_sprite[num].AppendInterval(0.3f);
        // This runs 0.7 s after Start, once every spawn has begun, while the rings are still
        // expanding.
        seq_sprite[num].AppendCallback(() => { data1.flg_eff_end = true; });

    }

    /// <summary>
    /// Only E01 slots (the e5 rings) are advanced here; NONE and GROUP slots are passed over.
    /// </summary>
    void Update()
    {
        for (int i = 0; i < EFFECT_MAX; i++)
        {
            switch (eff_datas[i].type)
            {
                case eff_type.NONE:
                    break;
                case eff_type.E01:
                    eff_datas[i].cnt++;
                    // On frame 1 var1 is set to 180 before DOTween.To, so the tween's getter
                    // starts from there and eases to 960 over 2 s.
                    if (eff_datas[i].cnt == 1)
                    {
                        eff_sprite[i].SetActive(true);
                        // i is copied because a for loop's variable is shared across iterations,
                        // so a lambda capturing i would see its later value.
                        int n = i;
                        eff_datas[i].var1 = 180f;
                        DOTween.To(() => eff_datas[n].var1, (float x) => eff_datas[n].var1 = x, 960.0f, 2f).SetEase(Ease.OutQuart);
                    }

                    // prm1 offsets the radius; for example, the -60 ring grows from 120 to 900.
                    float radius = eff_datas[i].var1 + eff_datas[i].prm1;
                    LineRenderer lineRenderer = eff_sprite[i].GetComponent<LineRenderer>();
                    // With 30 points the step is 12°, so point p sits at 12p degrees and p = 0
                    // lies at (radius, 0). loop closes the circle back to that point.
                    float deg = 360.0f / lineRenderer.positionCount;
                    for (int p = 0; p < lineRenderer.positionCount; p++)
                    {
                        lineRenderer.SetPosition(p, new Vector3(radius * Mathf.Cos(deg * p * Mathf.PI / 180.0f), radius * Mathf.Sin(deg * p * Mathf.PI / 180.0f), 0));
                    }

                    // The limit counts frames, not time: the ring is removed on frame 121, which
                    // is about 2 s at 60 fps, so at other frame rates it can end before or after
                    // its radius tween.
                    if (eff_datas[i].cnt > eff_datas[i].end_frame)
                    {
                        effect_reset(i);
                    }
                    break;
                default:
                    break;
            }
        }
    }

    private void OnDestroy()
    {
        reset_all();
    }

    /// <summary>
    /// Runs in Start before any slot is used, and again from OnDestroy.
    /// </summary>
    public void reset_all()
    {
        for (int i = 0; i < EFFECT_MAX; i++)
        {
            effect_reset(i);
        }
    }

    /// <summary>
    /// Marks slot n inactive, kills its sequence without jumping it to its end, stops tweens on its
    /// transform and destroys its GameObject.
    /// </summary>
    private void effect_reset(int n)
    {
        eff_datas[n].active = false;
        eff_datas[n].type = eff_type.NONE;
        seq_sprite[n].Kill(false);

        if (eff_sprite[n] != null)
        {
            eff_sprite[n].transform.DOKill(false);
            Destroy(eff_sprite[n]);
        }
    }

    /// <summary>
    /// Scans for the lowest inactive slot and returns -1 when all 20 are active; each caller then
    /// skips its effect without doing anything.
    /// </summary>
    int search_sprite_not_using()
    {
        for (int i = 0; i < EFFECT_MAX; i++)
        {
            if (eff_datas[i].active == false)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// The circle fades from clear to col over 0.21 s while shrinking from 3x to 1.5x. Its slot is
    /// freed when the colour tween completes, just after e2 takes over at the same scale and
    /// colour.
    /// </summary>
    public void e1_circle_fadein(Vector3 pos, Color col)
    {
        int num = search_sprite_not_using();            //未使用の配列番号の取得
        if (num < 0) { return; }

        eff_datas[num].active = true;

        eff_sprite[num] = Instantiate(Resources.Load("pf_sprite")) as GameObject;
        eff_sprite[num].transform.SetParent(transform);
        eff_sprite[num].GetComponent<SpriteRenderer>().sortingOrder = ORDER;
        eff_sprite[num].GetComponent<SpriteRenderer>().sprite = start1.sprite_data("img_circle");
        eff_sprite[num].GetComponent<SpriteRenderer>().color = Color.clear;
        eff_sprite[num].transform.localPosition = pos;
        eff_sprite[num].transform.localScale = Vector3.one * 3;

        seq_sprite[num] = DOTween.Sequence();
        seq_sprite[num].Append(eff_sprite[num].GetComponent<SpriteRenderer>().DOColor(col, 0.21f)
           .SetEase(Ease.OutExpo).OnComplete(() => effect_reset(num)));
        seq_sprite[num].Join(eff_sprite[num].transform.DOScale(Vector3.one * 1.5f, 0.2f).SetEase(Ease.OutBounce));
    }

    //エフェクト２：拡大シェイク
    public void e2_circle_shake(Vector3 pos, Color col)
    {
        int num = search_sprite_not_using();            //未使用の配列番号の取得
        if (num < 0) { return; }

        eff_datas[num].active = true;

        eff_sprite[num] = Instantiate(Resources.Load("pf_sprite")) as GameObject;
        eff_sprite[num].transform.SetParent(transform);
        eff_sprite[num].GetComponent<SpriteRenderer>().sortingOrder = ORDER;
        eff_sprite[num].GetComponent<SpriteRenderer>().sprite = start1.sprite_data("img_circle");
        eff_sprite[num].GetComponent<SpriteRenderer>().color = col;
        eff_sprite[num].transform.localPosition = pos;
        eff_sprite[num].transform.localScale = Vector3.one * 1.5f;

        seq_sprite[num] = DOTween.Sequence();
        // The shake lasts 0.2 s with strength 6 per axis, vibrato 30, zero randomness, no snapping
        // and no fade-out, while the scale drops to 1.2x; an elastic swell to 2x over 0.8 s
        // follows. Nothing frees this slot before reset_all.
        seq_sprite[num].Append(eff_sprite[num].transform.DOShakePosition(0.2f, Vector3.one * 6, 30, 0f, false, false));
        seq_sprite[num].Join(eff_sprite[num].transform.DOScale(Vector3.one * 1.2f, 0.2f));
        seq_sprite[num].Append(eff_sprite[num].transform.DOScale(Vector3.one * 2, 0.8f).SetEase(Ease.OutElastic));
    }

    public void e3_crown(Vector3 pos, color_name pri_color)
    {
        int num = search_sprite_not_using();            //未使用の配列番号の取得
        if (num < 0) { return; }

        eff_datas[num].active = true;

        eff_sprite[num] = Instantiate(Resources.Load("pf_sprite")) as GameObject;
        eff_sprite[num].transform.SetParent(transform);
        eff_sprite[num].GetComponent<SpriteRenderer>().sortingOrder = ORDER + 1;
        eff_sprite[num].GetComponent<SpriteRenderer>().sprite = start1.sprite_data("img_perfect");
        eff_sprite[num].GetComponent<SpriteRenderer>().color = data1.priset_color[(int)(pri_color)];
        eff_sprite[num].transform.localPosition = pos;
        // The crown sprite pops from zero to 1.2x with an overshoot ease and, like e2, keeps its
        // slot until reset_all.
        eff_sprite[num].transform.localScale = Vector3.one * 0f;

        seq_sprite[num] = DOTween.Sequence();
        seq_sprite[num].Append(eff_sprite[num].transform.DOScale(Vector3.one * 1.2f, 0.2f).SetEase(Ease.OutBack));
    }

    public void e4_diffusion(Vector3 pos, color_name pri_color, float angle)
    {
        int num = search_sprite_not_using();            //未使用の配列番号の取得
        if (num < 0) { return; }

        // The direction varies by ±20° and the travel ends 260 to 290 units out. For example,
        // angle 60 with +10 jitter and rad 275 moves the dot from 240 to 275 units along 70°.
        angle = angle + Random.Range(-20f, 20f);
        float rad = Random.Range(260f, 290f);

        Vector3 pos_start = pos + Quaternion.Euler(0, 0, angle) * new Vector3(240, 0, 0);
        Vector3 pos_end = pos + Quaternion.Euler(0, 0, angle) * new Vector3(rad, 0, 0);

        eff_datas[num].active = true;

        eff_sprite[num] = Instantiate(Resources.Load("pf_sprite")) as GameObject;
        eff_sprite[num].transform.SetParent(transform);
        eff_sprite[num].GetComponent<SpriteRenderer>().sortingOrder = ORDER + 2;
        eff_sprite[num].GetComponent<SpriteRenderer>().sprite = start1.sprite_data("eff_dot");

        eff_sprite[num].GetComponent<SpriteRenderer>().color = data1.priset_color[(int)(pri_color)];
        eff_sprite[num].transform.localPosition = pos_start;
        eff_sprite[num].transform.localScale = Vector3.one * 0.5f;

        seq_sprite[num] = DOTween.Sequence();
        seq_sprite[num].Append(eff_sprite[num].transform.DOScale(Vector3.one * 0, 0.5f));
        // The dot shrinks to nothing over the same 0.5 s as its move, and completion of the move
        // frees the slot.
        seq_sprite[num].Join(eff_sprite[num].transform.DOLocalMove(pos_end, 0.5f).SetEase(Ease.OutCirc).OnComplete(() => effect_reset(num)));
 
    }

    public void e5_circle_spread(Vector3 pos, color_name pri_color, float def_rad)
    {
        int num = search_sprite_not_using();            //未使用の配列番号の取得
        if (num < 0) { return; }

        eff_datas[num].active = true;
        // Marking the slot E01 hands it to Update, which draws the ring and later resets it. cnt
        // must start at 0 so that frame 1 starts the radius tween.
        eff_datas[num].type = eff_type.E01;
        eff_datas[num].cnt = 0;
        eff_datas[num].end_frame = 120;
        eff_datas[num].prm1 = def_rad;

        eff_sprite[num] = Instantiate(Resources.Load("pf_line")) as GameObject;
        eff_sprite[num].transform.SetParent(transform);
        eff_sprite[num].transform.localPosition = pos;
        eff_sprite[num].transform.localScale = Vector3.one;

        LineRenderer lineRenderer = eff_sprite[num].GetComponent<LineRenderer>();
        lineRenderer.startColor = data1.priset_color[(int)(pri_color)];
        lineRenderer.endColor = data1.priset_color[(int)(pri_color)];
        lineRenderer.sortingOrder = ORDER;
        lineRenderer.startWidth = 8;
        lineRenderer.endWidth = 8;
        // Local space makes the points computed in Update relative to this object at pos. No
        // positions are set here, so the ring first appears once Update runs.
        lineRenderer.useWorldSpace = false;
        lineRenderer.numCornerVertices = 1;
        lineRenderer.loop = true;
        // 30 points give the 12° step used in Update.
        lineRenderer.positionCount = 30;
    }
}
