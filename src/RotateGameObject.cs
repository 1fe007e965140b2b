/*
 * Rotates the object on each physics step, at speeds given in degrees per second.
 */
using UnityEngine;

public class RotateGameObject : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}

    public float rot_speed_x;
    public float rot_speed_y;
    public float rot_speed_z;
    public bool local;

    void FixedUpdate()
    {
        if (local)
        {
            // Local mode uses only rot_speed_x and turns around the object's up axis; the speed is
            // converted to radians for this call.
            transform.RotateAroundLocal(transform.up, Time.fixedDeltaTime * rot_speed_x * Mathf.Deg2Rad);
        }
        else
        {
            transform.Rotate(Time.fixedDeltaTime * new Vector3(rot_speed_x,rot_speed_y,rot_speed_z), Space.World);
        }
    }
}
