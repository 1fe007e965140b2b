/*
 * Animates a bird flying along a spline. While its SplineWalker is disabled, the bird is held at
 * its starting pose playing Idle. After againFlyingTime seconds the walker is re-enabled and Fly
 * is set. Near the end of the path the bird switches to Glide and then TakeOff.
 */
using UnityEngine;

public class BirdsAnims : MonoBehaviour {
    public SplineWalker splineWalker;
    Animator birdAnimator;
    Vector3 startPosition;
    Vector3 startRotation;
    public BezierSpline bezierSpline;
    private float startFlyingAgainTimer;
    public float againFlyingTime;

    /// <summary>
    /// The pose is captured in Awake, before the walker moves the bird, so the idle branch can snap
    /// back to it.
    /// </summary>
    private void Awake()
    {
        startPosition = transform.position;
        startRotation = transform.eulerAngles;
    }

    // Use this for initialization
    void Start() {
        birdAnimator = this.GetComponent<Animator>();
        bezierSpline=this.GetComponent<BezierSpline>();
    }

    // Update is called once per frame
    void Update() {
        // SplineWalker disables itself on wrap in Loop mode when isStop is set, and that leads
        // here.
        if (splineWalker.enabled==false)
        {
            transform.position = startPosition;
            transform.eulerAngles = startRotation;
            birdAnimator.speed = 0.75f;
            birdAnimator.SetBool("Idle", true);
            birdAnimator.SetBool("Fly", false);
            startFlyingAgainTimer += Time.deltaTime;

            if (startFlyingAgainTimer > againFlyingTime)
            {
                splineWalker.enabled = true;
                startFlyingAgainTimer = 0;
                birdAnimator.SetBool("Idle", false);
                birdAnimator.SetBool("Fly", true);
                birdAnimator.SetBool("TakeOff", false);
                birdAnimator.SetBool("Glide", false);
            }
        }
        else 
        {
            birdAnimator.SetBool("Idle", false);
            birdAnimator.SetBool("Fly", true);
        }

        // Checked every frame whatever branch ran above: above 0.97 TakeOff is set, and between
        // 0.91 and 0.97 Glide is set.
        if (splineWalker.progress > 0.97f)
        {
            birdAnimator.SetBool("Fly", false);
            birdAnimator.SetBool("TakeOff", true);
            birdAnimator.SetBool("Glide", false);
        }
        else if (splineWalker.progress>0.91f)
        {
            birdAnimator.SetBool("TakeOff", false);
            birdAnimator.SetBool("Glide", true);
            birdAnimator.SetBool("Fly", false);
        }
        
    }
}
