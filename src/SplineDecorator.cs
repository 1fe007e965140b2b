/*
 * Places frequency copies of each item evenly along the spline, once, during Awake, and parents
 * them under this object.
 */
using UnityEngine;

	public class SplineDecorator : MonoBehaviour
	{
		public BezierSpline spline;
		public int frequency;
		public bool lookForward;
		public Transform[] items;

		private void Awake()
		{
			if (frequency <= 0 || items == null || items.Length == 0)
			{
				return;
			}

			float stepSize = frequency*items.Length;

			// On a looped spline the step divides by the item count, so the last item does not
			// overlap the first. Otherwise it divides by count minus one, so the last item lands
			// at t = 1; for example, 2 × 3 items give t = 0, 0.2, … 1.
			if (spline.Loop||stepSize == 1)
			{
				stepSize = 1f / stepSize;
			}
			else
			{
				stepSize = 1f / (stepSize - 1);
			}

			int currentNo = 0;

			for (int i = 0; i < frequency; ++i)
			{
				for (int j = 0; j < items.Length; ++j,++currentNo)
				{
					Transform item = Instantiate(items[j]);
					Vector3 position = spline.GetPoint(currentNo * stepSize);
					item.transform.localPosition = position;

					if (lookForward)
					{
						item.transform.LookAt(position + spline.GetDirection(currentNo * stepSize));
					}
					item.transform.parent = transform;
				}
			}
		}
	}
