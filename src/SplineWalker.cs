/*
 * Moves the object along the spline each frame, advancing progress by frame time divided by
 * duration and applying the mode at the ends.
 */
using UnityEngine;

	public class SplineWalker : MonoBehaviour
	{
		public BezierSpline spline;
		public float duration;
		public bool lookForward;
        public bool isStop;
		public SplineWalkerMode mode;

		[HideInInspector]
		public float progress;
		bool goingForward = true;

		private void Update()
		{
			if (goingForward)
			{
				progress += Time.deltaTime / duration;

				if (progress > 1f)
				{
					// Once clamps at 1. Loop wraps, so 1.02 becomes 0.02, and disables this
					// component if isStop is set. Any other mode reflects 1.02 to 0.98 and
					// reverses direction.
					if (mode == SplineWalkerMode.Once)
					{
						progress = 1f;
					}
					else if (mode == SplineWalkerMode.Loop)
					{
						progress -= 1f;
                        if (isStop)
                        {
                            GetComponent<SplineWalker>().enabled = false;
                        }
                        
					}
					else
					{
						progress = 2f - progress;
						goingForward = false;
					}
				}
			}
			else
			{
				progress -= Time.deltaTime / duration;

				if (progress < 0f)
				{
					// Reflects past zero, so -0.03 becomes 0.03, and turns forward again.
					progress = -progress;
					goingForward = true;
				}
			}

			Vector3 point = spline.GetPoint(progress);
			transform.localPosition = point;

			if (lookForward)
			{
				transform.LookAt(point + spline.GetDirection(progress));
			}
		}
         
	}
