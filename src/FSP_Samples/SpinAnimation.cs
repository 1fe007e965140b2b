/*
 * Spins the object about the world y axis at AnimationSpeed degrees per second, overwriting its
 * starting rotation.
 */
using UnityEngine;

namespace FSP_Samples
{
    public class SpinAnimation : MonoBehaviour
    {
        private float _angle;
        public float AnimationSpeed;

        // Update is called once per frame
        private void Update()
        {
            _angle += Time.deltaTime*AnimationSpeed;
            transform.rotation = Quaternion.AngleAxis(_angle, new Vector3(0, 1, 0));
        }
    }
}
