/*
 * Pulses the object's uniform scale between about 0.25 and 0.65, easing toward 0.7 while growing
 * and toward 0.2 while shrinking.
 */
using UnityEngine;

namespace FSP_Samples
{
    public class ScaleAnimation : MonoBehaviour
    {
        private float _curScale;
        private bool _scaleUp = true;
        private const float MaxScale = 0.7f;
        private const float AnimationSpeed = 3;

        // Use this for initialization
        private void Start()
        {
            _curScale = transform.localScale.x;
        }

        // Update is called once per frame
        private void Update()
        {
            if (_scaleUp)
            {
                // At 60 fps t is 0.05, and SmoothStep then covers only about 0.7 percent of the
                // remaining gap per frame.
                _curScale = Mathf.SmoothStep(_curScale, MaxScale, Time.deltaTime*AnimationSpeed);
                // The 0.05 margin lets the direction flip, since that approach never actually
                // arrives at 0.7.
                if (_curScale > MaxScale-0.05f)
                {
                    _scaleUp = false;
                }
            }
            else
            {
                _curScale = Mathf.SmoothStep(_curScale, 0.2f, Time.deltaTime * AnimationSpeed);
                if (_curScale < 0.25f)
                {
                    _scaleUp = true;
                }
            }
            transform.localScale = new Vector3(_curScale, _curScale, _curScale);
        }
    }
}
