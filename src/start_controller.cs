using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System;
using DG.Tweening;
using GoogleMobileAds.Api; // Mobile Ads SDK

public class start_controller : MonoBehaviour
{
	[SerializeField]
	private GameObject bg_img;

    [SerializeField]
    public GameObject root_block;

    [SerializeField]
	private GameObject root;

    [SerializeField]
	private GameObject canvas1;

    [SerializeField]
	private EventSystem eventsystem1;

    [SerializeField]
    private Text text_score;

    [SerializeField]
	private GameObject btn_pause;

    [SerializeField]
	private GameObject btn_gameover;
    [SerializeField]
	private GameObject btn_continue;

    [SerializeField]
	private GameObject btn_skip;

    [SerializeField]
	private GameObject fade;

	Sprite[] sprite_sheet1;

	public GameObject[] objs;
	GameObject[] ball;
	GameObject[] ball_light;

	private data data1;
	private effect_controller effect1;
	private sound_controller sound1;

    //スクリーン設定
    private float aspect_device;

    private int modecnt;
    private Vector2 current_mpos;
    private int tile_col_num;
    private int dot_combo_num;
    private int dot_combo_cnt;

    private int effect_pattern1;
    private int goal_cnt;
    private int score_disp;
    private int scroll_start_ban_cnt;

    public int current_stage;
    public int clear_time;
    public int now_score;
    private int total_score_buf;
    private int stage_challenge_point;
    private bool[] selected_stage;

    private Vector2[] tutorial_pos = {
        new Vector2(5, 20),
        new Vector2(5, 7),
        new Vector2(6, 6),
        new Vector2(7, 5),
        new Vector2(5, 3),
        new Vector2(4, 2),
    };

	GameObject eff_result;
	GameObject pf_stage_change;
	GameObject pf_fade;
	GameObject pf_tuto;
	GameObject level_bar;

    private int tutorial_cnt;
    public const int TUTORIAL_END = 6;

    private int now_level;
    private int now_exp_remain;

    private int continue_time;

    InterstitialAd interstitial1;

    void Awake()
    {
		sound1 = GameObject.Find("script_controller_start").GetComponent<sound_controller>();
		effect1 = GameObject.Find("script_controller_start").GetComponent<effect_controller>();
		data1 = GameObject.Find("script_controller_start").GetComponent<data>();
		screen_setting();
    }

    void screen_setting()
    {
        aspect_device = (float)Screen.height / (float)Screen.width;
        data1.camera_height = 320 * aspect_device;
        if (aspect_device < 1.777) { data1.camera_height = 568; }
        GameObject.Find("Main Camera").GetComponent<Camera>().orthographicSize = data1.camera_height;
    }

    // Use this for initialization
    void Start()
    {
        QualitySettings.vSyncCount = 1;
        Application.targetFrameRate = 60;
        Input.multiTouchEnabled = true;
        data1.mode_now = gamemode.TITLE;
        data1.mode_next = gamemode.NONE;
        modecnt = 0;
        scroll_start_ban_cnt = 0;

        btn_pause.transform.localPosition = new Vector3(232, -data1.camera_height + 104, 0);
        btn_skip.transform.localPosition = new Vector3(-248, data1.camera_height - 136, 0);

        sprite_sheet1 = Resources.LoadAll<Sprite>("dr_sheet1");
        objs = new GameObject[300];
        ball = new GameObject[10];
        ball_light = new GameObject[10];
        data1.all_obj_reset();
        root_block.transform.localScale = Vector3.one;

        btn_gameover.SetActive(false);
        btn_continue.SetActive(false);

        data1.touch_ban = false;
        selected_stage = new bool[150];

        reset_select_history();

        dot_combo_reset();
        continue_time = 0;

        admob_init();

    }

    // Update is called once per frame
    void Update()
    {

        modecnt++;
        dot_combo_count();
        ball_light_set();
        score_proc();

        switch (data1.mode_now)
        {
            case gamemode.TITLE:
                data1.mode_next = gamemode.START_FIRST;
                break;
            case gamemode.START_FIRST:
                reset_score();
                reset_stage();
                map_make();
                tutorial_disp();
                level_exp_calc(data1.dr_save1.total_score);
                fade.SetActive(false);
                data1.mode_next = gamemode.PLAY_LOGO;
                break;
            case gamemode.START_EDIT:
                sound1.bgm_stop();
                reset_stage();
                data1.mode_next = gamemode.EDIT;
                break;
            case gamemode.PLAY_LOGO:
                if (modecnt == 1 && current_stage == 0)
                {
                    effect1.logo();
                    continue_time = 0;
					if (now_level == 4)
					{
						continue_time = 1;
					}
					if (now_level >= 5)
					{
						continue_time = 2;
					}
                }
                if (modecnt == 90)
                {
                    if (current_stage == 0 && tutorial_cnt == 0)
                    {
                        tutorial_cnt = 1;
                        tutorial_disp();
                    }
                    data1.mode_next = gamemode.PLAY;
                }
                break;
            case gamemode.PLAY:
                obj_act();
                ball_act();
                touch_input();
                check_scroll_start();

                if (modecnt > 90)
                {
                    judge_end_of_play();
                }
                break;
            case gamemode.MISS:
                obj_act();
                ball_act();


                if (modecnt == 1)
                {
                    sound1.bgm_stop();
                    btn_pause.SetActive(false);
                }
                if (modecnt == 30)
                {
                    if (now_score > data1.dr_save1.best_score)
                    {
                        data1.dr_save1.best_score = now_score;
                    }
                    data1.dr_save1.total_score += now_score;
                    if (data1.dr_save1.total_score > 100000000)
                    {
                        data1.dr_save1.total_score = 100000000;
                    }
                    data1.data_save();

                    effect1.result(canvas1);
                    fade.SetActive(true);
                    fade.GetComponent<Image>().color = new Color(0, 0, 0, 0f); ;
                    fade.GetComponent<Image>().DOFade(0.75f, 0.4f);
                    level_bar_init();
                    disp_level_bar(data1.dr_save1.total_score - now_score);
                    total_score_buf = data1.dr_save1.total_score - now_score;
                    if (now_score == 9999)
                    {
                        effect1.amazing(canvas1);
                    }
                }
                if (modecnt == 120)
                {
                    data1.mode_next = gamemode.MISS_BAR_PLUS;
                }
                break;
            case gamemode.MISS_BAR_PLUS:
                obj_act();
                ball_act();

                if (total_score_buf < data1.dr_save1.total_score)
                {
                    if (disp_level_bar(total_score_buf) == 6)
                    {
                        data1.mode_next = gamemode.MISS_WAIT;
                    }
                    else
                    {
                        int yyy = 1;
                        if (total_score_buf + 40 < data1.dr_save1.total_score) { yyy = 4; }
                        if (total_score_buf + 200 < data1.dr_save1.total_score) { yyy = 12; }
                        for (int xxx = 0; xxx < yyy; xxx++)
                        {
                            total_score_buf += 1;
                            level_exp_calc(total_score_buf);
                            if (now_exp_remain == 0)
                            {
                                disp_level_bar(total_score_buf);
                                data1.mode_next = gamemode.MISS_LEVELUP;
                                break;
                            }
                        }
                    }

                }
                else
                {
                    disp_level_bar(total_score_buf);
                    data1.mode_next = gamemode.MISS_WAIT;
                }
                break;
            case gamemode.MISS_LEVELUP:
                obj_act();
                ball_act();
                if (modecnt == 1)
                {
                    sound1.PlaySound(se_name.BTN3, 2);
                    level_bar.transform.GetChild(4).gameObject.transform.localScale = new Vector3(1, 1, 1);
                    level_bar.transform.GetChild(4).gameObject.transform.DOScale(2, 0.5f);
                    level_bar.transform.GetChild(4).gameObject.GetComponent<Image>().color = Color.white;
                    level_bar.transform.GetChild(4).gameObject.GetComponent<Image>().DOFade(0f, 0.5f);
                }
                if (modecnt == 40)
                {
                    data1.mode_next = gamemode.MISS_BAR_PLUS;
                }
                break;
            case gamemode.MISS_WAIT:
                if (modecnt == 1)
                {
                    btn_gameover.SetActive(true);
                    btn_gameover.transform.localPosition = new Vector3(144, -600, 0);
                    btn_gameover.transform.DOMoveY(-420, 0.3f).SetEase(Ease.OutQuart);

                    if (continue_time == 0)
                    {
                        btn_continue.GetComponent<Button>().interactable = false;
                        btn_continue.GetComponent<Image>().sprite = sprite_data("btn_continue0");
                    }
                    else if (continue_time == 1)
                    {
                        btn_continue.GetComponent<Button>().interactable = true;
                        btn_continue.GetComponent<Image>().sprite = sprite_data("btn_continue1");
                        continue_time--;
                    }
                    else
                    {
                        btn_continue.GetComponent<Button>().interactable = true;
                        btn_continue.GetComponent<Image>().sprite = sprite_data("btn_continue2");
                        continue_time--;
                    }
                    btn_continue.SetActive(true);
                    btn_continue.transform.localPosition = new Vector3(-144, -600, 0);
                    btn_continue.transform.DOMoveY(-420, 0.3f).SetEase(Ease.OutQuart);
                }
                break;
            case gamemode.CONTINUE:
                if (modecnt == 1)
                {
                    btn_gameover.SetActive(false);
                    btn_continue.SetActive(false);
                    btn_pause.SetActive(true);
                    sound1.bgm_play();
                    Destroy(level_bar);
                    reset_stage();
                    map_make();
                    if (current_stage == 0)
                    {
                        tutorial_cnt = 1;
                        tutorial_disp();
                    }
                    fade.GetComponent<Image>().color = new Color(0, 0, 0, 0.75f); ;
                    fade.GetComponent<Image>().DOFade(0f, 0.5f);
                }
                if (modecnt == 30)
                {
                    fade.SetActive(false);
                    data1.mode_next = gamemode.PLAY;
                }
                break;
            case gamemode.FADEOUT:
                if (modecnt == 1)
                {
                    btn_gameover.SetActive(false);
                    btn_continue.SetActive(false);
                    pf_fade = Instantiate(Resources.Load<GameObject>("pf_fade"));
                    pf_fade.transform.GetChild(1).gameObject.transform.localScale = 1.5f * Vector3.one;
                    pf_fade.transform.GetChild(1).gameObject.transform.DOScale(0 * Vector3.one, 0.6f).SetEase(Ease.OutSine);
                }
                if (modecnt == 40)
                {
                    reset_score();
                    select_stage();
                    reset_stage();
                    map_make();
                    tutorial_disp();
                    btn_pause.SetActive(true);
                    Destroy(level_bar);
                    fade.SetActive(false);
                }
                if (modecnt == 50)
                {
                    pf_fade.transform.GetChild(1).gameObject.transform.DOScale(1.5f * Vector3.one, 0.6f).SetEase(Ease.OutSine);
                }
                if (modecnt == 90)
                {
                    pf_fade.transform.DOKill();
                    Destroy(pf_fade);
                    data1.mode_next = gamemode.PLAY_LOGO;
                    show_admob();
                }
                break;
            case gamemode.CLEAR:
                obj_act();
                ball_act();

                if (modecnt == 1)
                {
                    clear_time++;
                    score_add(stage_challenge_point);
                    btn_skip.SetActive(false);
                    eff_result = Instantiate(Resources.Load<GameObject>("pf_eff_perfect01"));
                    eff_result.transform.SetParent(root.transform);
                    effect_paper();
                    if (now_score == 9999)
                    {
                        sound1.bgm_stop();
                    }
                }
                if (modecnt == 30)
                {
                    sound1.PlaySound(se_name.GOAL2);
                }
                if (modecnt > 30 && data1.flg_eff_end && now_score < 9999)
                {
                    data1.mode_next = gamemode.STAGE_CHANGE;
                }
                if (modecnt > 180 && data1.flg_eff_end && now_score == 9999)
                {
                    data1.mode_next = gamemode.MISS;
					Destroy(eff_result);
                }
                break;
            case gamemode.STAGE_CHANGE:
                if (modecnt == 1)
                {
                    string pf_name = string.Format("pf_st_change0{0}", 1);
                    pf_stage_change = Instantiate(Resources.Load<GameObject>(pf_name));
                    pf_stage_change.transform.localPosition = new Vector3(0, -1388, 0);
                    pf_stage_change.transform.DOMoveY(0, 0.6f).SetEase(Ease.InSine);
                    root.transform.DOMoveY(1388, 0.6f).SetEase(Ease.InSine);
                    if (pf_tuto != null)
                    {
                        pf_tuto.transform.DOMoveY(1388, 0.6f).SetEase(Ease.InSine);
                    }
                }
                if (modecnt == 36)
                {
                    if (eff_result != null)
                    {
                        Destroy(eff_result);
                    }
                    select_stage();
                    reset_stage();
                    map_make();

                    pf_stage_change.transform.DOMoveY(1388, 0.6f).SetEase(Ease.OutSine);
                    root.transform.DOKill();
                    root.transform.position = new Vector3(0, -1388, 0);
                    root.transform.DOMoveY(0, 0.6f).SetEase(Ease.OutSine);
                    if (sound1.bgm_is_playing() == false && current_stage != 0)
                    {
                        sound1.bgm_play();
                    }
                }
                if (modecnt == 72)
                {
                    pf_stage_change.transform.DOKill();
                    pf_stage_change.transform.DOMoveY(1548, 0.3f);
                }
                if (modecnt == 80)
                {
					Destroy(pf_stage_change);
                    data1.mode_next = gamemode.PLAY;
                    effect1.stage_point(stage_challenge_point, root);
                }
                break;
            case gamemode.SELECT:
                if (modecnt == 1)
                {
                    ball_pause(true);
                    SceneManager.LoadScene("select", LoadSceneMode.Additive);
                }
                break;

            case gamemode.EDIT:
                if (modecnt == 1)
                {
                    canvas1.SetActive(false);
                    data1.stage_data_load(current_stage);
                    SceneManager.LoadScene("edit", LoadSceneMode.Additive);
                }

                if (data1.mode_next != gamemode.NONE)
                {
                    data1.stage_data_save(current_stage);
                    SceneManager.UnloadSceneAsync("edit");
                }
                break;
            case gamemode.MENU:
                if (modecnt == 1)
                {
                    ball_pause(true);
                    SceneManager.LoadScene("menu", LoadSceneMode.Additive);
                }
                break;
        }

        if (data1.mode_next != gamemode.NONE)
        {
            Resources.UnloadUnusedAssets();
            data1.mode_now = data1.mode_next;
            data1.mode_next = gamemode.NONE;
            modecnt = 0;
            ball_pause(false);
        }

    }

    public void skip_stage()
    {
        data1.mode_next = gamemode.STAGE_CHANGE;
        btn_skip.SetActive(false);
        effect1.group_dot_diffusion_menu(btn_skip.transform.localPosition, color_name.MENU_BLACK);
        score_add(50);
        switch (now_level)
        {
            case 0:
            default:
                break;
            case 1:
                clear_time++;
                score_add(1);
                break;
            case 2:
                clear_time += 3;
                score_add(10);
                break;
            case 3:
                clear_time += 3;
                score_add(10);
                break;
            case 4:
                clear_time += 3;
                score_add(10);
                break;
            case 5:
                clear_time += 3;
                score_add(10);
                break;
            case 6:
                clear_time += 3;
                score_add(10);
                break;
        }
    }

    public void setting_stage()
    {
        reset_score();
        reset_stage();
        map_make();
    }


    void reset_stage()
    {
        if (eff_result != null)
        {
			Destroy(eff_result);
        }

        data1.reset_scr_stop();
        del_object_all();
        data1.all_obj_reset();
        ball_kill_all();
        data1.stage_buf_clear();
        data1.stage_data_load(current_stage);
        effect1.reset_all();
        root_block.transform.DOKill();
        root_block.transform.localPosition = new Vector3(-320, 480, 0);
        canvas1.SetActive(true);
        data1.touch_ban = false;
        data1.lost_alot = 0;
        data1.goal_alot = 0;

        effect_pattern1 = UnityEngine.Random.Range(0, 6);
        goal_cnt = 0;
        bg_img_set();
        text_score.text = string.Format("{0}", now_score);
        btn_gameover.SetActive(false);
btn_continue.SetActive(false);

        tutorial_cnt = 0;
        if (current_stage == 0)
        {
            Destroy(pf_tuto);
            pf_tuto = Instantiate(Resources.Load<GameObject>("pf_canvas_tuto"));
        }
        else
        {
            Destroy(pf_tuto);
        }
    }

    void reset_score()
    {
        UnityEngine.Random.InitState(System.DateTime.Now.Second * 1000 + System.DateTime.Now.Millisecond);
        clear_time = 0;
        now_score = 0;
        score_disp = 0;
    }


    void OnApplicationPause(bool pauseStatus)
    {
    }

    public Sprite sprite_data(string name)
    {
        return System.Array.Find(sprite_sheet1, (Sprite sprite) => sprite.name.Equals(name));
    }

    public void touch_reset(int ban_frame)
    {
    }

    public TouchInfo GetTouch()
    {
                if (Input.touchCount > 0)
                {
                    return (TouchInfo)((int)Input.GetTouch(0).phase);
                }
                return TouchInfo.None;
    }

    public Vector3 GetTouchPosition()
    {
                if (Input.touchCount > 0)
                {
                    return Input.GetTouch(0).position;
                }
                return Vector3.zero;
    }

    void touch_input()
    {
        if (data1.touch_ban)
        {
            return;
        }
        foreach (UnityEngine.Touch touch in Input.touches)
        {
            int id = touch.fingerId;

            switch (touch.phase)
            {
                // タッチの瞬間.
                case TouchPhase.Began:
                    {
                        // タッチごとの処理.
                        Vector3 posw = UnityEngine.Camera.main.ScreenToWorldPoint(touch.position);
                        effect1.touch1(new Vector2(posw.x, posw.y), 100);
                        if (posw.x > btn_pause.transform.position.x - 60 && posw.x < btn_pause.transform.position.x + 60 && posw.y > btn_pause.transform.position.y - 60 && posw.y < btn_pause.transform.position.y + 60)
                        {
                            return;
                        }
                        if (posw.y < -data1.camera_height + 120 && aspect_device > 2f)
                        {
                            return;
                        }
                        Vector3 posb = root_block.transform.InverseTransformPoint(posw);
                        current_mpos = block_pos(posb);
                        touch_map_process();
                    }
                    break;

                case TouchPhase.Moved:
                case TouchPhase.Stationary:
                    //作らない
                    break;

                case TouchPhase.Ended:
                case TouchPhase.Canceled:
                    break;
            }
        }
    }

    public Vector2 block_pos(Vector2 posw)
    {
        int mx;
        int my;
        if (posw.x > 0)
        {
            mx = (int)((posw.x + 80) / 160);
        }
        else
        {
            mx = (int)((posw.x - 80) / 160);
        }
        if (posw.y > 0)
        {
            my = (int)((posw.y + 80) / 160);
        }
        else
        {
            my = (int)((posw.y - 80) / 160);
        }
        float diffx = posw.x - mx * 160;
        float diffy = posw.y - my * 160;

        int xout = mx * 2;
        int yout = my * 2;
        if (diffx + diffy > 80)
        {
            xout += 1;
            yout += 1;
        }
        if (diffx + diffy < -80)
        {
            xout -= 1;
            yout -= 1;
        }

        if (diffx - diffy > 80)
        {
            xout += 1;
            yout -= 1;
        }
        if (diffx - diffy < -80)
        {
            xout -= 1;
            yout += 1;
        }

        return new Vector2(xout, -yout);


    }

    public Vector2 rootblock_pos(Vector2 posb)
    {
        return new Vector2(posb.x * 80, posb.y * -80);
    }

    void map_make()
    {
        for (int yy = 0; yy < 40; yy++)
        {
            for (int xx = 0; xx < 9; xx++)
            {
                data1.map_collision[yy, xx] = 0;
            }
        }

        tile_col_num = 5 + (int)UnityEngine.Random.Range(0, 6);

        for (int yy = 0; yy < 40; yy++)
        {
            for (int xx = 0; xx < 9; xx++)
            {
                if (data1.objparam((obj_type)data1.stage_buf[yy, xx]).tile)
                {
                    set_object(obj_type.TILE, new Vector2(xx, yy), Vector2.zero);
                }
            }
        }


        for (int yy = 0; yy < 40; yy++)
        {
            for (int xx = 0; xx < 9; xx++)
            {
                switch ((obj_type)data1.stage_buf[yy, xx])
                {
                    case obj_type.NONE:
                    case obj_type.TILE:
                        break;
                    case obj_type.DOT_T3_YELLOW:
                        set_object(obj_type.DOT_YELLOW, new Vector2(xx, yy), new Vector2(0, 52));
                        set_object(obj_type.DOT_YELLOW, new Vector2(xx, yy), new Vector2(0, 0));
                        set_object(obj_type.DOT_YELLOW, new Vector2(xx, yy), new Vector2(0, -52));
                        break;
                    case obj_type.DOT_T3_BLUE:
                        set_object(obj_type.DOT_BLUE, new Vector2(xx, yy), new Vector2(0, 52));
                        set_object(obj_type.DOT_BLUE, new Vector2(xx, yy), new Vector2(0, 0));
                        set_object(obj_type.DOT_BLUE, new Vector2(xx, yy), new Vector2(0, -52));
                        break;
                    case obj_type.DOT_T3_RED:
                        set_object(obj_type.DOT_RED, new Vector2(xx, yy), new Vector2(0, 52));
                        set_object(obj_type.DOT_RED, new Vector2(xx, yy), new Vector2(0, 0));
                        set_object(obj_type.DOT_RED, new Vector2(xx, yy), new Vector2(0, -52));
                        break;
                    case obj_type.SCR_AIR:
                        data1.set_scr_stop(rootblock_pos(new Vector2(xx, yy)).y);
                        break;
                    case obj_type.SCR_FIX:
                        data1.set_scr_stop(rootblock_pos(new Vector2(xx, yy)).y);
                        data1.stage_buf[yy, xx] = 2;
                        set_object((obj_type)data1.stage_buf[yy, xx], new Vector2(xx, yy), Vector2.zero);
                        break;
                    case obj_type.SCR_WHITE:
                        data1.set_scr_stop(rootblock_pos(new Vector2(xx, yy)).y);
                        data1.stage_buf[yy, xx] = 3;
                        set_object((obj_type)data1.stage_buf[yy, xx], new Vector2(xx, yy), Vector2.zero);
                        break;

                    default:
                        set_object((obj_type)data1.stage_buf[yy, xx], new Vector2(xx, yy), Vector2.zero);
                        break;
                }
            }
        }
    }

    GameObject set_object(obj_type type, Vector2 mpos, Vector2 diff)
    {
        Vector3 mini_scale = 0.667f * Vector3.one;

        Color col = Color.white;
        int n=-1;


        switch (type)
        {
            case obj_type.TILE:
                col = Color.white;
                n = object_form(type, "pf_tile", mpos, diff, Vector3.one);
                break;

            case obj_type.WHITE:
                data1.map_collision[(int)mpos.y, (int)mpos.x]++;
                n = object_form(type, "pf_white", mpos, diff, Vector3.one);
                objs[n].GetComponent<whiteblock_script>().num = n;
                break;
            case obj_type.FIX:
                data1.map_collision[(int)mpos.y, (int)mpos.x]++;
                n = object_form(type, "pf_fix_b", mpos, diff, Vector3.one);
                break;
            case obj_type.FIX_LOWBOUND:
                data1.map_collision[(int)mpos.y, (int)mpos.x]++;
                n = object_form(type, "pf_fix_lowbound", mpos, diff, Vector3.one);
                break;
            case obj_type.BUMPER_L:
                data1.map_collision[(int)mpos.y, (int)mpos.x]++;
                n = object_form(type, "pf_bumper_l", mpos, diff, Vector3.one);
                break;
            case obj_type.BUMPER_R:
                data1.map_collision[(int)mpos.y, (int)mpos.x]++;
                n = object_form(type, "pf_bumper_r", mpos, diff, new Vector3(-1, 1, 1));
                break;
            case obj_type.BAG_BALL_Y:
            case obj_type.BAG_BALL_Y_AIR:
                data1.map_collision[(int)mpos.y, (int)mpos.x]++;
                n = object_form(type, "pf_bag_yellow", mpos, diff, Vector3.one);
                objs[n].GetComponent<moving_obj_script>().num = n;
                break;
            case obj_type.BAG_BALL_R:
            case obj_type.BAG_BALL_R_AIR:
                data1.map_collision[(int)mpos.y, (int)mpos.x]++;
                n = object_form(type, "pf_bag_red", mpos, diff, Vector3.one);
                objs[n].GetComponent<moving_obj_script>().num = n;
                break;
            case obj_type.BAG_BALL_B:
            case obj_type.BAG_BALL_B_AIR:
                data1.map_collision[(int)mpos.y, (int)mpos.x]++;
                n = object_form(type, "pf_bag_blue", mpos, diff, Vector3.one);
                objs[n].GetComponent<moving_obj_script>().num = n;
                break;
            case obj_type.TREASURE:
            case obj_type.TREASURE_AIR:
                data1.map_collision[(int)mpos.y, (int)mpos.x]++;
                n = object_form(type, "pf_treasure_bag", mpos, diff, 1.2f * Vector3.one);
                objs[n].GetComponent<moving_obj_script>().num = n;
                break;
            case obj_type.DOT_YELLOW:
            case obj_type.DOT_YELLOW_AIR:
                data1.map_collision[(int)mpos.y, (int)mpos.x]++;
                n = object_form(type, "pf_dot_y", mpos, diff, mini_scale);
                objs[n].GetComponent<dot_script>().num = n;
                break;
            case obj_type.DOT_BLUE:
            case obj_type.DOT_BLUE_AIR:
                data1.map_collision[(int)mpos.y, (int)mpos.x]++;
                n = object_form(type, "pf_dot_b", mpos, diff, mini_scale);
                objs[n].GetComponent<dot_script>().num = n;
                break;
            case obj_type.DOT_RED:
            case obj_type.DOT_RED_AIR:
                data1.map_collision[(int)mpos.y, (int)mpos.x]++;
                n = object_form(type, "pf_dot_r", mpos, diff, mini_scale);
                objs[n].GetComponent<dot_script>().num = n;
                break;
            case obj_type.START_YELLOW_AIR:
            case obj_type.START_BLUE_AIR:
            case obj_type.START_RED_AIR:
            case obj_type.START_YELLOW:
            case obj_type.START_BLUE:
            case obj_type.START_RED:
                n = object_form(type, "pf_start", mpos, diff, mini_scale);
                break;
            case obj_type.COOKIE_R:
                n = object_form(type, "pf_cookie_r", mpos, diff, Vector3.one);
                break;
            case obj_type.COOKIE_MOON:
                n = object_form(type, "pf_moon", mpos, diff, Vector3.one);
                break;
            case obj_type.COOKIE_PIPE:
                n = object_form(type, "pf_pipe", mpos, diff, Vector3.one);
                break;
            case obj_type.GOAL1:
            case obj_type.GOAL1YOKO:
            case obj_type.GOAL1TATE:
                data1.goal_pos = rootblock_pos(mpos);
                data1.goal_disp = rootblock_pos(mpos);
                n = object_form(type, "pf_cup1", mpos, diff, 0.8f * Vector3.one);
                objs[n].GetComponent<moving_obj_script>().num = n;
                break;
            case obj_type.GOAL2:
            case obj_type.GOAL2YOKO:
            case obj_type.GOAL2TATE:
                data1.goal_pos = rootblock_pos(mpos);
                data1.goal_disp = rootblock_pos(mpos);
                n = object_form(type, "pf_cup2", mpos, diff, 0.9f * Vector3.one);
                objs[n].GetComponent<moving_obj_script>().num = n;
                break;
            case obj_type.GOAL3:
            case obj_type.GOAL3YOKO:
            case obj_type.GOAL3TATE:
                data1.goal_pos = rootblock_pos(mpos);
                data1.goal_disp = rootblock_pos(mpos);
                n = object_form(type, "pf_cup3", mpos, diff, 1f * Vector3.one);
                objs[n].GetComponent<moving_obj_script>().num = n;
                break;
            case obj_type.GOAL4:
            case obj_type.GOAL4YOKO:
            case obj_type.GOAL4TATE:
                data1.goal_pos = rootblock_pos(mpos);
                data1.goal_disp = rootblock_pos(mpos);
                n = object_form(type, "pf_cup4", mpos, diff, 1f * Vector3.one);
                objs[n].GetComponent<moving_obj_script>().num = n;
                break;
            case obj_type.GOAL5:
                data1.goal_pos = rootblock_pos(mpos);
                data1.goal_disp = rootblock_pos(mpos);
                n = object_form(type, "pf_cup5a", mpos, diff, 1f * Vector3.one);
                objs[n].GetComponent<moving_obj_script>().num = n;
                break;
            case obj_type.GOAL5YOKO:
                data1.goal_pos = rootblock_pos(mpos);
                data1.goal_disp = rootblock_pos(mpos);
                n = object_form(type, "pf_cup5b", mpos, diff, 1f * Vector3.one);
                objs[n].GetComponent<moving_obj_script>().num = n;
                break;
            case obj_type.GOAL5ROUND:
                data1.goal_pos = rootblock_pos(mpos);
                data1.goal_disp = rootblock_pos(mpos);
                n = object_form(type, "pf_cup5c", mpos, diff + new Vector2(96, 0), 1f * Vector3.one);
                objs[n].GetComponent<moving_obj_script>().num = n;
                break;
            case obj_type.GOAL6:
            case obj_type.GOAL6YOKO:
            case obj_type.GOAL6TATE:
                data1.goal_pos = rootblock_pos(mpos);
                data1.goal_disp = rootblock_pos(mpos);
                n = object_form(type, "pf_cup6", mpos, diff, 1.2f * Vector3.one);
                objs[n].GetComponent<moving_obj_script>().num = n;
                break;
            case obj_type.GOAL7:
            case obj_type.GOAL7YOKO:
            case obj_type.GOAL7TATE:
                data1.goal_pos = rootblock_pos(mpos);
                data1.goal_disp = rootblock_pos(mpos);
                n = object_form(type, "pf_cup7", mpos, diff, 1f * Vector3.one);
                objs[n].GetComponent<moving_obj_script>().num = n;
                break;
            case obj_type.GOAL8:
            case obj_type.GOAL8YOKO:
            case obj_type.GOAL8TATE:
                data1.goal_pos = rootblock_pos(mpos);
                data1.goal_disp = rootblock_pos(mpos);
                n = object_form(type, "pf_cup8", mpos, diff, 1.3f * Vector3.one);
                objs[n].GetComponent<moving_obj_script>().num = n;
                break;
            case obj_type.GOAL9:
            case obj_type.GOAL9YOKO:
            case obj_type.GOAL9TATE:
                data1.goal_pos = rootblock_pos(mpos);
                data1.goal_disp = rootblock_pos(mpos);
                n = object_form(type, "pf_cup9", mpos, diff, 1.05f * Vector3.one);
                objs[n].GetComponent<moving_obj_script>().num = n;
                break;
            case obj_type.GOAL10:
                data1.goal_pos = rootblock_pos(mpos);
                data1.goal_disp = rootblock_pos(mpos);
                n = object_form(type, "pf_cup10a", mpos, diff, 1.1f * Vector3.one);
                objs[n].GetComponent<moving_obj_script>().num = n;
                break;
            case obj_type.GOAL10YOKO:
                data1.goal_pos = rootblock_pos(mpos);
                data1.goal_disp = rootblock_pos(mpos);
                n = object_form(type, "pf_cup10b", mpos, diff, 1.1f * Vector3.one);
                objs[n].GetComponent<moving_obj_script>().num = n;
                break;
            case obj_type.GOAL10TATE:
                data1.goal_pos = rootblock_pos(mpos);
                data1.goal_disp = rootblock_pos(mpos);
                n = object_form(type, "pf_cup10c", mpos, diff, 1.1f * Vector3.one);
                objs[n].GetComponent<moving_obj_script>().num = n;
                break;
            case obj_type.GOAL10SUGAR1:
                data1.goal_pos = rootblock_pos(mpos);
                data1.goal_disp = rootblock_pos(mpos);
                n = object_form(type, "pf_cup10d", mpos, diff, 1.1f * Vector3.one);
                objs[n].GetComponent<moving_obj_script>().num = n;
                break;
            case obj_type.GOAL10SUGAR2:
                data1.goal_pos = rootblock_pos(mpos);
                data1.goal_disp = rootblock_pos(mpos);
                n = object_form(type, "pf_cup10e", mpos, diff, 1.1f * Vector3.one);
                objs[n].GetComponent<moving_obj_script>().num = n;
                break;
            case obj_type.GOAL11:
            case obj_type.GOAL11YOKO:
            case obj_type.GOAL11TATE:
                data1.goal_pos = rootblock_pos(mpos);
                data1.goal_disp = rootblock_pos(mpos);
                n = object_form(type, "pf_cup11", mpos, diff, 1f * Vector3.one);
                objs[n].GetComponent<moving_obj_script>().num = n;
                break;
            case obj_type.GOAL2MUD1:
            case obj_type.GOAL2MUD2:
                data1.goal_pos = rootblock_pos(mpos);
                data1.goal_disp = rootblock_pos(mpos);
                n = object_form(type, "pf_cup2b", mpos, diff, 0.9f * Vector3.one);
                objs[n].GetComponent<moving_obj_script>().num = n;
                break;
            case obj_type.GOAL2MUD3:
                data1.goal_pos = rootblock_pos(mpos);
                data1.goal_disp = rootblock_pos(mpos);
                n = object_form(type, "pf_cup2c", mpos, diff, 0.9f * Vector3.one);
                objs[n].GetComponent<moving_obj_script>().num = n;
                break;
            case obj_type.GOAL12:
                data1.goal_pos = rootblock_pos(mpos);
                data1.goal_disp = rootblock_pos(mpos);
                n = object_form(type, "pf_cup12a", mpos, diff, 0.85f * Vector3.one);
                objs[n].GetComponent<moving_obj_script>().num = n;
                break;
            case obj_type.GOAL12YOKO:
                data1.goal_pos = rootblock_pos(mpos);
                data1.goal_disp = rootblock_pos(mpos);
                n = object_form(type, "pf_cup12b", mpos, diff, 0.85f * Vector3.one);
                objs[n].GetComponent<moving_obj_script>().num = n;
                break;
            case obj_type.GOAL12ROUND:
                data1.goal_pos = rootblock_pos(mpos);
                data1.goal_disp = rootblock_pos(mpos);
                n = object_form(type, "pf_cup12c", mpos, diff, 0.85f * Vector3.one);
                objs[n].GetComponent<moving_obj_script>().num = n;
                break;
            case obj_type.GOAL13:
            case obj_type.GOAL13YOKO:
            case obj_type.GOAL13TATE:
                data1.goal_pos = rootblock_pos(mpos);
                data1.goal_disp = rootblock_pos(mpos);
                n = object_form(type, "pf_cup13", mpos, diff, 1f * Vector3.one);
                objs[n].GetComponent<moving_obj_script>().num = n;
                break;
            case obj_type.POLE:
            case obj_type.POLE_AIR:
                n = object_form(type, "pf_pole", mpos, diff, 0.667f * Vector3.one);
                break;
        }

        if (n != -1)
        {
            return objs[n];
        }
        Debug.Log("obj生成できず");
        return null;
    }

    int object_form(obj_type type, string pf_name, Vector2 mpos, Vector2 diff, Vector3 sc)
    {
        for (int i = 0; i < 300; i++)
        {
            if (data1.objdata[i].type == obj_type.NONE)
            {
                data1.objdata[i].type = type;
                data1.objdata[i].mx = (int)mpos.x;
                data1.objdata[i].my = (int)mpos.y;
                data1.objdata[i].cnt = 0;
                data1.objdata[i].mark_arrow = false;
                Vector2 posb = rootblock_pos(mpos);
                objs[i] = Instantiate(Resources.Load<GameObject>(pf_name));
                objs[i].transform.SetParent(root_block.transform);
                objs[i].transform.localPosition = new Vector3(posb.x + diff.x, posb.y + diff.y, mpos.y * 80);
                objs[i].transform.localScale = sc;
                return i;
            }
        }
        return -1;
    }

    void del_object_all()
    {
        for (int i = 0; i < 300; i++)
        {
            data1.objdata[i].type = obj_type.NONE;
            Destroy(objs[i]);
        }
    }

    void del_object(int n)
    {
        data1.objdata[n].type = obj_type.NONE;
        Destroy(objs[n]);
    }

    public void del_block(int n)
    {
        data1.map_collision[data1.objdata[n].my, data1.objdata[n].mx]--;
        del_object(n);
    }

    public void get_dot(int n, color_name pri_color)
    {
        if (data1.objdata[n].type == obj_type.NONE)
        {
            return;
        }
        switch (effect_pattern1)
        {
            case 0:
                effect1.group_circle_random(objs[n].transform.localPosition, root_block);
                break;
            case 1:
                effect1.group_circle_ripple(objs[n].transform.localPosition, root_block, pri_color);
                break;
            case 2:
                effect1.group_circle_wave(objs[n].transform.localPosition, root_block);
                break;
            case 3:
                effect1.group_geo_diffusion(objs[n].transform.localPosition, root_block);
                break;
            case 4:
                effect1.group_dot_diffusion(objs[n].transform.localPosition, root_block, pri_color);
                break;
            case 5:
                effect1.group_arc(objs[n].transform.localPosition, root_block);
                break;
        }
        data1.map_collision[data1.objdata[n].my, data1.objdata[n].mx]--;
        del_object(n);
        dot_combo_add();
        sound1.PlaySound(se_name.DOTGET, 0.9f + dot_combo_num * 0.1f);
        score_add(1);
    }

    public void get_treasure(int n)
    {
        if (data1.objdata[n].type == obj_type.NONE)
        {
            return;
        }
        effect1.treasure_up(objs[n].transform.localPosition, root_block);
        effect1.bag_break(objs[n].transform.localPosition, root_block);
        data1.map_collision[data1.objdata[n].my, data1.objdata[n].mx]--;
        del_object(n);
        sound1.PlaySound(se_name.BAGBREAK, 2f);
        score_add(1);
    }

    public void get_glass_ball(int n, string pf_name)
    {
        if (data1.objdata[n].type == obj_type.NONE)
        {
            return;
        }
        ball_generate((Vector2)objs[n].transform.localPosition + new Vector2(1, 0), pf_name);
        effect1.bag_break(objs[n].transform.localPosition, root_block);
        data1.map_collision[data1.objdata[n].my, data1.objdata[n].mx]--;
        del_object(n);
        sound1.PlaySound(se_name.BAGBREAK, 1f);
        score_add(1);
    }

    void touch_map_process()
    {
        if (current_stage == 0)
        {
            if (tutorial_cnt >= TUTORIAL_END) { return; }
            if (tutorial_pos[tutorial_cnt] != current_mpos) { return; }
            tutorial_cnt++;
            tutorial_disp();
        }

        if (current_mpos.y < 0 || current_mpos.y >= 40)
        {
            return;
        }

        for (int i = 0; i < 300; i++)
        {
            if (data1.objdata[i].mx != current_mpos.x)
            {
                continue;
            }
            if (data1.objdata[i].my != current_mpos.y)
            {
                continue;
            }


            if (data1.objdata[i].type == obj_type.TILE && data1.map_collision[(int)current_mpos.y, (int)current_mpos.x] == 0)
            {
                set_object(obj_type.WHITE, current_mpos, Vector2.zero).GetComponent<whiteblock_script>().set_appear();
                sound1.PlaySound_one(se_name.BLOCKON, 2);
                return;
            }
            if (data1.objdata[i].type == obj_type.WHITE)
            {
                if (data1.objdata[i].cnt < 20)
                {
                    return;
                }
                data1.map_collision[(int)current_mpos.y, (int)current_mpos.x]--;
                del_object(i);
                sound1.PlaySound_one(se_name.BLOCKOFF, 2);
                effect1.cookie_off(rootblock_pos(current_mpos), root_block);
                return;
            }
            if (data1.objdata[i].type == obj_type.BUMPER_L && !cookie_exist((int)current_mpos.x - 1, (int)current_mpos.y - 1))
            {
                sound1.PlaySound_one(se_name.HIT_BUMPER);
                objs[i].GetComponent<bumper_script>().touch_this_bumper();
                return;
            }
            if (data1.objdata[i].type == obj_type.BUMPER_R && !cookie_exist((int)current_mpos.x + 1, (int)current_mpos.y - 1))
            {
                sound1.PlaySound_one(se_name.HIT_BUMPER);
                objs[i].GetComponent<bumper_script>().touch_this_bumper();
                return;
            }
        }
        return;
    }

    int touch_obj_number()
    {
        for (int i = 0; i < 300; i++)
        {
            if (data1.objdata[i].mx != current_mpos.x)
            {
                continue;
            }
            if (data1.objdata[i].my != current_mpos.y)
            {
                continue;
            }
            return i;
        }
        return -1; //ハズレ
    }

    bool cookie_exist(int mx, int my)
    {
        for (int i = 0; i < 300; i++)
        {
            if (data1.objdata[i].mx != mx)
            {
                continue;
            }
            if (data1.objdata[i].my != my)
            {
                continue;
            }
            if (data1.objdata[i].type == obj_type.WHITE)
            {
                return true;
            }
        }
        return false;
    }

    void tutorial_disp()
    {
        if (current_stage == 0)
        {
            switch (now_level)
            {
                case 0:
                    btn_skip.SetActive(false);
                    break;
                case 1:
                    btn_skip.SetActive(true);
                    btn_skip.GetComponent<Image>().sprite = sprite_data("btn_skip");
                    break;
                default:
                    btn_skip.SetActive(true);
                    btn_skip.GetComponent<Image>().sprite = sprite_data("btn_skip3");
                    break;
            }

            effect1.effect_reset_type(eff_type.FINGER);
            if (tutorial_cnt < TUTORIAL_END)
            {
                Vector2 tutopos = tutorial_pos[tutorial_cnt];
                effect1.finger(rootblock_pos(tutopos), root_block);
            }
        }
        else
        {
            btn_skip.SetActive(false);
        }

    }

    void obj_act()
    {
        for (int i = 0; i < 300; i++)
        {
            switch (data1.objdata[i].type)
            {
                case obj_type.BUMPER_L:
                    break;
                case obj_type.BUMPER_R:
                    break;
                case obj_type.DOT_T3_YELLOW:
                    break;
                case obj_type.DOT_T3_BLUE:
                    break;
                case obj_type.DOT_T3_RED:
                    break;
                case obj_type.SCR_AIR:
                    break;
                case obj_type.SCR_FIX:
                    break;
                case obj_type.SCR_WHITE:
                    break;
                case obj_type.NONE:
                case obj_type.TILE:
                    break;
                case obj_type.FIX:
                case obj_type.WHITE:
                case obj_type.FIX_LOWBOUND:
                    data1.objdata[i].cnt += 1;
                    break;
                case obj_type.DOT_YELLOW:
                case obj_type.DOT_BLUE:
                case obj_type.DOT_RED:
                case obj_type.DOT_YELLOW_AIR:
                case obj_type.DOT_BLUE_AIR:
                case obj_type.DOT_RED_AIR:
                    data1.objdata[i].cnt += 1;
                    objs[i].transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 30 * Mathf.Sin(0.05f * data1.objdata[i].cnt)));
                    break;
                case obj_type.START_YELLOW_AIR:
                case obj_type.START_YELLOW:
                    data1.objdata[i].cnt += 1;
                    if (data1.objdata[i].cnt == 1)
                    {
                        effect1.circle_appear(objs[i].transform.localPosition + new Vector3(2, -40, 0), root_block, color_name.BALL_YELLOW);
                        ball_generate((Vector2)objs[i].transform.localPosition + new Vector2(2, -40), "pf_ball_yellow");
                    }
                    break;
                case obj_type.START_BLUE_AIR:
                case obj_type.START_BLUE:
                    data1.objdata[i].cnt += 1;
                    if (data1.objdata[i].cnt == 1)
                    {
                        effect1.circle_appear(objs[i].transform.localPosition + new Vector3(2, -40, 0), root_block, color_name.BALL_BLUE);
                        ball_generate((Vector2)objs[i].transform.localPosition + new Vector2(2, -40), "pf_ball_blue");
                    }
                    break;
                case obj_type.START_RED_AIR:
                case obj_type.START_RED:
                    data1.objdata[i].cnt += 1;
                    if (data1.objdata[i].cnt == 1)
                    {
                        effect1.circle_appear(objs[i].transform.localPosition + new Vector3(2, -40, 0), root_block, color_name.BALL_RED);
                        ball_generate((Vector2)objs[i].transform.localPosition + new Vector2(2, -40), "pf_ball_red");
                    }
                    break;
                case obj_type.BAG_BALL_Y:
                case obj_type.BAG_BALL_Y_AIR:
                case obj_type.BAG_BALL_B:
                case obj_type.BAG_BALL_B_AIR:
                case obj_type.BAG_BALL_R:
                case obj_type.BAG_BALL_R_AIR:
                    data1.objdata[i].cnt += 1;
                    Vector2 posg = rootblock_pos(new Vector3(data1.objdata[i].mx, data1.objdata[i].my, 0));
                    objs[i].transform.localPosition = new Vector3(posg.x + 15 * Mathf.Sin(data1.objdata[i].cnt * Mathf.PI / 180), posg.y, data1.objdata[i].my * 80);
                    break;
                case obj_type.TREASURE:
                case obj_type.TREASURE_AIR:
                    data1.objdata[i].cnt += 1;
                    Vector2 posg2 = rootblock_pos(new Vector3(data1.objdata[i].mx, data1.objdata[i].my, 0));
                    objs[i].transform.localPosition = new Vector3(posg2.x + 40 * Mathf.Sin(1.5f * data1.objdata[i].cnt * Mathf.PI / 180), posg2.y, data1.objdata[i].my * 80);
                    break;
                case obj_type.COOKIE_R:
                    data1.objdata[i].cnt += 1;
                    objs[i].transform.GetChild(0).gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, data1.objdata[i].cnt * 0.3f));
                    objs[i].transform.GetChild(1).gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, data1.objdata[i].cnt * 0.3f));
                    break;
                case obj_type.COOKIE_MOON:
                    data1.objdata[i].cnt += 1;
                    objs[i].transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 40 * Mathf.Sin(0.8f * data1.objdata[i].cnt * Mathf.PI / 180)));
                    break;
                case obj_type.COOKIE_PIPE:
                    data1.objdata[i].cnt += 1;
                    objs[i].transform.localRotation = Quaternion.Euler(new Vector3(0, 0, data1.objdata[i].cnt * 0.5f));
                    break;
                case obj_type.GOAL1:
                case obj_type.GOAL2:
                case obj_type.GOAL3:
                case obj_type.GOAL4:
                case obj_type.GOAL5:
                case obj_type.GOAL6:
                case obj_type.GOAL7:
                case obj_type.GOAL8:
                case obj_type.GOAL9:
                case obj_type.GOAL10:
                case obj_type.GOAL10SUGAR1:
                case obj_type.GOAL11:
                case obj_type.GOAL2MUD1:
                case obj_type.GOAL2MUD3:
                case obj_type.GOAL12:
                case obj_type.GOAL13:
                    data1.objdata[i].cnt += 1;
                    Vector2 posg3 = rootblock_pos(new Vector3(data1.objdata[i].mx, data1.objdata[i].my, 0));
                    objs[i].GetComponent<moving_obj_script>().speed = new Vector3(0, 0, 0);
                    if (current_stage != 0)
                    {
                        if (objs[i].transform.position.y > -440 && data1.objdata[i].mark_arrow == false)
                        {
                            goal_arrow_disp(i);
                        }
                    }
                    break;
                case obj_type.GOAL1YOKO:
                case obj_type.GOAL2YOKO:
                case obj_type.GOAL3YOKO:
                case obj_type.GOAL4YOKO:
                case obj_type.GOAL5YOKO:
                case obj_type.GOAL7YOKO:
                case obj_type.GOAL8YOKO:
                case obj_type.GOAL10YOKO:
                case obj_type.GOAL11YOKO:
                case obj_type.GOAL2MUD2:
                case obj_type.GOAL12YOKO:
                case obj_type.GOAL13YOKO:
                    data1.objdata[i].cnt += 1;
                    Vector2 posg4 = rootblock_pos(new Vector3(data1.objdata[i].mx, data1.objdata[i].my, 0));
                    Vector3 postemp = new Vector3(posg4.x + 160 * Mathf.Sin(0.75f * data1.objdata[i].cnt * Mathf.PI / 180), posg4.y, data1.objdata[i].my * 80);
                    Vector3 speedtemp = postemp - objs[i].transform.localPosition;
                    objs[i].GetComponent<moving_obj_script>().speed = speedtemp;
                    objs[i].transform.localPosition = postemp;
                    data1.goal_disp = objs[i].transform.localPosition;
                    goal_arrow_disp(i);
                    break;
                case obj_type.GOAL6YOKO:
                case obj_type.GOAL9YOKO:
                case obj_type.GOAL10SUGAR2:
                    data1.objdata[i].cnt += 1;
                    Vector2 posg5 = rootblock_pos(new Vector3(data1.objdata[i].mx, data1.objdata[i].my, 0));
                    Vector3 postemp2 = new Vector3(posg5.x + 160 * Mathf.Sin(0.55f * data1.objdata[i].cnt * Mathf.PI / 180), posg5.y, data1.objdata[i].my * 80);
                    Vector3 speedtemp2 = postemp2 - objs[i].transform.localPosition;
                    objs[i].GetComponent<moving_obj_script>().speed = speedtemp2;
                    objs[i].transform.localPosition = postemp2;
                    data1.goal_disp = objs[i].transform.localPosition;
                    goal_arrow_disp(i);
                    break;
                case obj_type.GOAL5ROUND:
                    data1.objdata[i].cnt += 1;
                    Vector2 posg6 = rootblock_pos(new Vector3(data1.objdata[i].mx, data1.objdata[i].my, 0));
                    Vector3 postemp3 = new Vector3(posg6.x + 96 * Mathf.Cos(1.0f * data1.objdata[i].cnt * Mathf.PI / 180), posg6.y + 96 * Mathf.Sin(1.0f * data1.objdata[i].cnt * Mathf.PI / 180), data1.objdata[i].my * 80);
                    Vector3 speedtemp3 = postemp3 - objs[i].transform.localPosition;
                    objs[i].GetComponent<moving_obj_script>().speed = speedtemp3;
                    objs[i].transform.localPosition = postemp3;
                    data1.goal_disp = objs[i].transform.localPosition;
                    goal_arrow_disp(i);
                    break;
                case obj_type.GOAL12ROUND:
                    data1.objdata[i].cnt += 1;
                    Vector2 posg7 = rootblock_pos(new Vector3(data1.objdata[i].mx, data1.objdata[i].my, 0));
                    Vector3 postemp4 = new Vector3(posg7.x + 60 * Mathf.Cos(1.0f * data1.objdata[i].cnt * Mathf.PI / 180), posg7.y + 60 * Mathf.Sin(1.0f * data1.objdata[i].cnt * Mathf.PI / 180), data1.objdata[i].my * 80);
                    Vector3 speedtemp4 = postemp4 - objs[i].transform.localPosition;
                    objs[i].GetComponent<moving_obj_script>().speed = speedtemp4;
                    objs[i].transform.localPosition = postemp4;
                    data1.goal_disp = objs[i].transform.localPosition;
                    goal_arrow_disp(i);
                    break;
                case obj_type.GOAL1TATE:
                case obj_type.GOAL2TATE:
                case obj_type.GOAL3TATE:
                case obj_type.GOAL4TATE:
                case obj_type.GOAL7TATE:
                case obj_type.GOAL8TATE:
                case obj_type.GOAL9TATE:
                case obj_type.GOAL10TATE:
                case obj_type.GOAL11TATE:
                case obj_type.GOAL13TATE:
                    data1.objdata[i].cnt += 1;
                    Vector2 posg8 = rootblock_pos(new Vector3(data1.objdata[i].mx, data1.objdata[i].my, 0));
                    Vector3 postemp5 = new Vector3(posg8.x, posg8.y + 100 * Mathf.Sin(0.8f * data1.objdata[i].cnt * Mathf.PI / 180), data1.objdata[i].my * 80);
                    Vector3 speedtemp5 = postemp5 - objs[i].transform.localPosition;
                    objs[i].GetComponent<moving_obj_script>().speed = speedtemp5;
                    objs[i].transform.localPosition = postemp5;
                    data1.goal_disp = objs[i].transform.localPosition;
                    goal_arrow_disp(i);
                    break;
                case obj_type.GOAL6TATE:
                    data1.objdata[i].cnt += 1;
                    Vector2 posg9 = rootblock_pos(new Vector3(data1.objdata[i].mx, data1.objdata[i].my, 0));
                    Vector3 postemp6 = new Vector3(posg9.x, posg9.y + 10 * Mathf.Sin(0.8f * data1.objdata[i].cnt * Mathf.PI / 180), data1.objdata[i].my * 80);
                    Vector3 speedtemp6 = postemp6 - objs[i].transform.localPosition;
                    objs[i].GetComponent<moving_obj_script>().speed = speedtemp6;
                    objs[i].transform.localPosition = postemp6;
                    data1.goal_disp = objs[i].transform.localPosition;
                    goal_arrow_disp(i);
                    break;
                case obj_type.POLE:
                case obj_type.POLE_AIR:
                    data1.objdata[i].cnt += 1;
                    Vector2 posg10 = rootblock_pos(new Vector3(data1.objdata[i].mx, data1.objdata[i].my, 0));
                    objs[i].transform.localPosition = new Vector3(posg10.x + 112 * Mathf.Sin(1.2f * data1.objdata[i].cnt * Mathf.PI / 180), posg10.y, data1.objdata[i].my * 80);
                    break;
            }
        }
    }

    void goal_arrow_disp(int i)
    {
        if (objs[i].transform.position.y > -440 && data1.objdata[i].mark_arrow == false)
        {
            data1.objdata[i].mark_arrow = true;
            GameObject tempar0 = objs[i].transform.GetChild(0).gameObject;
            tempar0.SetActive(true);
            tempar0.transform.DOLocalMoveY(tempar0.transform.localPosition.y - 30, 0.5f).SetLoops(-1).SetEase(Ease.OutCubic);
            tempar0.GetComponent<SpriteRenderer>().DOFade(0f, 1f).SetDelay(5);
            if (data1.objdata[i].type == obj_type.GOAL11 || data1.objdata[i].type == obj_type.GOAL11YOKO || data1.objdata[i].type == obj_type.GOAL11TATE)
            {
                GameObject tempar1 = objs[i].transform.GetChild(1).gameObject;
                tempar1.SetActive(true);
                tempar1.transform.DOLocalMoveY(tempar1.transform.localPosition.y - 30, 0.5f).SetLoops(-1).SetEase(Ease.OutCubic);
                tempar1.GetComponent<SpriteRenderer>().DOFade(0f, 1f).SetDelay(5);
            }
        }
    }

    void ball_generate(Vector2 pos, string pf_name)
    {
        for (int i = 0; i < 10; i++)
        {
            if (ball[i] == null)
            {
                ball[i] = Instantiate(Resources.Load<GameObject>(pf_name));
                ball[i].transform.SetParent(root_block.transform);
                ball[i].transform.localPosition = pos;

                ball[i].GetComponent<ball_script>().my_pf_name = pf_name;
                ball_light[i] = Instantiate(Resources.Load<GameObject>("pf_ball_light"));
                ball_light[i].transform.SetParent(root_block.transform);
                ball_light[i].transform.localPosition = ball[i].transform.localPosition + new Vector3(0, 0, -1);
                return;
            }
        }
        return;
    }

    void ball_pause(bool pause_on)
    {
        for (int i = 0; i < 10; i++)
        {
            if (ball[i] != null)
            {
                if (pause_on)
                {
                    ball[i].GetComponent<Rigidbody2D>().Pause(ball[i]);
                }
                else
                {
                    ball[i].GetComponent<Rigidbody2D>().Resume(ball[i]);
                }
            }
        }
        return;
    }

    void ball_kill_all()
    {
        for (int i = 0; i < 10; i++)
        {
            if (ball[i] != null)
            {
                Destroy(ball[i]);
                Destroy(ball_light[i]);
            }
        }
    }

    void ball_kill(int n)
    {
        Destroy(ball[n]);
        Destroy(ball_light[n]);
    }

    void judge_end_of_play()
    {
        if (data1.mode_now != gamemode.PLAY)
        {
            return;
        }
        int count = 0;

        for (int i = 0; i < 10; i++)
        {
            if (ball[i] != null)
            {
                count++;
            }
        }
        // no ball
        if (count == 0)
        {
            root_block.transform.DOKill();
            data1.mode_next = gamemode.MISS;
            return;
        }

        int count2 = 0;

        for (int i = 0; i < 10; i++)
        {
            if (ball[i] != null && ball[i].GetComponent<ball_script>().goal_deep == true)
            {
                count2++;
                continue;
            }
            else if (ball[i] != null && ball[i].GetComponent<ball_script>().goal_nml == true)
            {
                if (Mathf.Abs(ball[i].GetComponent<Rigidbody2D>().velocity.magnitude) < 50)
                {
                    count2++;
                    continue;
                }
            }
        }

        if (count == count2)
        {
            goal_cnt++;
            if (goal_cnt > 20)
            {
                root_block.transform.DOKill();
                score_add(count2);

                if (!remain_obj() && data1.lost_alot == 0)
                {
                    data1.mode_next = gamemode.CLEAR;
                    return;
                }
                data1.mode_next = gamemode.MISS;
            }
        }
        else
        {
            goal_cnt = 0;
        }
    }

    void effect_paper()
    {
        for (int i = 0; i < 300; i++)
        {
            bool ans = false;
            for (int j = 0; j < 10; j++)
            {

                if (ball[j] != null)
                {
                    int temp=  ball[j].GetComponent<ball_script>().goal_obj_num;
                    if (temp == i)
                    {
                        ans = true;
                    }
                }
            }
            if (ans)
            {
                for (int k = 0; k < 40; k++)
                {
                    effect1.paper(objs[i].transform.localPosition, root_block);
                }
            }
        }
    }

    void ball_light_set()
    {
        for (int i = 0; i < 10; i++)
        {
            if (ball[i] != null)
            {
                Vector3 tempv = ball[i].transform.localPosition;
                ball[i].transform.localPosition = new Vector3(tempv.x, tempv.y, -tempv.y);
                ball_light[i].transform.localPosition = ball[i].transform.localPosition + new Vector3(0, 0, -1);
            }
        }
    }

    void ball_act()
    {
        for (int i = 0; i < 10; i++)
        {
            if (ball[i] != null)
            {
                if (ball[i].GetComponent<ball_script>().safe_zone)
                {
                    continue;
                }
                if (ball[i].transform.localPosition.y < data1.goal_pos.y - 400)
                {
                    float tempx = ball[i].transform.position.x;
                    if (tempx < -240)
                    {
                        tempx = -240;
                    }
                    if (tempx > 240)
                    {
                        tempx = 240;
                    }
                    effect1.ball_out(new Vector3(tempx + UnityEngine.Random.Range(-40f, 40f), -data1.camera_height + 96, 0), 0, ball[i].GetComponent<ball_script>().my_pf_name);
                    sound1.PlaySound(se_name.BALLOUT, 0.5f);
                    data1.lost_alot += 1;
                    ball_kill(i);
                    continue;
                }

                if (ball[i].transform.position.x < -360)
                {
                    float tempy = ball[i].transform.position.y;
                    if (tempy < -data1.camera_height)
                    {
                        tempy = -data1.camera_height;
                    }
                    effect1.ball_out(new Vector3(-268, tempy + 120 + UnityEngine.Random.Range(-40f, 40f), 0), -40, ball[i].GetComponent<ball_script>().my_pf_name);
                    sound1.PlaySound(se_name.BALLOUT, 0.5f);
                    data1.lost_alot += 1;
                    ball_kill(i);
                    continue;
                }

                if (ball[i].transform.position.x > 360)
                {
                    float tempy = ball[i].transform.position.y;
                    if (tempy < -data1.camera_height)
                    {
                        tempy = -data1.camera_height;
                    }
                    effect1.ball_out(new Vector3(268, tempy + 120 + UnityEngine.Random.Range(-40f, 40f), 0), 40, ball[i].GetComponent<ball_script>().my_pf_name);
                    sound1.PlaySound(se_name.BALLOUT, 0.5f);
                    data1.lost_alot += 1;
                    ball_kill(i);
                    continue;
                }        
            }
        }
    }

    void check_scroll_start()
    {
        if (scroll_start_ban_cnt > 0)
        {
            scroll_start_ban_cnt--;
            return;
        }

        if (scroll_conditions())
        {
            root_block.transform.DOMoveY((root_block.transform.localPosition.y + 480), 1.5f).SetDelay(0.5f).SetEase(Ease.InOutQuad);
            scroll_start_ban_cnt = 120;
        }
    }

    bool scroll_conditions()
    {
        //ゴールが動けるスペースがなくなった
        if (root_block.transform.localPosition.y + 480 + 160 > -data1.goal_pos.y)
        {
            return false;
        }

        //せり上がりが可能か？
        float sroot_y = -root_block.transform.localPosition.y;
        float stop_pos = data1.top_scr_stop();
        if (stop_pos > sroot_y)
        {
            data1.del_top_scr_stop();
            stop_pos = data1.top_scr_stop();
        }

        float tempy;
        if (stop_pos > sroot_y - 320)
        {
            tempy = stop_pos;
        }
        else
        {
            tempy = sroot_y;
        }



        for (int i = 0; i < 10; i++)
        {
            if (ball[i] != null)
            {
                if (ball[i].transform.localPosition.y > tempy)
                {
                    return false;
                }
            }
        }
        return true;
    }

    //まだOBJが残っている
    bool remain_obj()
    {
        bool stock = false;
        for (int i = 0; i < 300; i++)
        {
            switch (data1.objdata[i].type)
            {
                case obj_type.DOT_YELLOW:
                case obj_type.DOT_BLUE:
                case obj_type.DOT_RED:
                case obj_type.DOT_YELLOW_AIR:
                case obj_type.DOT_BLUE_AIR:
                case obj_type.DOT_RED_AIR:
                case obj_type.BAG_BALL_Y:
                case obj_type.BAG_BALL_Y_AIR:
                case obj_type.BAG_BALL_B:
                case obj_type.BAG_BALL_B_AIR:
                case obj_type.BAG_BALL_R:
                case obj_type.BAG_BALL_R_AIR:
                case obj_type.TREASURE:
                case obj_type.TREASURE_AIR:
                    stock = true;
                    break;
            }
        }
        return stock;
    }

    public void stage_select_open()
    {
        if (data1.mode_now != gamemode.PLAY)
        {
            return;
        }
        effect1.group_dot_diffusion_menu(btn_pause.transform.localPosition, color_name.MENU_BLACK);
        data1.mode_next = gamemode.SELECT;
    }

    public void menu_open()
    {
        if (data1.mode_now != gamemode.PLAY)
        {
            return;
        }
        sound1.PlaySound(se_name.BTN2);
        effect1.group_dot_diffusion_menu(btn_pause.transform.localPosition, color_name.MENU_BLACK);
        data1.mode_next = gamemode.MENU;
    }

    public void go_new_play()
    {
        data1.mode_next = gamemode.FADEOUT;
        sound1.PlaySound(se_name.BTN1);
    }
    public void go_continue()
    {
        data1.mode_next = gamemode.CONTINUE;
        sound1.PlaySound(se_name.BTN1);
    }

    void dot_combo_reset()
    {
        dot_combo_cnt = 0;
        dot_combo_num = 0;
    }

    void dot_combo_count()
    {
        if (dot_combo_cnt > 0)
        {
            dot_combo_cnt--;
            if (dot_combo_cnt == 0)
            {
                dot_combo_num = 0;
            }
        }
    }

    void dot_combo_add()
    {
        dot_combo_num++;
        dot_combo_cnt = 120;
    }

    void bg_img_set()
    {
        string[] bg_name = { "bg_sky", "bg_room2", "bg_room3", "bg_room4", "bg_room5", "bg_room6", "bg_room7" };
        if (current_stage == 0)
        {
            bg_img.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(bg_name[6]);
        }
        else
        {
            bg_img.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(bg_name[UnityEngine.Random.Range(0, 7)]);
        }
    }

    void score_add(int num)
    {
        now_score += num;
        if (now_score > 9999)
        {
            now_score = 9999;
        }
    }

    void score_proc()
    {
        if (score_disp >= now_score)
        {
            return;
        }
        if (score_disp < now_score - 50)
        {
            score_disp += 20;
        }
        if (score_disp < now_score - 10)
        {
            score_disp += 4;
        }
        if (score_disp < now_score)
        {
            score_disp += 1;
        }
        text_score.text = string.Format("{0}", score_disp);
    }

    void select_stage()
    {
        stage_challenge_point = 0;
        current_stage = 0;
        switch (clear_time)
        {
            case 0:
                current_stage = 0;
                break;
            case 1:
                select_stage(1, 8);
                break;
            case 2:
                select_stage(9, 16);//9-16
                break;
            case 3:
                select_stage(17, 24);
                break;
            case 4:
                select_stage(25, 29);
                break;
            case 5:
                select_stage(30, 34);
                break;
            case 6:
                select_stage(35, 39);
                break;
            case 7:
                select_stage(45, 49);
                stage_challenge_point = 30;
                break;
            case 8:
                select_stage(40, 44);
                break;
            case 9:
                select_stage(50, 54);
                break;
            case 10:
                select_stage(55, 59);
                break;
            case 11:
                select_stage(60, 64);
                stage_challenge_point = 50;
                break;
            case 12:
                select_stage(65, 69);
                break;
            case 13:
                select_stage(70, 74);
                stage_challenge_point = 50;
                break;
            case 14:
                select_stage(75, 79);
                break;
            default:
                select_stage(80, 99);
                stage_challenge_point = 100;
                break;
        }
    }

    void select_stage(int s1, int s2)
    {
        int col;
        col = s1;
        bool flag = false;
        for (int i = 0; i < 20; i++)
        {
            col = UnityEngine.Random.Range(s1, s2 + 1);
            if (selected_stage[col] == false)
            {
                flag = true;
                break;
            }
        }
        if (flag == false)
        {
            Debug.Log("みつけられない");
            reset_select_history();
            col = UnityEngine.Random.Range(s1, s2 + 1);
        }
        selected_stage[col] = true;
        current_stage = col;
    }

    void reset_select_history()
    {
        for (int i = 0; i < 150; i++)
        {
            selected_stage[i] = false;
        }
    }

    void level_bar_init()
    {
        level_bar = Instantiate(Resources.Load<GameObject>("pf_bar"));
        level_bar.transform.SetParent(canvas1.transform);
        level_bar.transform.localPosition = new Vector3(0, 800, 0);
        level_bar.transform.DOMoveY(480, 0.4f).SetEase(Ease.OutQuint);
        level_bar.transform.GetChild(4).gameObject.SetActive(false);
    }

    int disp_level_bar(int exp)
    {
        float temp = 0;
        int temp2 = 0;
        for (int i = 0; i < 6; i++)
        {
            if (exp < data1.level_ex[i])
            {
                break;
            }
            exp -= data1.level_ex[i];
            temp2++;
        }

        if (temp2 == 6)
        {
            temp = 1;
            level_bar.transform.GetChild(2).gameObject.GetComponent<Text>().text = string.Format("{0}", 6);
            level_bar.transform.GetChild(3).gameObject.GetComponent<Text>().text = string.Format("{0}", 7);
            level_bar.transform.GetChild(1).gameObject.SetActive(true);
        }
        else
        {
            temp = (float)exp / (float)data1.level_ex[temp2];
            level_bar.transform.GetChild(2).gameObject.GetComponent<Text>().text = string.Format("{0}", temp2 + 1);
            level_bar.transform.GetChild(3).gameObject.GetComponent<Text>().text = string.Format("{0}", temp2 + 2);
            level_bar.transform.GetChild(1).gameObject.SetActive(false);
            if (exp == 0 && temp2 == 0) { temp = 0; }
            if (exp == 0 && temp2 > 0)
            {
                temp = 1;
                level_bar.transform.GetChild(1).gameObject.SetActive(true);
                level_bar.transform.GetChild(2).gameObject.GetComponent<Text>().text = string.Format("{0}", temp2);
                level_bar.transform.GetChild(3).gameObject.GetComponent<Text>().text = string.Format("{0}", temp2 + 1);
                level_bar.transform.GetChild(4).gameObject.SetActive(true);
            }
        }

        float ttt = temp * 304f;
        level_bar.transform.GetChild(0).gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(ttt, 16f);
        level_bar.transform.GetChild(0).gameObject.transform.localPosition = new Vector3(-152f + ttt / 2f, -4f, 0f);

        return temp2;
    }

    void level_exp_calc(int exp)
    {
        now_level = 0;
        while (true)
        {
            if (now_level == 6)
            {
                exp = 0;
                break;
            }
            if (exp < data1.level_ex[now_level])
            {
                break;
            }
            exp -= data1.level_ex[now_level];
            now_level++;
        }
        now_exp_remain = exp;
    }

    void admob_init()
    {
        string appId = string.Empty;
        #if UNITY_ANDROID
                                                appId = "YOUR_ADMOB_APP_ID";
        #endif

        // Initialize the Google Mobile Ads SDK.
        MobileAds.Initialize(appId);

        RequestInterstitial();
    }

    public void RequestInterstitial()
    {

        string adUnitId = string.Empty;

        #if UNITY_ANDROID
                        adUnitId = "YOUR_INTERSTITIAL_AD_UNIT_ID";
        #endif


        //初期化
        interstitial1 = new InterstitialAd(adUnitId);
        interstitial1.OnAdClosed += HandleOnAdClosed;

        AdRequest request = new AdRequest.Builder().Build();
        interstitial1.LoadAd(request);
    }

    void show_admob()
    {
        if (now_level >= 6)
        {
            return;
        }
        if (interstitial1.IsLoaded())
        {
            interstitial1.Show();
        }
        else
        {
            RequestInterstitial();
        }
    }

    void HandleOnAdClosed(object sender, EventArgs args)
    {
        interstitial1.Destroy();
        RequestInterstitial();
    }

}
