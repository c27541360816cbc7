/*
 * Stage selection screen. Start builds a 5×5 grid of stage buttons under root and opens on the
 * page holding start1.current_stage, with 25 stages per page. disp_stage relabels and rewires
 * every button for the current page, choosing its sprite by whether stage data exists. Pressing a
 * button sets current_stage, moves the cursor, plays a sound and calls start1.setting_stage.
 * close, go_edit and go_play set data1.mode_next (the latter two also edit_mode) and unload the
 * "select" scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DG.Tweening;

public class stage_select : MonoBehaviour
{

    // Editor
    [SerializeField] private GameObject root;
    [SerializeField] private GameObject btn_close;
    [SerializeField] private GameObject cursor;


    start_controller start1;
    sound_controller sound1;
    data data1;
    GameObject[] btn_stage;
    /// <summary>
    /// Zero-based page of 25 stages, kept between 0 and 5 by page_up and page_down.
    /// </summary>
    int page;

    void Start()
    {
        start1 = GameObject.Find("script_controller_start").GetComponent<start_controller>();
        data1 = GameObject.Find("script_controller_start").GetComponent<data>();
        sound1 = GameObject.Find("script_controller_start").GetComponent<sound_controller>();

        btn_stage = new GameObject[25];
        // Stage 37 opens on page 1.
        page = start1.current_stage / 25;

        root.transform.localPosition = new Vector3(0, 0, 0);

        for (int i=0; i<5; i++)
        {
            for(int j=0; j<5; j++)
            {
                btn_stage[i*5+j] = Instantiate(Resources.Load<GameObject>("pf_stage"));
                btn_stage[i * 5 + j].transform.SetParent(root.transform);
                // Cells are 128 units apart around the centre: row 0, column 0 sits at (-256, 256)
                // and row 4, column 4 at (256, -256).
                btn_stage[i * 5 + j].transform.localPosition = new Vector3(j * 128 - 256, -i * 128 + 256, 0);

            }
        }
        disp_stage();
        set_cursor();
    }

    private void OnDestroy()
    {
        for (int i = 0; i < 25; i++)
        {
            Destroy(btn_stage[i]);
        }
        Destroy(cursor);
    }


    void Update()
    {
        
    }

    public void push_retry()
    {
    }

    public void close()
    {
        // Waits 0.1 s in a DOTween sequence before setting the mode and unloading.
        var sequence = DOTween.Sequence();
        sequence.AppendInterval(0.1f);
        sequence.AppendCallback(() => {
            data1.mode_next = gamemode.PLAY;
            SceneManager.UnloadSceneAsync("select");
        });

    }

    public void push_stage(int num)
    {
        start1.current_stage = num;
        set_cursor();

        sound1.PlaySound_one(se_name.BTN1, 1.0f);
        start1.setting_stage();
    }

    private void set_cursor()
    {
        int num = start1.current_stage;
        // Uses num % 25, so the cursor lands on the stage's cell on any page. Stage 37 is column
        // 2, row 2, which gives (0, 0).
        cursor.transform.localPosition = new Vector3((num%5)*128-256, -((num%25)/5)*128+256, 0);
    }
    
    /// <summary>
    /// Enters the editor: edit_mode on, next mode START_EDIT.
    /// </summary>
    public void go_edit()
    {
        data1.edit_mode = true;
        data1.mode_next = gamemode.START_EDIT;
        SceneManager.UnloadSceneAsync("select");
    }

    /// <summary>
    /// Leaves edit mode and requests START_FIRST.
    /// </summary>
    public void go_play()
    {
        data1.edit_mode = false;
        data1.mode_next = gamemode.START_FIRST;
        SceneManager.UnloadSceneAsync("select");
    }

    public void page_up()
    {
        page++;
        if (page > 5) page = 5;
        disp_stage();
    }

    public void page_down()
    {
        page--;
        if (page < 0) page = 0;
        disp_stage();
    }

    private void disp_stage()
    {
        for (int i = 0; i < 5; i++)
        {
            for (int j = 0; j < 5; j++)
            {
                // stg is declared inside the loop, so each listener captures its own index. page
                // is read at click time, and it matches the shown page because each page change
                // reruns this method. Labels are 1-based: stg 0 on page 1 shows "26".
                int stg = j+i*5;
                btn_stage[i * 5 + j].transform.Find("num").GetComponent<Text>().text = string.Format("{0}", stg + page * 25 + 1);
                // Clearing the old listener first keeps page changes from stacking several
                // handlers on one button.
                btn_stage[i * 5 + j].GetComponent<Button>().onClick.RemoveAllListeners();
                btn_stage[i * 5 + j].GetComponent<Button>().onClick.AddListener(() => { push_stage(stg + page * 25); });
                if (data1.exist_stage_data(stg + page * 25))
                {
                    btn_stage[i * 5 + j].GetComponent<Image>().sprite = start1.sprite_data("stage_normal");
                }
                else
                {
                    btn_stage[i * 5 + j].GetComponent<Image>().sprite = start1.sprite_data("stage_empty");
                }
            }
        }
    }
}
