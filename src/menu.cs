/*
 * Runs the menu overlay. Start finds the shared start_controller, data, sound_controller and
 * effect_controller components on the object named "script_controller_start" and places the
 * buttons relative to the stored camera height. It then shows the best score, a level progress bar
 * and six level marks, and picks a picture by best-score tier. The sound and BGM handlers edit the
 * saved record in data1.dr_save1 and set flg_change, so close() writes the save only after a
 * setting changed. close() then sets the next game mode to PLAY and unloads the "menu" scene, and
 * OnDestroy removes the objects Start instantiated.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;

public class menu : MonoBehaviour
{

    // Editor
    [SerializeField] private GameObject root;
    [SerializeField] private GameObject btn_close;
    [SerializeField] private GameObject btn_pp;
    [SerializeField] private GameObject btn_mail;
    [SerializeField] private GameObject btn_sound;
    [SerializeField] private GameObject btn_bgm;
    [SerializeField] private Text text_score;
    [SerializeField] private GameObject pic;
    [SerializeField] private Canvas canvas1;

    effect_controller effect1;
    start_controller start1;
    sound_controller sound1;
    data data1;

    /// <summary>
    /// Set by push_sound and push_bgm; close() calls data_save only when this is true.
    /// </summary>
    bool flg_change;
    /// <summary>
    /// Count of completed levels, 0 to 6, written by calc_level from the total score.
    /// </summary>
    int now_level;
    GameObject level_bar;
    GameObject[] mark_check;
    
    void Start()
    {
        start1 = GameObject.Find("script_controller_start").GetComponent<start_controller>();
        data1 = GameObject.Find("script_controller_start").GetComponent<data>();
        sound1 = GameObject.Find("script_controller_start").GetComponent<sound_controller>();
        effect1 = GameObject.Find("script_controller_start").GetComponent<effect_controller>();

        // Vertical placement follows data1.camera_height: with a height of 640 the close button
        // sits at y = -552 and the four bottom buttons at y = -396.8.
        btn_close.transform.localPosition = new Vector3(232, -data1.camera_height + 88, 0);

        btn_pp.transform.localPosition = new Vector3(-216, -data1.camera_height*0.62f, 0);
        btn_mail.transform.localPosition = new Vector3(-72, -data1.camera_height * 0.62f, 0);
        btn_sound.transform.localPosition = new Vector3(72, -data1.camera_height * 0.62f, 0);
        btn_bgm.transform.localPosition = new Vector3(216, -data1.camera_height * 0.62f, 0);

        text_score.text = string.Format("{0}",data1.dr_save1.best_score);

        flg_change = false;

        // The bar must exist before calc_level runs, because calc_level writes its children's
        // sizes, labels and visibility.
        level_bar = Instantiate(Resources.Load<GameObject>("pf_bar"));
        level_bar.transform.localPosition = new Vector3(0, -16, 0);
        level_bar.transform.SetParent(canvas1.transform);
        level_bar.transform.GetChild(4).gameObject.SetActive(false);


        btn_sound_disp();

        // Must run before the mark loop below, which reads the now_level this sets.
        calc_level();

        // One mark per level. Marks below now_level get the "green" sprite and the rest the
        // "check" sprite, with names numbered from 2 (i = 0 gives "green2" or "check2"). The marks
        // step down 32.2 units each, so the sixth sits at y = -241.
        mark_check = new GameObject[6];
        for (int i = 0; i < 6; i++)
        {
            mark_check[i] = Instantiate(Resources.Load<GameObject>("pf_sprite"));
            mark_check[i].transform.localPosition = new Vector3(-104, -80 - 32.2f * i, 0);
            mark_check[i].GetComponent<SpriteRenderer>().sortingOrder = 801;
            if (i < now_level)
            {
                mark_check[i].GetComponent<SpriteRenderer>().sprite = start1.sprite_data(string.Format("green{0}", i + 2));
            }
            else
            {
                mark_check[i].GetComponent<SpriteRenderer>().sprite = start1.sprite_data(string.Format("check{0}", i + 2));
            }
        }

        // BGM selection is enabled only once three or more levels are completed.
        if (now_level >= 3)
        {
            btn_bgm.GetComponent<Button>().interactable = true;
        }
        else
        {
            btn_bgm.GetComponent<Button>().interactable = false;
        }

        if (data1.dr_save1.bgm_num == 0)
        {
            btn_bgm.GetComponent<Image>().sprite = start1.sprite_data("btn_bgm1");
        }
        else
        {
            btn_bgm.GetComponent<Image>().sprite = start1.sprite_data("btn_bgm2");
        }

        // Best-score tiers: below 20 uses pic1, 20–59 pic2, 60–99 pic3, 100–299 pic4, 300–499
        // pic5, and 500 or more pic6. A best score of 75 shows pic3.
        if (data1.dr_save1.best_score < 20)
        {
            pic.GetComponent<Image>().sprite = Resources.Load<Sprite>("pic1");
        } else if (data1.dr_save1.best_score < 60)
        {
            pic.GetComponent<Image>().sprite = Resources.Load<Sprite>("pic2");
        } else if (data1.dr_save1.best_score < 100)
        {
            pic.GetComponent<Image>().sprite = Resources.Load<Sprite>("pic3");
        } else if (data1.dr_save1.best_score < 300)
        {
            pic.GetComponent<Image>().sprite = Resources.Load<Sprite>("pic4");
        } else if (data1.dr_save1.best_score < 500)
        {
            pic.GetComponent<Image>().sprite = Resources.Load<Sprite>("pic5");
        }
        else
        {
            pic.GetComponent<Image>().sprite = Resources.Load<Sprite>("pic6");
        }
    }

    /// <summary>
    /// Destroys the bar and the six marks that Start instantiated.
    /// </summary>
    private void OnDestroy()
    {
        Destroy(level_bar);
        for (int i = 0; i < 6; i++)
        {
            Destroy(mark_check[i]);
        }
    }


    void Update()
    {
        
    }

    public void close()
    {
        // Saves only when a sound or BGM setting changed.
        if (flg_change) data1.data_save();
        sound1.PlaySound(se_name.BTN2, 1.0f);
        effect1.group_dot_diffusion_menu(btn_close.transform.localPosition, color_name.MENU_BLACK);
        data1.mode_next = gamemode.PLAY;
        // mode_next is assigned before the unload is started.
        SceneManager.UnloadSceneAsync("menu");
    }

    /// <summary>
    /// Plays the dot effect at the button, then opens the privacy policy page through
    /// Application.OpenURL.
    /// </summary>
    public void push_privacypolicy()
    {
        effect1.group_dot_diffusion_menu(btn_pp.transform.localPosition, color_name.MENU_BLACK);
        Application.OpenURL("http://games.example/privacypolicy.html");
    }

    /// <summary>
    /// Cycles ALLON → NOBGM → ALLOFF → ALLON, setting sound1's volumes to match. Any other mode
    /// value leaves everything unchanged. The new volume_music reaches the BGM source on
    /// sound_controller's next 20-frame Update tick.
    /// </summary>
    public void push_sound()
    {
        effect1.group_dot_diffusion_menu(btn_sound.transform.localPosition, color_name.MENU_BLACK);
        if (data1.dr_save1.sound == sound_mode.ALLON)
        {
            data1.dr_save1.sound = sound_mode.NOBGM;
            sound1.volume_se = 1.0f;
            sound1.volume_music = 0.0f;
            btn_sound_disp();
            flg_change = true;
        }
        else if (data1.dr_save1.sound == sound_mode.NOBGM)
        {
            data1.dr_save1.sound = sound_mode.ALLOFF;
            sound1.volume_se = 0.0f;
            sound1.volume_music = 0.0f;
            btn_sound_disp();
            flg_change = true;
        } else if (data1.dr_save1.sound == sound_mode.ALLOFF)
        {
            data1.dr_save1.sound = sound_mode.ALLON;
            sound1.volume_se = 1.0f;
            sound1.volume_music = 0.4f;
            btn_sound_disp();
            flg_change = true;
        }
    }

    /// <summary>
    /// Picks the sound button sprite for the current mode; a mode outside the three known values
    /// keeps the current sprite.
    /// </summary>
    private void btn_sound_disp()
    {
        if (data1.dr_save1.sound == sound_mode.ALLON)
        {
            btn_sound.GetComponent<Image>().sprite = start1.sprite_data("btn_sound1");
        }
        if (data1.dr_save1.sound == sound_mode.NOBGM)
        {
            btn_sound.GetComponent<Image>().sprite = start1.sprite_data("btn_sound2");
        }
        if (data1.dr_save1.sound == sound_mode.ALLOFF)
        {
            btn_sound.GetComponent<Image>().sprite = start1.sprite_data("btn_sound3");
        }
    }

    /// <summary>
    /// Toggles bgm_num between 0 and 1 and swaps the button sprite. When BGM is already playing it
    /// calls bgm_play, which reloads the clip for the new bgm_num. flg_change is set before the
    /// check, so every press marks the settings for saving.
    /// </summary>
    public void push_bgm()
    {
        flg_change = true;
        if (data1.dr_save1.bgm_num == 0)
        {
            data1.dr_save1.bgm_num = 1;
            btn_bgm.GetComponent<Image>().sprite = start1.sprite_data("btn_bgm2");
            if (sound1.bgm_is_playing())
            {
                sound1.bgm_play();
            }
        }
        else if (data1.dr_save1.bgm_num == 1)
        {
            data1.dr_save1.bgm_num = 0;
            btn_bgm.GetComponent<Image>().sprite = start1.sprite_data("btn_bgm1");
            if (sound1.bgm_is_playing())
            {
                sound1.bgm_play();
            }
        }
    }

    /// <summary>
    /// Walks data1.level_ex, subtracting each level's requirement from total_score while it fits,
    /// for at most six levels. With requirements 100 and 200 and a total of 250, the walk subtracts
    /// 100, stops because 150 &lt; 200, and leaves now_level 1, ratio 0.75 and labels "2" and "3".
    /// </summary>
    private int calc_level()
    {
        int total = data1.dr_save1.total_score;
        now_level = 0;

        while(true)
        {
            if (now_level == 6) break;
            if (total < data1.level_ex[now_level]) break;
            total -= data1.level_ex[now_level];
            now_level++;
        }
        float ratio;

        // At the top level the bar is full, the labels read 6 and 7, and child 1 is shown.
        if (now_level == 6)
        {
            ratio = 1.0f;
            level_bar.transform.GetChild(2).gameObject.GetComponent<Text>().text = string.Format("{0}", 6);
            level_bar.transform.GetChild(3).gameObject.GetComponent<Text>().text = string.Format("{0}", 7);
            level_bar.transform.GetChild(1).gameObject.SetActive(true);
        }
        else
        {
            // The loop stopped on total < level_ex[now_level], so for a non-negative total this
            // ratio is below 1.
            ratio = (float)total / (float)data1.level_ex[now_level];

            level_bar.transform.GetChild(2).gameObject.GetComponent<Text>().text = string.Format("{0}", now_level + 1);
            level_bar.transform.GetChild(3).gameObject.GetComponent<Text>().text = string.Format("{0}", now_level + 2);
            level_bar.transform.GetChild(1).gameObject.SetActive(false);

            if (total == 0 && now_level == 0)
            {
                ratio = 0;
            }
            // A total of 0 above level 0 means a threshold was just met exactly. It is shown as
            // the previous level at full bar: at level 2 the labels read 2 and 3.
            if (total==0 && now_level > 0)
            {
                ratio = 1.0f;
                level_bar.transform.GetChild(1).gameObject.SetActive(true);
                level_bar.transform.GetChild(2).gameObject.GetComponent<Text>().text = string.Format("{0}", now_level);
                level_bar.transform.GetChild(3).gameObject.GetComponent<Text>().text = string.Format("{0}", now_level + 1);
            }
        }

        // 304 is the full bar width. Centring at -152 + length/2 keeps the left edge fixed at
        // -152, so a ratio of 0.75 gives length 228 at x = -38.
        float length = ratio * 304;
        level_bar.transform.GetChild(0).gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(length, 16);
        level_bar.transform.GetChild(0).gameObject.transform.localPosition = new Vector3(-152 + length / 2, -4, 0);
        

        return now_level;
    }

    public void OpenMailer()
    {
        effect1.group_dot_diffusion_menu(btn_mail.transform.localPosition, color_name.MENU_BLACK);

        string deviceInfo = null;
        // The body collects the OS, app version and system language; EscapeDataString
        // percent-encodes its spaces and newlines so it can travel in the mailto URI.
        string appVer = Application.version;
        string debginInfo = "\n\n\n ---------------------- \n";
        debginInfo += "Device   : " + deviceInfo + "\n";
        debginInfo += "OS       : " + SystemInfo.operatingSystem + "\n";
        debginInfo += "Ver      : " + appVer + "\n";
        debginInfo += "Language : " + Application.systemLanguage.ToString() + "\n";

        // エスケープ
        debginInfo = System.Uri.EscapeDataString(debginInfo);

        // メーラー起動
        Application.OpenURL("mailto:support@games.example" + "?subject=" + "CandyPhisics" + "&body=" + debginInfo);
    }
}
