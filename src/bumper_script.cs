/*
 * Plays a short hit animation for a bumper when touch_this_bumper is called, counted down one step
 * per frame in Update.
 */
using UnityEngine;

public class bumper_script : MonoBehaviour
{
    private start_controller start1;

    private int cnt;
    private GameObject img_obj;
    private GameObject bumper_obj;
    // Start is called before the first frame update
    private void Start()
    {
        start1 = GameObject.Find("script_controller_start").GetComponent<start_controller>();
        cnt = 0;
        // Relies on child order: index 0 is the image, index 2 the bumper object.
        img_obj = transform.GetChild(0).gameObject;
        bumper_obj = transform.GetChild(2).gameObject;
    }

    // Update is called once per frame
    private void Update()
    {
        // Starting from 10, the fourth frame (cnt 6) hides the bumper object, and from cnt 4 the
        // image moves back toward (0,0,0) by one unit per frame.
        if (cnt>0)
        {
            cnt -= 1;
            if(cnt<5)
            {
                img_obj.transform.localPosition = new Vector3(-cnt, cnt, 0);
            }
            if(cnt==6)
            {
                bumper_obj.SetActive(false);
            }
        }
    }
    public void touch_this_bumper()
    {
        cnt = 10;
        img_obj.transform.localPosition = new Vector3(-20, 20, -20);
        bumper_obj.SetActive(true);
    }
}
