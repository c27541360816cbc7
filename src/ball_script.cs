/*
 * Handles one ball's physics contacts. It picks an impact sound scaled by contact speed, damps or
 * boosts velocity on certain surfaces, and tells the shared start_controller when the ball touches
 * bags, treasure or dots of its own color. Objects are told apart only by their GameObject names,
 * including the "(Clone)" suffix Unity adds to instantiated prefabs. Trigger callbacks keep
 * goal_nml, goal_deep and safe_zone true only while the ball overlaps those zones, and record
 * which moving goal it entered so a "move" zone can carry the ball along. Start must run before
 * any contact, since the handlers use the controllers it looks up.
 */
using UnityEngine;

public class ball_script : MonoBehaviour
{
    private int bumper_cnt;

    public int goal_obj_num;
    public bool goal_nml;
    public bool goal_deep;
    public bool safe_zone;
    public string my_pf_name;

    private start_controller start1;
    private sound_controller sound1;
    private data data1;
    // Start is called before the first frame update
    private void Start()
    {
        // All three controllers live on one scene object found by name; if it is missing, Find
        // returns null and these GetComponent calls throw.
        start1 = GameObject.Find("script_controller_start").GetComponent<start_controller>();
        sound1 = GameObject.Find("script_controller_start").GetComponent<sound_controller>();
        data1 = GameObject.Find("script_controller_start").GetComponent<data>();
        goal_nml = false;
        goal_deep = false;
        safe_zone = false;
        bumper_cnt = 0;
        // -1 means no goal has been entered yet; OnTriggerStay2D checks for it before indexing
        // start1.objs.
        goal_obj_num = -1;
    }

    // Update is called once per frame
    private void Update()
    {
    }
    private void OnCollisionEnter2D(Collision2D collision)
    {
        float relative_vel = collision.relativeVelocity.magnitude;
        // Maps impact speed to a 0..1 sound strength: 150 gives 0.2, anything up to 90 clamps to
        // 0, and 390 or more clamps to 1.
        float power = relative_vel/300f-0.3f;
        if(power<0)
        {
            power = 0;
        }
        if(power>1)
        {
            power = 1;
        }

        // Each surface hit returns early, so only unlisted objects reach the generic sound and the
        // bag and bumper checks below. Impacts faster than 50 keep 70% of the ball's velocity.
        if(collision.gameObject.name == "cup_collision")
        {
            sound1.PlaySound4ball(se_name.HIT_CUP,power);
            if(relative_vel > 50f)
            {
                this.GetComponent<Rigidbody2D>().velocity *= 0.7f;
            }
            return;
        }
        if (collision.gameObject.name == "glass_collision")
        {
            sound1.PlaySound4ball(se_name.HIT_GLASS,power);
            if (relative_vel > 50f)
            {
                this.GetComponent<Rigidbody2D>().velocity *= 0.7f;
            }
            return;
        }
        if (collision.gameObject.name == "wood_collision")
        {
            sound1.PlaySound4ball(se_name.HIT_WOOD,power);
            if (relative_vel > 50f)
            {
                this.GetComponent<Rigidbody2D>().velocity *= 0.7f;
            }
            return;
        }
        if (collision.gameObject.name == "sara_collision")
        {
            sound1.PlaySound4ball(se_name.HIT_SARA, power);
            if (relative_vel > 50f)
            {
                this.GetComponent<Rigidbody2D>().velocity *= 0.7f;
            }
            return;
        }
        if (collision.gameObject.name == "alumi_collision")
        {
            sound1.PlaySound4ball(se_name.HIT_ALUMI,power);
            if (relative_vel > 50f)
            {
                // This surface keeps only half the velocity instead of 70%.
                this.GetComponent<Rigidbody2D>().velocity *= 0.5f;
            }
            return;
        }
        if (collision.gameObject.name == "metal_collision")
        {
            sound1.PlaySound4ball(se_name.HIT_METAL, power);
            if (relative_vel > 50f)
            {
                this.GetComponent<Rigidbody2D>().velocity *= 0.7f;
            }
            return;
        }
        // Ball-to-ball contacts play the candy sound and skip everything after.
        if(collision.gameObject.name == "pf_ball_red(Clone)")
        {
            sound1.PlaySound4ball(se_name.HIT_CANDY, power);
            return;
        }
        if (collision.gameObject.name == "pf_ball_blue(Clone)")
        {
            sound1.PlaySound4ball(se_name.HIT_CANDY, power);
            return;
        }
        if (collision.gameObject.name == "pf_ball_yellow(Clone)")
        {
            sound1.PlaySound4ball(se_name.HIT_CANDY, power);
            return;
        }
        // Plays for every remaining contact, including bags, bumpers and the low boundary.
        sound1.PlaySound4ball(se_name.BALLHIT1, power);

        if (collision.gameObject.name == "block_lowbound")
        {
            // Only hard landings above 300 are damped, keeping 40% of the velocity.
            if (relative_vel > 300f)
            {
                this.GetComponent<Rigidbody2D>().velocity *= 0.4f;
            }
        }
        if (collision.gameObject.name == "pf_bag_yellow(Clone)")
        {
            // The bag's num identifies it to start1; the string names the prefab of the ball it
            // yields.
            int num = collision.gameObject.GetComponent<moving_obj_script>().num;
            start1.get_glass_ball(num,"pf_ball_yellow");
        }
        if (collision.gameObject.name == "pf_bag_red(Clone)")
            {
                int num = collision.gameObject.GetComponent<moving_obj_script>().num;
                start1.get_glass_ball(num,"pf_ball_red");
            }
        if (collision.gameObject.name == "pf_bag_blue(Clone)")
            {
                int num = collision.gameObject.GetComponent<moving_obj_script>().num;
                start1.get_glass_ball(num,"pf_ball_blue");
        }
        if (collision.gameObject.name == "bumper_l")
        {
            // An impulse of 60000 along (-1, 1.2) pushes up and to the left; the Vector3 converts
            // to Vector2 with z dropped. bumper_r mirrors it to the right.
            this.GetComponent<Rigidbody2D>().AddForce(60000f*(new Vector3(-1, 1.2f, 0f)),ForceMode2D.Impulse);
            bumper_cnt = 40;
        }
        if (collision.gameObject.name == "bumper_r")
        {
            this.GetComponent<Rigidbody2D>().AddForce(60000f * (new Vector3(1, 1.2f, 0f)),ForceMode2D.Impulse);
            bumper_cnt = 40;
        }
    }
    private void OnCollisionStay2D(Collision2D collision)
    {

    }

    private void OnCollisionExit2D(Collision2D collision)
    {
        // Speed is read as the contact ends. Below 40 the ball is slowed by 1% and the method
        // returns, so a slow roll off a treasure bag does not collect it.
        float vel = this.GetComponent<Rigidbody2D>().velocity.magnitude;
        if(vel<40f)
        {
            this.GetComponent<Rigidbody2D>().velocity *= 0.99f;
            return;
        }
        if(collision.gameObject.name == "pf_treasure_bag(Clone)")
        {
            int num = collision.gameObject.GetComponent<moving_obj_script>().num;
            start1.get_treasure(num);
        }
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.gameObject.name == "hit_deep")
        {

            collider.gameObject.GetComponentInParent<whiteblock_script>().deep_in();
        }
        if (collider.gameObject.name == "safe_zone")
        {
            safe_zone = true;
        }
        if (collider.gameObject.name == "goal")
        {
            goal_nml = true;
            // The goal collider is a child of the moving object, so its parent holds the num used
            // to index start1.objs.
            goal_obj_num = collider.gameObject.transform.parent.GetComponent<moving_obj_script>().num;
        }
        if (collider.gameObject.name == "goal_deep")
        {
            goal_deep = true;
        }
        // A dot is collected only by a ball whose my_pf_name matches its color; other balls pass
        // through it with no effect.
        if (collider.gameObject.name == "pf_dot_y(Clone)" && my_pf_name == "pf_ball_yellow")
        {
            int num = collider.gameObject.GetComponent<dot_script>().num;
            start1.get_dot(num,color_name.BALL_YELLOW);
        }
        if (collider.gameObject.name == "pf_dot_r(Clone)" && my_pf_name == "pf_ball_red")
        {
            int num = collider.gameObject.GetComponent<dot_script>().num;
            start1.get_dot(num,color_name.BALL_RED);
        }
        if (collider.gameObject.name == "pf_dot_b(Clone)" && my_pf_name == "pf_ball_blue")
        {
            int num = collider.gameObject.GetComponent<dot_script>().num;
            start1.get_dot(num,color_name.BALL_BLUE);
        }
    }
    private void OnTriggerStay2D(Collider2D collider)
    {
        // Each physics step inside a "move" zone adds the goal object's speed to the ball's local
        // position so it rides along. goal_obj_num is not cleared when leaving a goal, so the last
        // goal entered is used.
        if (collider.gameObject.name == "move" && goal_obj_num != -1)
        {
            transform.localPosition += start1.objs[goal_obj_num].GetComponent<moving_obj_script>().speed;
        }
    }
    private void OnTriggerExit2D(Collider2D collider)
    {
        if (collider.gameObject.name == "safe_zone")
        {
            safe_zone = false;
        }
        if (collider.gameObject.name == "goal")
        {
            goal_nml = false;
        }
        if (collider.gameObject.name == "goal_deep")
        {
            goal_deep = false;
        }
    }
}
