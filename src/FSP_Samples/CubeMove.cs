/*
 * Records the starting pose of a rigidbody object and pushes it along +x at Start, and again
 * whenever Reset puts it back at that pose.
 */
using UnityEngine;

namespace FSP_Samples
{
    public class CubeMove : MonoBehaviour
    {
        private Vector3 _initialPos;
        private Quaternion _initialRot;

        // Use this for initialization
        private void Start()
        {
            _initialPos = gameObject.transform.position;
            _initialRot = gameObject.transform.rotation;
            // ForceMode.Force applied once acts as a single-frame shove of 300 along x.
            gameObject.GetComponent<Rigidbody>().AddForce(new Vector3(300, 0, 0), ForceMode.Force);
        }

        // Update is called once per frame
        private void Update()
        {
        }

        public void Reset()
        {
            gameObject.transform.position = _initialPos;
            gameObject.transform.rotation = _initialRot;
            gameObject.GetComponent<Rigidbody>().AddForce(new Vector3(300, 0, 0), ForceMode.Force);
        }
    }
}
