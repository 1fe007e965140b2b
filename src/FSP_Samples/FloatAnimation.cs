/*
 * Moves the object in a horizontal circle of radius _xFloatDist around its starting point while
 * bobbing it up and down by one unit.
 */
using UnityEngine;

namespace FSP_Samples
{
    public class FloatAnimation : MonoBehaviour
    {
        private Vector3 _initialPos;
        private float _angle;
        private float _angleY;
        public float _xFloatDist = 1f;

        // Use this for initialization
        private void Start()
        {
            // Random start phases keep several floating objects out of step.
            _angle = Random.Range(0f, 360f);
            _angleY = Random.Range(0f, 360f);
            _initialPos = transform.position;
        }

        // Update is called once per frame
        private void Update()
        {
            _angle += Time.deltaTime*100;
            _angleY += Time.deltaTime;
            // _angle is in degrees, so at 100 degrees per second one circle takes 3.6 seconds.
            transform.position = _initialPos + Quaternion.AngleAxis(_angle, new Vector3(0, 1, 0))*new Vector3(_xFloatDist, 0, 0);
            transform.position += Mathf.Sin(_angleY)*new Vector3(0, 1, 0);
        }
    }
}
