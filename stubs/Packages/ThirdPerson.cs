// Stand-in for Standard Assets' third person character: the called members only. Move records
// the wanted movement on the Animator; the body is moved by the NavMeshAgent stand-in.
using UnityEngine;

namespace UnityStandardAssets.Characters.ThirdPerson
{
    [RequireComponent(typeof(Rigidbody))]
    [RequireComponent(typeof(CapsuleCollider))]
    [RequireComponent(typeof(Animator))]
    public class ThirdPersonCharacter : MonoBehaviour
    {
        public void Move(Vector3 move, bool crouch, bool jump)
        {
            GetComponent<Animator>().SetFloat("Forward", move.magnitude);
        }
    }

    [RequireComponent(typeof(ThirdPersonCharacter))]
    public class ThirdPersonUserControl : MonoBehaviour { }
}
