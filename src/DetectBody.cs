/*
 * Counts colliders named "MainMale_Free" inside this object's trigger, and at Start gathers the
 * transforms in its root hierarchy whose name or tag is in a fixed list.
 */
using UnityEngine;
using System.Collections.Generic;

public class DetectBody : MonoBehaviour {
    
	/// <summary>
	/// Static, so one count is shared by every DetectBody in the scene; each enter needs a matching
	/// exit for it to return to zero.
	/// </summary>
	public static int countDetect = 0;
	public List<Transform > childs = new List<Transform>();

	void Start () {
		CollectUsedChilds();
	}

    void OnTriggerEnter(Collider col) {		
		if(col.name == "MainMale_Free"){
			countDetect += 1;
		}
	}
	void OnTriggerExit(Collider col) {		
		if(col.name == "MainMale_Free"){
			countDetect -= 1;
		}                      
	}
	void CollectUsedChilds(){
		// Searches from the root, so siblings and the root itself are checked, not only this
		// object's children.
		Transform[] allChildren = transform.root.GetComponentsInChildren<Transform>();
		foreach(Transform child in allChildren)
		{
			if(child.name == "Door" || 
			   child.name == "Target" || 
			   child.name == "SittingPlace" || 
			   child.name == "IKPosition" ||
			   child.name == "RightFootGoal" || 
			   child.name == "LeftFootGoal" || 
			   child.name == "RightHandGoal" || 
			   child.name == "LeftHandGoal" || 
			   child.name == "LookPos" ||
			   child.name == "Body" ||
			   child.name == "Body(Clone)" ||
			   child.name == "BodyBike" || 
			   child.name == "Rightfoot" || 
			   child.name == "Leftfoot" ||
			   child.name == "CrashSound" ||
			   child.name == "Hiter" || 
			   child.name == "Righthandle" || 
			   child.name == "Lefthandle" || 
			   child.name == "IKPositionBike" ||
			   child.name == "TargetBike" ||
			   child.name == "SittingPlaceBike" ||
			   child.tag == "PlayerCar" ||
			   child.tag == "PlayerBike" 
               )
			{	
				childs.Add(child);
			}
		}
	}
}
