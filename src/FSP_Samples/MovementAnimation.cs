/*
 * Slides the object back and forth along z around its starting position.
 */
using UnityEngine;

namespace FSP_Samples
{
    public class MovementAnimation : MonoBehaviour
    {
        public float _movementLength = 1;
        private const float _animSpeed = 0.7f;
        private Vector3 _initialPos;
        private float _angle;

        // Use this for initialization
        private void Start()
        {
            _initialPos = transform.position;
        }

        // Update is called once per frame
        private void Update()
        {
            _angle += Time.deltaTime;
            // Sin of elapsed seconds swings between -_movementLength and +_movementLength,
            // completing one cycle about every 6.3 seconds.
            transform.position = _initialPos + new Vector3(0, 0, Mathf.Sin(_angle)*_movementLength);
        }
    }
}
