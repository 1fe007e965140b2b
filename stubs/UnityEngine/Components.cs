// Stand-in for Unity's animation, audio, navigation, UI and event-system components
// (UnityEngine, UnityEngine.AI, UnityEngine.UI, UnityEngine.EventSystems) and WWW. Plain: they hold
// the state the scripts set (no animation, sound or UI is drawn); the NavMeshAgent walks a straight
// path to a point on the ground under its destination; WWW is a real HTTP GET.
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace UnityEngine
{
    public enum AvatarIKGoal { LeftFoot, RightFoot, LeftHand, RightHand }
    public enum HumanBodyBones
    {
        Spine = 7, LeftThumbProximal = 24, LeftIndexProximal = 27, LeftIndexIntermediate = 28, LeftIndexDistal = 29,
        LeftMiddleProximal = 30, LeftMiddleIntermediate = 31, LeftMiddleDistal = 32, RightThumbProximal = 39,
        RightIndexProximal = 42, RightIndexIntermediate = 43, RightIndexDistal = 44, RightMiddleProximal = 45,
        RightMiddleIntermediate = 46, RightMiddleDistal = 47
    }

    public struct AnimatorStateInfo
    {
        internal string state;
        public bool IsName(string name) => state == name;
    }

    /// <summary>Holds parameters, the played state and IK goals; changing the controller resets them.</summary>
    public class Animator : Behaviour
    {
        RuntimeAnimatorController controller;
        Dictionary<string, object> parameters = new Dictionary<string, object>();
        Dictionary<AvatarIKGoal, (float weight, Vector3 position)> ik = new Dictionary<AvatarIKGoal, (float, Vector3)>();
        string state;

        public float speed { get; set; } = 1;
        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => controller;
            set { controller = value; parameters.Clear(); state = null; }
        }
        internal override void Cloned() { parameters = new Dictionary<string, object>(parameters); ik = new Dictionary<AvatarIKGoal, (float, Vector3)>(); }

        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && v is bool b && b;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public float GetFloat(string name) => parameters.TryGetValue(name, out object v) && v is float f ? f : 0;
        /// <summary>
        /// Play only records the name and IsName compares it exactly; Unity's IsName also accepts
        /// the layer-qualified name.
        /// </summary>
        public void Play(string stateName) => state = stateName;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { state = state };

        (float weight, Vector3 position) Goal(AvatarIKGoal g) => ik.TryGetValue(g, out var v) ? v : (0, Vector3.zero);
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) => ik[goal] = (value, Goal(goal).position);
        public void SetIKPosition(AvatarIKGoal goal, Vector3 position) => ik[goal] = (Goal(goal).weight, position);
        public float GetIKPositionWeight(AvatarIKGoal goal) => Goal(goal).weight;
        public Vector3 GetIKPosition(AvatarIKGoal goal) => Goal(goal).position;
        /// <summary>
        /// Rotation IK, look-at and bone rotations are ignored here; Unity applies them to the pose
        /// in the IK pass.
        /// </summary>
        public void SetIKRotationWeight(AvatarIKGoal goal, float value) { }
        public void SetIKRotation(AvatarIKGoal goal, Quaternion rotation) { }
        public void SetLookAtWeight(float weight) { }
        public void SetLookAtPosition(Vector3 lookAtPosition) { }
        public void SetBoneLocalRotation(HumanBodyBones humanBoneId, Quaternion rotation) { }
    }

    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true once Play is called; in Unity it turns false when the clip ends or
        /// none is assigned.
        /// </summary>
        public void Play() => isPlaying = true;
    }

    /// <summary>A real HTTP GET, through HttpClient's proxy setting; a coroutine that yields it waits for the answer.</summary>
    public class WWW
    {
        readonly System.Threading.Tasks.Task<byte[]> request;
        public WWW(string url)
        {
            request = Get(url);
        }

        static async System.Threading.Tasks.Task<byte[]> Get(string url)
        {
            using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
            using HttpResponseMessage response = await client.GetAsync(url).ConfigureAwait(false);
            if (!response.IsSuccessStatusCode) throw new HttpRequestException((int)response.StatusCode + " " + response.ReasonPhrase);
            return await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
        }

        internal void Finish() { try { request.Wait(); } catch (Exception) { } }
        public string error { get { Finish(); return request.IsFaulted ? request.Exception.GetBaseException().Message : null; } }
        public byte[] bytes { get { Finish(); return request.IsFaulted ? new byte[0] : request.Result; } }
        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2);
                t.LoadImage(bytes);
                return t;
            }
        }
    }
}

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete, PathPartial, PathInvalid }

    /// <summary>Walks a straight line at speed to the ground point under its destination.</summary>
    public class NavMeshAgent : Behaviour, IEngineUpdate
    {
        bool path;
        public float speed { get; set; } = 3.5f;
        public float stoppingDistance { get; set; }
        public bool updatePosition { get; set; } = true;
        public bool updateRotation { get; set; } = true;
        public bool isStopped { get; set; }
        public Vector3 destination { get; set; }
        public NavMeshPathStatus pathStatus => path ? NavMeshPathStatus.PathComplete : NavMeshPathStatus.PathInvalid;
        public float remainingDistance => path ? Vector3.Distance(transform.position, destination) : 0;
        public Vector3 desiredVelocity => path && !isStopped && remainingDistance > stoppingDistance ? (destination - transform.position).normalized * speed : Vector3.zero;

        /// <summary>The reachable point is where a solid collider's top lies under the target; with none, the agent stays.</summary>
        public bool SetDestination(Vector3 target)
        {
            // No navigation mesh is consulted: any collider top under the target counts as ground
            // and the path is a straight line, while Unity routes around obstacles and fails
            // targets off the mesh.
            bool ground = Physics.Raycast(new Ray(target + Vector3.up * 0.5f, Vector3.down), out RaycastHit hit, float.PositiveInfinity, ~0, QueryTriggerInteraction.Ignore);
            destination = ground ? hit.point : transform.position;
            path = true;
            return ground;
        }
        public void Stop() => isStopped = true;
        internal override void RunningChanged() { path = false; isStopped = false; }

        void IEngineUpdate.EngineUpdate()
        {
            // updateRotation is ignored, so the agent never turns; Unity's agent rotates to face
            // its movement when it is set.
            if (path && !isStopped && updatePosition)
                transform.position = Vector3.MoveTowards(transform.position, destination, speed * Time.deltaTime);
        }
    }

    public class NavMeshObstacle : Behaviour { }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        internal static bool pointerOverUI;
        public static EventSystem current { get; set; }
        void OnEnable() => current = this;
        /// <summary>Whether the host says the pointer is over a UI element.</summary>
        public bool IsPointerOverGameObject(int pointerId) => pointerOverUI;
        public bool IsPointerOverGameObject() => pointerOverUI;
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.EventSystems;

    [RequireComponent(typeof(RectTransform))]
    public class Graphic : UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public RectTransform rectTransform => transform as RectTransform;
    }

    public class Text : Graphic { public string text { get; set; } = ""; }

    public class Image : Graphic { public Sprite sprite { get; set; } }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour { }

    public class Button : Selectable { }

    public class Toggle : Selectable { public bool isOn { get; set; } }

    /// <summary>The value stays within minValue and maxValue, as Unity's slider keeps it.</summary>
    public class Slider : Selectable
    {
        float min, max = 1, current;
        public float minValue { get => min; set { min = value; this.value = current; } }
        public float maxValue { get => max; set { max = value; this.value = current; } }
        public float value { get => current; set => current = Mathf.Clamp(value, min, max); }
    }
}
