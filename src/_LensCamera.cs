/*
 * Sets each flare's brightness to 2 divided by its distance to this object, so a flare 4 units
 * away gets 0.5.
 */
using UnityEngine;

public class _LensCamera : MonoBehaviour {

	void Update () {

        for (int i = 0; i < lf.Length; i++)
        {
            lf[i].brightness = 2/Vector3.Distance(lf[i].transform.position, this.transform.position);
        }		
	}

    public LensFlare[] lf;
}
