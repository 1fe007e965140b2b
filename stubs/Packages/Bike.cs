// Stand-in for the motorbike package (BikeControl, BikeAnimation) and its EditorIK helper: the
// called members only, holding state. No bike physics or animation is rebuilt.
using UnityEngine;

public class BikeControl : MonoBehaviour
{
    public bool activeControl;
    public float speed;
}

public class BikeAnimation : MonoBehaviour
{
    [System.Serializable]
    public class IKPointsClass
    {
        public Transform rightHand, leftHand, rightFoot, leftFoot;
    }

    public static bool isRagdoll;
    public Transform myBike;
    public Transform player;
    public IKPointsClass IKPoints = new IKPointsClass();
    public Transform eventPoint;
    public Transform IKPosition;
    public AudioSource crashSound;
}

public class EditorIK : MonoBehaviour { }
