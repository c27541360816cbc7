/*
 * Lets a toolbar button cycle the editor's selected gimmick through up to three types, skipping
 * EMPTY slots, and shows the chosen type's sprite on the button.
 */
using UnityEngine;
using UnityEngine.UI;

public class btn_gimmik : MonoBehaviour
{
    private start_controller start1;
    private data data1;
    private edit_mode edit_mode1;

    public obj_type gim_type1;
    public obj_type gim_type2;
    public obj_type gim_type3;

    // Start is called before the first frame update
    private void Start()
    {
        start1 = GameObject.Find("script_controller_start").GetComponent<start_controller>();
        data1 = GameObject.Find("script_controller_start").GetComponent<data>();
        edit_mode1 = GameObject.Find("script_controller_edit").GetComponent<edit_mode>();
    }

    // Update is called once per frame
    private void Update()
    {

    }

    /// <summary>
    /// Slots A, B, EMPTY cycle A→B→A; with B also EMPTY the button stays on A. If the current
    /// gimmick matches no slot, such as one picked by another button, the first slot is chosen.
    /// </summary>
    public void push_my_btn()
    {
        if (edit_mode1.current_gimmik == gim_type1 && gim_type2 != obj_type.EMPTY)
        {
            change_gimmik(gim_type2);
        }
        else 
            if(edit_mode1.current_gimmik == gim_type2)
        {
            if(gim_type3 != obj_type.EMPTY)
            {
                change_gimmik(gim_type3);
                return;
            } else
            {
                change_gimmik(gim_type1);
            }
        }
        else 
            if(edit_mode1.current_gimmik == gim_type3)
        {
            change_gimmik(gim_type1);
        }
        else
        {
            change_gimmik(gim_type1);
        }
    }
    private void change_gimmik(obj_type type)
    {
        // Set before the sprite lookup, which reads current_gimmik; the cursor then moves to this
        // button.
        edit_mode1.current_gimmik = type;
        this.GetComponent<Image>().sprite = start1.sprite_data(data1.sprite_objtype(edit_mode1.current_gimmik));
        edit_mode1.cursor_pos(this.transform.localPosition);
    }
}
