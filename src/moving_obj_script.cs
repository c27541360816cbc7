/*
 * Component with no behaviour, exposing public num and speed fields.
 */
using UnityEngine;

public class moving_obj_script : MonoBehaviour
{
    public int num;
    public Vector3 speed;



}
