/*
 * Every 0.35 seconds, lifts a "PlayerCar" rolled past 80 degrees either way; a z of 180 qualifies,
 * 350 does not.
 */
using UnityEngine;

public class FixRotationVehicle : MonoBehaviour {
	
	void Start () {
		InvokeRepeating ("FixRotation", 0.1f , 0.35f);
	}

	void FixRotation(){
		if(transform.tag == "PlayerCar"){
			if(transform.eulerAngles.z > 80.0f){
				if(transform.eulerAngles.z < 280.0f){
					transform.position = new Vector3(transform.position.x + 2.0f,transform.position.y + 4.0f,transform.position.z + 2.0f);
				}
			}
		}
	}
}
