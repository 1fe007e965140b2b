/*
 * Moves a third-person character into and out of a car or bike. Trigger colliders collect nearby
 * vehicle bodies and their entry targets. EnterExitButton picks the nearest target, wires up that
 * vehicle's named child transforms, then either sends the NavMeshAgent to the entry point or
 * teleports the character into the seat when the path ends too far away. Update walks the
 * character along the path, starts the enter animation on arrival, moves it toward the seat or
 * exit point, swings the car door and tracks vehicle speed. EnterAnimOptions and
 * EnterAnimOptionsBike take step numbers that advance each sequence. Flags such as hasPath,
 * isSitting, isMovetoSeat, isDoorRotating and isCanUseEnterExit hold the state shared by these
 * calls, and currentVehicle picks the car or bike branch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.Characters.ThirdPerson
{
    /// <summary>
    /// Unity adds a NavMeshAgent and a ThirdPersonCharacter along with this component, so those
    /// lookups in Start succeed; the Animator, CapsuleCollider, Rigidbody, ThirdPersonUserControl
    /// and BikeAnimation are also fetched but are not required here.
    /// </summary>
    [RequireComponent(typeof (UnityEngine.AI.NavMeshAgent))]
    [RequireComponent(typeof (ThirdPersonCharacter))]
    public class AICharacterControl : MonoBehaviour

    {
        /// <summary>
        /// Car entry point, taken from the chosen vehicle's child named "Target" by AssignObjects;
        /// it is also the origin of the exit ground and clearance checks and the spot the character
        /// is placed at after an animated exit.
        /// </summary>
        private Transform target;
        /// <summary>
        /// Largest allowed gap between the agent's stored destination and the entry point; a larger
        /// gap skips walking and seats the character at once. With 0.5, a destination 0.8 away from
        /// the target teleports, while 0.3 walks.
        /// </summary>
        public float distanceforTeleport;
        /// <summary>
        /// Car seat transform; the character moves toward it after step 1 and is placed on it when
        /// the exit animation starts.
        /// </summary>
        private Transform sittingPlace;
        /// <summary>
        /// Set by IsPathActive once the agent's path is complete; while true, Update walks the
        /// character, and on arrival the enter routine runs and clears it again.
        /// </summary>
        public bool hasPath;
        /// <summary>
        /// Set by step 1 of either enter sequence; Update then runs the seat move for
        /// currentVehicle every frame.
        /// </summary>
        private bool isMovetoSeat;
        /// <summary>
        /// Gates the move toward the seat; cleared once the character's position equals the seat's,
        /// and set again by step 1.
        /// </summary>
        private bool isLerpingtoSeat = true;
        /// <summary>
        /// Set by step 3 of either sequence so Update moves the character toward
        /// exitTargetPosition; cleared by the last exit step.
        /// </summary>
        private bool isMovetoExitTarget;
        /// <summary>
        /// Gates the move toward the exit point, cleared on arrival and set again by step 3.
        /// </summary>
        private bool isLerpingtoExitTarget = true;
        /// <summary>
        /// True from seating until exit; it switches EnterExitButton from entering to exiting,
        /// makes SetTargetPosition return early, lets the speed checks toggle isCanUseEnterExit,
        /// and stops DoorRotate.
        /// </summary>
        private bool isSitting;
        /// <summary>
        /// Direction of the door swing in DoorRotate: true while entering grows the offset toward
        /// 20, false after an exit starts shrinks it toward 0.
        /// </summary>
        private bool isPlayingEnterorExit;
        private RCC_CarControllerV3 playerCar;
        private BikeControl playerBike;
        /// <summary>
        /// While true and not seated, Update calls DoorRotate each frame; steps 4, 6 and 7 and
        /// OptionsSitting switch it.
        /// </summary>
        private bool isDoorRotating;
        private Transform door;
        public Transform hand;
        /// <summary>
        /// Extra yaw in degrees added to the door after it is turned to face away from the hand; 40
        /// when seated, lowered by 20 at step 6, and 0 after the exit ends.
        /// </summary>
        private float doorOffset;
        public GameObject humanControllers;
        public GameObject RCCCanvas;
        public GameObject RCCCamera;
        public GameObject MultipurposeCameraRig;
        public GameObject EnterExitFree;
        public GameObject EnterExitCar;
        /// <summary>
        /// The car's NavMeshObstacle from its child "Body"; disabled while seated and enabled again
        /// after exit.
        /// </summary>
        private UnityEngine.AI.NavMeshObstacle obstacle;
        private UnityEngine.AI.NavMeshObstacle obstacleBike;
        /// <summary>
        /// Where the character ends up after an animated exit; copied from the entry point when the
        /// exit starts.
        /// </summary>
        private Vector3 exitTargetPosition;
        private GameObject leftFootIKGoal;
        private GameObject rightFootIKGoal;
        private GameObject leftHandIKGoal;
        private GameObject rightHandIKGoal;
        private Transform LookPos;
        private Animator animator;
        /// <summary>
        /// Turns on the full-weight IK in OnAnimatorIK; only the car's driver state sets it, and
        /// ResetOptions clears it.
        /// </summary>
        private bool enabledIK;
        private float steerInput;
        private Transform IKPosition;
        /// <summary>
        /// Number of vehicle body triggers the character is inside; the buttons are hidden when it
        /// drops below 1. CloseCharacterComponents sets it to 0.
        /// </summary>
        private int detectVehicleCount;
        /// <summary>
        /// Read by CheckIsPhoneOpen to decide whether the enter/exit buttons are shown.
        /// </summary>
        private bool isInArea;
        /// <summary>
        /// "Car" or "Bike" once a vehicle is chosen; any other value, including the initial null,
        /// leaves each vehicle branch idle.
        /// </summary>
        private string currentVehicle;
        public RCC_Camera rcc_camera;
        public RCC_MobileButtons rcc_mobilebuttons;
        private Transform nearestTarget;
        public Options options;
        public RCC_DashboardInputs rcc_dashboardinputs;
        private BikeAnimation bikeAnimation;
        /// <summary>
        /// Blocks a second enter/exit: cleared while walking to or playing an exit and while the
        /// seated vehicle's speed is above 0.2, set again once seated, stopped or fully out.
        /// </summary>
        public bool isCanUseEnterExit = true;
        private Transform IKPositionBike;
        private Transform targetBike;
        private Transform sittingPlaceBike;
        /// <summary>
        /// Entry transforms named "Target" or "TargetBike" from the vehicle triggers the character
        /// is inside.
        /// </summary>
        private List<Transform> targets = new List<Transform>();
        /// <summary>
        /// Vehicle body transforms in the order their triggers were entered; CalculateNearestTarget
        /// reads it with the index of the nearest entry in targets, so the two lists line up only
        /// while each body contributes exactly one target.
        /// </summary>
        private List<Transform> bodies = new List<Transform>();


        /// <summary>
        /// Found with GetComponentInChildren in Start; path following reads its remainingDistance,
        /// stoppingDistance and desiredVelocity.
        /// </summary>
        public UnityEngine.AI.NavMeshAgent agent { get; private set; }

        public ThirdPersonCharacter character { get; private set; }

        /// <summary>
        /// Caches components, hides the vehicle canvas, and sets up the agent and the repeating
        /// button check before anything else runs.
        /// </summary>
        private void Start()
        {
            agent = GetComponentInChildren<UnityEngine.AI.NavMeshAgent>();
            character = GetComponent<ThirdPersonCharacter>();
            animator = GetComponent<Animator>();
            bikeAnimation = GetComponent<BikeAnimation>();

            RCCCanvas.SetActive(false);

            // The agent moves the position but not the rotation; turning comes from
            // character.Move, which is fed the agent's desiredVelocity.
            agent.updateRotation = false;
            agent.updatePosition = true;

            // Runs CheckIsPhoneOpen from the first frame and then every 0.25 seconds.
            InvokeRepeating("CheckIsPhoneOpen", 0.0f, 0.25f);

            StopTheSystem();
        }

        /// <summary>
        /// Per-frame state machine: path following, arrival, seat and exit movement, door swing,
        /// pinning the seated driver, and speed checks, in that order.
        /// </summary>
        private void Update()
        {
            // A new IsPathActive coroutine starts every frame; any of them that sees a complete
            // path while hasPath is false sets hasPath at the end of that frame.
            StartCoroutine(IsPathActive());


            if (hasPath)
            {
                // Outside the stopping distance the character walks along desiredVelocity; inside
                // it, the vehicle's enter routine runs, and because that clears hasPath it runs
                // only once per approach.
                if (agent.remainingDistance > agent.stoppingDistance)

                    character.Move(agent.desiredVelocity, false, false);

                else if (currentVehicle == "Car")
                    EntertoCar();
                else if (currentVehicle == "Bike")
                    EntertoBike();
            }

            // Once step 1 has fired, this moves toward the matching seat every frame until the
            // position matches.
            if (isMovetoSeat && currentVehicle == "Car")

                CharacterLerptoSeat();
            else if (isMovetoSeat && currentVehicle == "Bike")
                CharacterLerptoSeatBike();

            if (isMovetoExitTarget)
                CharacterLerptoExitTarget();

            // The door follows the hand only while not seated; OptionsSitting also turns the
            // rotation off.
            if (isDoorRotating && !isSitting)
                DoorRotate();

            // Keeps the seated car driver on the vehicle's IK transform each frame, so the
            // character follows the car as it drives.
            if (isSitting && currentVehicle == "Car")
            {
                transform.position = IKPosition.position;
                transform.rotation = IKPosition.rotation;
            }

            // Each branch needs its controller reference, which AssignObjects sets when a vehicle
            // with that tag is chosen.
            if (playerCar && currentVehicle == "Car")
                CheckCarisStoporMoving();
            else if (playerBike && currentVehicle == "Bike")
                CheckCarisStoporMovingBike();
        }

        #region Enter Exit Options

        /// <summary>
        /// Starts the approach to the chosen vehicle. It returns early while busy or seated;
        /// otherwise it locks out repeat presses, turns off player input, turns the agent on and
        /// sends it to the entry point, then checks at once whether the destination falls short.
        /// </summary>
        private void SetTargetPosition()
        {
            if (!isCanUseEnterExit || isSitting)
                return;

            isCanUseEnterExit = false;
            GetComponent<UnityEngine.AI.NavMeshAgent>().enabled = true;
            GetComponent<ThirdPersonUserControl>().enabled = false;

            if (currentVehicle == "Car")
                agent.SetDestination(target.position);
            else if (currentVehicle == "Bike")
                agent.SetDestination(targetBike.position);

            CalculateDistanceDestinationtoGoal();
        }

        /// <summary>
        /// Compares the destination the agent stores after SetDestination with the entry point;
        /// when they are more than distanceforTeleport apart, the character is seated directly
        /// instead of walking, and otherwise the walk goes on.
        /// </summary>
        private void CalculateDistanceDestinationtoGoal()
        {
            var distance = 0f;
            if (currentVehicle == "Car")
                distance = Vector3.Distance(agent.destination, target.position);
            else if (currentVehicle == "Bike")
                distance = Vector3.Distance(agent.destination, targetBike.position);

            if (distance > distanceforTeleport)
            {
                if (currentVehicle == "Car")
                    TeleporttoSeat();
                else if (currentVehicle == "Bike")
                    TeleporttoSeatBike();
            }
        }

        /// <summary>
        /// Waits until the end of the frame before setting hasPath, so Update acts on the new path
        /// from the next frame.
        /// </summary>
        IEnumerator IsPathActive()
        {
            if (agent.pathStatus == UnityEngine.AI.NavMeshPathStatus.PathComplete && hasPath == false)
            {
                yield return new WaitForEndOfFrame();
                hasPath = true;
            }
        }

        /// <summary>
        /// Arrival at the car: stops motion and the agent, snaps to the entry point facing the same
        /// way as it, turns off collider, physics and input, and plays the enter animation. Setting
        /// isPlayingEnterorExit and isDoorRotating starts the door opening, and clearing hasPath
        /// keeps Update from calling this again.
        /// </summary>
        private void EntertoCar()
        {
            character.Move(Vector3.zero, false, false);

            agent.Stop();

            transform.position = target.position;
            LookatTheCar();

            CloseCharacterComponents();

            animator.SetBool("CarEnter", true);
            animator.Play("Entering Car");

            isPlayingEnterorExit = true;
            isDoorRotating = true;
            hasPath = false;
        }

        /// <summary>
        /// Moves toward the seat at 1 unit per second. Quaternion.Lerp clamps t to 1, so at 60 fps
        /// (t about 3.3) the rotation matches the seat's in one frame. MoveTowards lands exactly on
        /// the seat once within one step, so the equality test does clear the flag.
        /// </summary>
        private void CharacterLerptoSeat()
        {
            if (isLerpingtoSeat)
            {
                transform.position = Vector3.MoveTowards(transform.position, sittingPlace.position, Time.deltaTime);
                transform.rotation = Quaternion.Lerp(transform.rotation, sittingPlace.rotation, Time.deltaTime * 200f);
            }

            if (character.transform.position == sittingPlace.position)
            {
                isLerpingtoSeat = false;
            }
        }

        /// <summary>
        /// Turns the character about its up axis by the signed angle between its forward and the
        /// target's forward. With forward (0,0,1) and target forward (1,0,0), the cross product's y
        /// is +1, so it turns +90 degrees.
        /// </summary>
        private void LookatTheCar()
        {
            var Angle = Vector3.Angle(character.transform.forward, target.forward);
            var sign = Mathf.Sign(Vector3.Cross(character.transform.forward, target.forward).y);

            if (sign < 0)
                Angle = -Angle;

            character.transform.Rotate(new Vector3(0, Angle, 0));
        }

        /// <summary>
        /// Called by the Animator during the IK pass. While the car driver state is on, it pins
        /// hands and feet to the car's goal objects, aims the head at LookPos, sets fixed finger
        /// and spine rotations and moves LookPos with steering.
        /// </summary>
        private void OnAnimatorIK(int layerIndex)
        {
            if (enabledIK)
            {
                animator.SetIKPositionWeight(AvatarIKGoal.LeftFoot, 1f);
                animator.SetIKPositionWeight(AvatarIKGoal.RightFoot, 1f);
                animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, 1f);
                animator.SetIKPositionWeight(AvatarIKGoal.RightHand, 1f);

                animator.SetIKRotationWeight(AvatarIKGoal.LeftHand, 1f);
                animator.SetIKRotationWeight(AvatarIKGoal.RightHand, 1f);

                animator.SetIKPosition(AvatarIKGoal.LeftFoot, leftFootIKGoal.transform.position);
                animator.SetIKRotation(AvatarIKGoal.LeftFoot, leftFootIKGoal.transform.rotation);

                animator.SetIKPosition(AvatarIKGoal.RightFoot, rightFootIKGoal.transform.position);
                animator.SetIKRotation(AvatarIKGoal.RightFoot, rightFootIKGoal.transform.rotation);

                animator.SetIKPosition(AvatarIKGoal.LeftHand, leftHandIKGoal.transform.position);
                animator.SetIKRotation(AvatarIKGoal.LeftHand, leftHandIKGoal.transform.rotation);

                animator.SetIKPosition(AvatarIKGoal.RightHand, rightHandIKGoal.transform.position);
                animator.SetIKRotation(AvatarIKGoal.RightHand, rightHandIKGoal.transform.rotation);

                animator.SetLookAtWeight(1f);
                animator.SetLookAtPosition(LookPos.position);
                BonesRotation();
                LookPosCalculate();
            }
            else
            {
                // Zero weights leave the normal animation untouched when not driving the car.
                animator.SetIKPositionWeight(AvatarIKGoal.LeftFoot, 0f);
                animator.SetIKPositionWeight(AvatarIKGoal.RightFoot, 0f);
                animator.SetIKPositionWeight(AvatarIKGoal.LeftHand, 0f);
                animator.SetIKPositionWeight(AvatarIKGoal.RightHand, 0f);

                animator.SetIKRotationWeight(AvatarIKGoal.LeftHand, 0f);
                animator.SetIKRotationWeight(AvatarIKGoal.RightHand, 0f);
            }
        }

        /// <summary>
        /// Sets fixed local rotations on finger, thumb and spine bones in each IK pass, replacing
        /// the animation for those bones; the left and right index and middle fingers get the same
        /// values.
        /// </summary>
        private void BonesRotation()
        {
            animator.SetBoneLocalRotation(HumanBodyBones.LeftIndexProximal, Quaternion.Euler(95.79f, -1.17f, -3.71f));
            animator.SetBoneLocalRotation(HumanBodyBones.LeftIndexIntermediate, Quaternion.Euler(42.92f, -6.69f, -3.05f));
            animator.SetBoneLocalRotation(HumanBodyBones.LeftIndexDistal, Quaternion.Euler(86f, -1.2f, 0.18f));
            animator.SetBoneLocalRotation(HumanBodyBones.LeftMiddleProximal, Quaternion.Euler(22.68f, 60.99f, 16.48f));
            animator.SetBoneLocalRotation(HumanBodyBones.LeftMiddleIntermediate, Quaternion.Euler(-13.47f, -8.18f, -7.6f));
            animator.SetBoneLocalRotation(HumanBodyBones.LeftMiddleDistal, Quaternion.Euler(-4.29f, -1.45f, 3.3f));

            animator.SetBoneLocalRotation(HumanBodyBones.RightIndexProximal, Quaternion.Euler(95.79f, -1.17f, -3.71f));
            animator.SetBoneLocalRotation(HumanBodyBones.RightIndexIntermediate, Quaternion.Euler(42.92f, -6.69f, -3.05f));
            animator.SetBoneLocalRotation(HumanBodyBones.RightIndexDistal, Quaternion.Euler(86f, -1.2f, 0.18f));
            animator.SetBoneLocalRotation(HumanBodyBones.RightMiddleProximal, Quaternion.Euler(22.68f, 60.99f, 16.48f));
            animator.SetBoneLocalRotation(HumanBodyBones.RightMiddleIntermediate, Quaternion.Euler(-13.47f, -8.18f, -7.6f));
            animator.SetBoneLocalRotation(HumanBodyBones.RightMiddleDistal, Quaternion.Euler(-4.29f, -1.45f, 3.3f));

            animator.SetBoneLocalRotation(HumanBodyBones.LeftThumbProximal, Quaternion.Euler(36.91f, -3.22f, -44.19f));
            animator.SetBoneLocalRotation(HumanBodyBones.RightThumbProximal, Quaternion.Euler(30.46f, 18.35f, 52.14f));
            animator.SetBoneLocalRotation(HumanBodyBones.Spine, Quaternion.Euler(-24.09f, 0.04f, -0.095f));
        }

        /// <summary>
        /// Driver state for the car: loads the "MainMaleDriver" controller from Resources, moves to
        /// IKPosition, turns on IK, stops the door, switches UI and cameras to the vehicle set,
        /// gives the car control and turns off its NavMesh obstacle. The door offset of 40 is what
        /// step 6 later lowers.
        /// </summary>
        private void OptionsSitting()
        {
            isSitting = true;

            animator.runtimeAnimatorController = Resources.Load("MainMaleDriver") as RuntimeAnimatorController;
            transform.position = IKPosition.position;
            enabledIK = true;
            isDoorRotating = false;
            isCanUseEnterExit = true;
            ActivePassiveCarController(true);
            playerCar.canControl = true;
            obstacle.enabled = false;

            isCanUseEnterExit = true;
            doorOffset = 40f;
        }

        /// <summary>
        /// Seats the driver without walking or the enter animation, for when the path falls short
        /// of the entry point.
        /// </summary>
        private void TeleporttoSeat()
        {
            CloseCharacterComponents();
            OptionsSitting();
        }

        /// <summary>
        /// Moves LookPos's local x toward the car's steerInput with a Lerp factor of deltaTime. At
        /// 60 fps, from x 0 with steerInput 1, it covers about 1.7% of the gap each frame.
        /// </summary>
        private void LookPosCalculate()
        {
            steerInput = playerCar.steerInput;
            var steeredLookPos = new Vector3(steerInput, LookPos.localPosition.y, LookPos.localPosition.z);
            LookPos.localPosition = Vector3.Lerp(LookPos.localPosition, steeredLookPos, Time.deltaTime);
        }
        #endregion


        #region Exit Car Options

        /// <summary>
        /// Exit requests from EnterExitButton start here.
        /// </summary>
        private void StartToExitAnim()
        {
            CheckisExitGroundEmpty();
        }

        /// <summary>
        /// Moves toward the exit point at 1 unit per second; the flag clears once the position
        /// matches.
        /// </summary>
        private void CharacterLerptoExitTarget()
        {
            if (isLerpingtoExitTarget)
                transform.position = Vector3.MoveTowards(transform.position, exitTargetPosition, Time.deltaTime);

            if (character.transform.position == exitTargetPosition)
            {
                isLerpingtoExitTarget = false;
            }
        }

        /// <summary>
        /// Starts the animated car exit: brings back the on-foot controller, places the character
        /// on the seat facing like IKPosition, plays "Exit Car", and sets the door to close.
        /// Clearing targets and bodies makes EnterExitButton ignore presses until triggers fill
        /// them again.
        /// </summary>
        private void OptionsExitAnimation()
        {
            animator.runtimeAnimatorController = Resources.Load("ThirdPersonAnimatorController") as RuntimeAnimatorController;


            transform.rotation = IKPosition.rotation;

            animator.SetBool("CarExit", true);

            transform.position = sittingPlace.position;
            animator.Play("Exit Car");

            isPlayingEnterorExit = false;
            isDoorRotating = true;
            isCanUseEnterExit = false;
            playerCar.canControl = false;
            ActivePassiveCarController(false);
            targets.Clear();
            bodies.Clear();
        }

        /// <summary>
        /// Turns off IK and the seated flag and clears both car animator bools; the bike exit also
        /// calls this.
        /// </summary>
        private void ResetOptions()
        {
            enabledIK = false;
            isSitting = false;

            GetComponent<Animator>().SetBool("CarExit", false);
            GetComponent<Animator>().SetBool("CarEnter", false);
        }

        /// <summary>
        /// Undoes CloseCharacterComponents except for the NavMeshAgent, which stays off until
        /// SetTargetPosition turns it on.
        /// </summary>
        private void OpenCharacterComponents()
        {
            GetComponent<CapsuleCollider>().enabled = true;
            GetComponent<Rigidbody>().isKinematic = false;
            GetComponent<ThirdPersonUserControl>().enabled = true;
        }

        /// <summary>
        /// Car exit. It is refused unless the driver state is on, the car is slow enough and the
        /// exit capsule is clear. If there is ground within 0.5 below the entry point, the animated
        /// exit plays. Otherwise the character leaves at once, without the animation or door, and
        /// is put at the first hit within 5 along the target's up axis.
        /// </summary>
        private void CheckisExitGroundEmpty()
        {
            if (!enabledIK || !isCanUseEnterExit)
                return;

            if (CheckisExitPlaceEmpty() == false)
                return;

            RaycastHit hit = new RaycastHit();
            if (Physics.Raycast(target.position, -target.up, out hit, 0.5f))
            {
                exitTargetPosition = target.position;
                OptionsExitAnimation();
                ResetOptions();
            }
            else
            {
                animator.runtimeAnimatorController = Resources.Load("ThirdPersonAnimatorController") as RuntimeAnimatorController;

                // If the upward ray hits nothing, the position stays where it was.
                if (Physics.Raycast(target.position, target.up, out hit, 5f))                   
                    transform.position = hit.point;

                OpenCharacterComponents();
                ResetOptions();
                obstacle.enabled = true;
                doorOffset = 0f;
                playerCar.canControl = false;
                ActivePassiveCarController(false);
            }
            
        }

        /// <summary>
        /// Checks a capsule of radius 0.2 from 0.2 to 0.85 above the exit point, 0.15 behind it,
        /// against layer mask value 3 and ignoring triggers; any overlap counts as occupied and
        /// blocks the exit.
        /// </summary>
        private bool CheckisExitPlaceEmpty()
        {
            if (Physics.CheckCapsule(target.position + 0.2f * target.up + (-target.forward) * 0.15f, target.position + 0.85f * target.up + (-target.forward) * 0.15f, 0.2f, 3, QueryTriggerInteraction.Ignore))
                return false;
            else
                return true;
        }

        /// <summary>
        /// Button handler. When not seated, it picks the nearest vehicle, chooses car or bike by
        /// the root's tag, points the vehicle camera at it and starts the approach; when seated, it
        /// tries to exit the current vehicle. Roots with other tags do nothing.
        /// </summary>
        public void EnterExitButton()
        {
            // targets is empty during an exit animation, until the vehicle triggers come in again.
            if (BikeAnimation.isRagdoll || targets.Count == 0)
                return;

            // This must run first: it sets nearestTarget and, through AssignObjects, playerCar or
            // playerBike and the child references used below.
            CalculateNearestTarget();
            ButtonOptions();
            var tag = nearestTarget.root.tag;
            if (!isSitting)
            {
                if (tag == "PlayerCar")
                {
                    currentVehicle = "Car";
                    rcc_camera.SetPlayerCar(playerCar.gameObject);
                    SetTargetPosition();
                }
                else if (tag == "PlayerBike")
                {
                    currentVehicle = "Bike";
                    rcc_camera.SetPlayerCar(playerBike.gameObject);
                    SetTargetPosition();
                }
            }
            else if (currentVehicle == "Car")
                StartToExitAnim();
            else if (currentVehicle == "Bike")
                StartToExitAnimBike();
        }
        /// <summary>
        /// Enterig Exiting Animations Options
        /// </summary>
        public void EnterAnimOptions(int run)
        {
            // Car sequence steps: 1 start moving into the seat, 2 reset the door and seat the
            // driver, 3 start moving to the exit point, 4 stop and reset the door, 5 finish the
            // exit, 6 pause the door and lower its offset, 7 restart the door. Numbers not listed
            // do nothing.
            switch (run)
            {
                case 1:
                    isMovetoSeat = true;
                    isLerpingtoSeat = true;
                    break;
                case 2:
                    // The door returns to closed local angles before OptionsSitting turns off
                    // DoorRotate.
                    door.transform.localEulerAngles = Vector3.zero;
                    OptionsSitting();
                    break;
                case 3:
                    isMovetoExitTarget = true;
                    isLerpingtoExitTarget = true;
                    break;
                case 4:
                    isDoorRotating = false;
                    door.transform.localEulerAngles = Vector3.zero;
                    break;
                case 5:
                    OpenCharacterComponents();
                    // Snaps to the exit point in case the move has not finished, then keeps only
                    // yaw so the character stands upright.
                    transform.position = exitTargetPosition;
                    isMovetoExitTarget = false;
                    doorOffset = 0f;
                    isCanUseEnterExit = true;
                    EnterExitCar.SetActive(true);
                    EnterExitFree.SetActive(true);
                    obstacle.enabled = true;
                    transform.eulerAngles = new Vector3(0f, transform.eulerAngles.y, 0f);
                    break;
                case 6:
                    isDoorRotating = false;
                    // The 40 set when seated becomes 20 here.
                    doorOffset = doorOffset - 20f;
                    break;
                case 7:
                    isDoorRotating = true;
                    break;
            }
        }

        /// <summary>
        /// Turns the door to face away from the hand in the horizontal plane, then adds doorOffset
        /// as yaw. While entering, the offset grows 8 degrees per second up to 20; otherwise it
        /// shrinks 10 per second to 0.
        /// </summary>
        private void DoorRotate()
        {
            if (isPlayingEnterorExit)
            {
                doorOffset += Time.deltaTime * 8f;

                if (doorOffset > 20f)
                    doorOffset = 20f;
            }

            if (!isPlayingEnterorExit)
            {
                doorOffset -= Time.deltaTime * 10f;

                if (doorOffset < 0f)
                    doorOffset = 0f;
            }
            // Putting the hand at the door's height makes LookRotation produce only a yaw.
            var handAtDoorHeight = new Vector3(hand.position.x, door.position.y, hand.position.z);
            door.rotation = Quaternion.LookRotation(door.position - handAtDoorHeight);
            door.localEulerAngles = new Vector3(0f, door.localEulerAngles.y + doorOffset, 0f);
            // localEulerAngles reports 0 to 360, so yaw between 90 and 180 (120, say) is held at
            // 90, and yaw between 180 and 360 (350, say) snaps to 0, keeping the door between
            // closed and 90 degrees open.
            if (door.localEulerAngles.y > 90f)
            {
                if (door.localEulerAngles.y < 180f)
                {
                    door.localEulerAngles = new Vector3(0f, 90f, 0f);
                }
            }
            if (door.localEulerAngles.y > 180f)
            {
                if (door.localEulerAngles.y < 360f)
                {
                    door.localEulerAngles = new Vector3(0f, 0f, 0f);
                }
            }
        }
        #endregion

        #region Enter Exit Common Options

        /// <summary>
        /// true shows the vehicle canvas and camera and hides the on-foot controls and camera rig;
        /// false does the reverse.
        /// </summary>
        private void ActivePassiveCarController(bool activePassive)
        {
            if (activePassive)
            {
                RCCCanvas.SetActive(true);
                humanControllers.SetActive(false);
                RCCCamera.SetActive(true);
                MultipurposeCameraRig.SetActive(false);
            }
            else
            {
                RCCCanvas.SetActive(false);
                humanControllers.SetActive(true);
                RCCCamera.SetActive(false);
                MultipurposeCameraRig.SetActive(true);
            }
        }
        #endregion

        #region Common Options
        /// <summary>
        /// While seated, exit is allowed below speed 0.2 and blocked above it; a speed of exactly
        /// 0.2 leaves the flag unchanged.
        /// </summary>
        private void CheckCarisStoporMoving()
        {
            if (playerCar.speed < 0.2f && isSitting)
                isCanUseEnterExit = true;
            else if (playerCar.speed > 0.2f && isSitting)
                isCanUseEnterExit = false;
        }

        /// <summary>
        /// Shows the enter/exit buttons only inside a vehicle trigger while Phone.isOpenPhone is
        /// false. Because it repeats every 0.25 seconds, it overrides within a quarter second the
        /// SetActive calls made elsewhere.
        /// </summary>
        private void CheckIsPhoneOpen()
        {
            if (isInArea && Phone.isOpenPhone == false)
            {
                EnterExitCar.SetActive(true);
                EnterExitFree.SetActive(true);
            }
            else
            {
                EnterExitCar.SetActive(false);
                EnterExitFree.SetActive(false);
            }
        }

        /// <summary>
        /// Wires this component and the shared BikeAnimation to one vehicle from its child list:
        /// the tags PlayerCar and PlayerBike pick the controller, and exact child names pick the
        /// door, seats, targets, obstacles and IK points. Later children with the same name
        /// overwrite earlier ones, unlisted names are ignored, and references from a previous
        /// vehicle stay until overwritten.
        /// </summary>
        private void AssignObjects(List<Transform> detectBody)
        {
            foreach (Transform child in detectBody)
            {
                // Both the tag switch and the name switch run for each child.
                switch (child.tag)
                {
                    case "PlayerCar":
                        playerCar = child.GetComponent<RCC_CarControllerV3>();
                        break;
                    case "PlayerBike":
                        playerBike = child.GetComponent<BikeControl>();
                        bikeAnimation.myBike = child;
                        bikeAnimation.player = transform;
                        break;
                }

                switch (child.name)
                {
                    case "Door":
                        door = child;
                        break;
                    case "Target":
                        target = child;
                        break;
                    case "SittingPlace":
                        sittingPlace = child;
                        break;
                    case "IKPosition":
                        IKPosition = child;
                        break;
                    case "Body":
                        obstacle = child.GetComponent<UnityEngine.AI.NavMeshObstacle>();
                        break;
                    case "BodyBike":
                        obstacleBike = child.GetComponent<UnityEngine.AI.NavMeshObstacle>();
                        break;
                    case "RightFootGoal":
                        rightFootIKGoal = child.gameObject;
                        break;
                    case "LeftFootGoal":
                        leftFootIKGoal = child.gameObject;
                        break;
                    case "RightHandGoal":
                        rightHandIKGoal = child.gameObject;
                        break;
                    case "LeftHandGoal":
                        leftHandIKGoal = child.gameObject;
                        break;
                    case "LookPos":
                        LookPos = child;
                        break;
                    case "Righthandle":
                        bikeAnimation.IKPoints.rightHand = child;
                        break;
                    case "Lefthandle":
                        bikeAnimation.IKPoints.leftHand = child;
                        break;
                    case "Rightfoot":
                        bikeAnimation.IKPoints.rightFoot = child;
                        break;
                    case "Leftfoot":
                        bikeAnimation.IKPoints.leftFoot = child;
                        break;
                    case "Hiter":
                        bikeAnimation.eventPoint = child;
                        break;
                    case "IKPositionBike":
                        IKPositionBike = child;
                        bikeAnimation.IKPosition = child;
                        break;
                    case "SittingPlaceBike":
                        sittingPlaceBike = child;
                        break;
                    case "CrashSound":
                        bikeAnimation.crashSound = child.GetComponent<AudioSource>();
                        break;
                    case "TargetBike":
                        targetBike = child;
                        break;
                }
            }
        }

        private void StopTheSystem()
        {
        }

        /// <summary>
        /// Turns off agent, collider, physics and player input, so the character moves only by
        /// animation and direct transform writes; it also resets the trigger count to 0.
        /// </summary>
        private void CloseCharacterComponents()
        {
            detectVehicleCount = 0;
            GetComponent<UnityEngine.AI.NavMeshAgent>().enabled = false;
            GetComponent<CapsuleCollider>().enabled = false;
            GetComponent<Rigidbody>().isKinematic = true;
            GetComponent<ThirdPersonUserControl>().enabled = false;
        }
        #endregion

        #region Bike Options

        /// <summary>
        /// Seats the rider directly when the path falls short of the bike's entry point, ending in
        /// OptionsSittingBike.
        /// </summary>
        private void TeleporttoSeatBike()
        {
            isCanUseEnterExit = false;
            GetComponent<UnityEngine.AI.NavMeshAgent>().enabled = true;
            GetComponent<ThirdPersonUserControl>().enabled = false;
            CloseCharacterComponents();
            OptionsSittingBike();
        }

        /// <summary>
        /// Same as the car seat move, aimed at the bike seat.
        /// </summary>
        private void CharacterLerptoSeatBike()
        {
            if (isLerpingtoSeat)
            {
                transform.position = Vector3.MoveTowards(transform.position, sittingPlaceBike.position, Time.deltaTime);
                transform.rotation = Quaternion.Lerp(transform.rotation, sittingPlaceBike.rotation, Time.deltaTime * 200f);
            }

            if (character.transform.position == sittingPlaceBike.position)
            {
                isLerpingtoSeat = false;
            }
        }

        /// <summary>
        /// Arrival at the bike: the same as EntertoCar, but with no door rotation.
        /// </summary>
        private void EntertoBike()
        {
            character.Move(Vector3.zero, false, false);

            agent.Stop();

            transform.position = targetBike.position;
            LookatTheBike();

            CloseCharacterComponents();

            animator.SetBool("BikeEnter", true);
            animator.Play("Enter Bike");

            isPlayingEnterorExit = true;

            hasPath = false;
        }

        /// <summary>
        /// Same signed-angle turn as LookatTheCar, aimed at the bike's entry point.
        /// </summary>
        private void LookatTheBike()
        {
            var Angle = Vector3.Angle(character.transform.forward, targetBike.forward);
            var sign = Mathf.Sign(Vector3.Cross(character.transform.forward, targetBike.forward).y);

            if (sign < 0)
                Angle = -Angle;

            character.transform.Rotate(new Vector3(0, Angle, 0));
        }

        /// <summary>
        /// Rider state: gives the bike control and picks the controller by the bike's name ("Bike1"
        /// gives MotorbikeController, "Bike2" or "Bike3" gives MotorbikeController2, any other name
        /// keeps the current one). A name like "Bike12" also matches "Bike1". enabledIK stays
        /// false, so OnAnimatorIK keeps its weights at zero.
        /// </summary>
        private void OptionsSittingBike()
        {
            playerBike.activeControl = true;
            isSitting = true;

            if (playerBike.name.Contains("Bike1"))
                animator.runtimeAnimatorController = Resources.Load("MotorbikeController") as RuntimeAnimatorController;
            else if (playerBike.name.Contains("Bike2") || playerBike.name.Contains("Bike3"))
            {
                animator.runtimeAnimatorController = Resources.Load("MotorbikeController2") as RuntimeAnimatorController;
            }
            bikeAnimation.enabled = true;

            transform.position = IKPositionBike.position;

            obstacleBike.enabled = false;
            isCanUseEnterExit = true;

            ActivePassiveCarController(true);
        }

        private void StartToExitAnimBike()
        {
            CheckisExitGroundEmptyBike();
        }

        /// <summary>
        /// Bike exit: uses the same ground and capsule tests as the car but skips the enabledIK
        /// check. On the fallback path it also unparents the character and turns off BikeAnimation
        /// before giving back on-foot control.
        /// </summary>
        private void CheckisExitGroundEmptyBike()
        {
            if (!isCanUseEnterExit)
                return;

            if (CheckisExitPlaceEmptyBike() == false)
                return;

            RaycastHit hit = new RaycastHit();
            if (Physics.Raycast(targetBike.position, -targetBike.up, out hit, 0.5f))
            {
                exitTargetPosition = targetBike.position;
                OptionsExitAnimationBike();
                isSitting = false;
                GetComponent<Animator>().SetBool("BikeExit", false);
                GetComponent<Animator>().SetBool("BikeEnter", false);
            }
            else
            {
                animator.runtimeAnimatorController = Resources.Load("ThirdPersonAnimatorController") as RuntimeAnimatorController;

                if (Physics.Raycast(targetBike.position, targetBike.up, out hit, 5f))
                    transform.position = hit.point;

                bikeAnimation.enabled = false;
                transform.parent = null;
                GetComponent<Animator>().SetBool("BikeEnter", false);
                OpenCharacterComponents();
                ResetOptions();
                obstacleBike.enabled = true;
                playerBike.activeControl = false;
                ActivePassiveCarController(false);
            }
        }

        /// <summary>
        /// Starts the animated bike exit: turns off BikeAnimation, unparents the character so it no
        /// longer moves with the bike, places it on the bike seat and plays "Exit Bike"; it clears
        /// targets and bodies like the car exit.
        /// </summary>
        private void OptionsExitAnimationBike()
        {
            animator.runtimeAnimatorController = Resources.Load("ThirdPersonAnimatorController") as RuntimeAnimatorController;

            bikeAnimation.enabled = false;
            transform.parent = null;


            transform.rotation = sittingPlaceBike.rotation;

            animator.SetBool("BikeExit", true);

            transform.position = sittingPlaceBike.position;
            animator.Play("Exit Bike");

            isPlayingEnterorExit = false;
            isCanUseEnterExit = false;
            playerBike.activeControl = false;
            ActivePassiveCarController(false);
            targets.Clear();
            bodies.Clear();
        }

        /// <summary>
        /// Same capsule test as the car, placed at the bike's entry point.
        /// </summary>
        private bool CheckisExitPlaceEmptyBike()
        {
            if (Physics.CheckCapsule(targetBike.position + 0.2f * targetBike.up + (-targetBike.forward) * 0.15f, targetBike.position + 0.85f * targetBike.up + (-targetBike.forward) * 0.15f, 0.2f, 3, QueryTriggerInteraction.Ignore))
                return false;
            else
                return true;
        }

        /// <summary>
        /// Bike steps: 1 to 3 match the car's, and 4 finishes the exit like car step 5 but with no
        /// door reset; other numbers do nothing.
        /// </summary>
        public void EnterAnimOptionsBike(int run)
        {
            switch (run)
            {
                case 1:
                    isMovetoSeat = true;
                    isLerpingtoSeat = true;
                    break;
                case 2:
                    OptionsSittingBike();
                    break;
                case 3:
                    isMovetoExitTarget = true;
                    isLerpingtoExitTarget = true;
                    break;
                case 4:
                    OpenCharacterComponents();
                    transform.position = exitTargetPosition;
                    isMovetoExitTarget = false;
                    isCanUseEnterExit = true;
                    EnterExitCar.SetActive(true);
                    EnterExitFree.SetActive(true);
                    obstacleBike.enabled = true;
                    transform.eulerAngles = new Vector3(0f, transform.eulerAngles.y, 0f);
                    break;
            }
        }
        #endregion

        #region Detection Options 

        /// <summary>
        /// Adds or removes each child named "Target" or "TargetBike"; List.Remove drops only the
        /// first match and does nothing when the child is absent.
        /// </summary>
        private void AddRemoveTarget(List<Transform> detectBody, bool isAdd)
        {
            foreach (Transform child in detectBody)
            {
                switch (child.name)
                {
                    case "Target":
                        if (isAdd)
                            targets.Add(child);
                        else
                            targets.Remove(child);
                        break;
                    case "TargetBike":
                        if (isAdd)
                            targets.Add(child);
                        else
                            targets.Remove(child);
                        break;
                }
            }
        }

        #endregion

        #region Call From UI Options

        private void ButtonOptions()
        {
            // Points the mobile buttons at the bike controller only when the nearest vehicle is a
            // bike.
            if (nearestTarget.root.tag == "PlayerBike")
                rcc_mobilebuttons.bikeControl = nearestTarget.root.GetComponent<BikeControl>();
        }

        /// <summary>
        /// Bike version of the speed rule, with the same 0.2 threshold.
        /// </summary>
        private void CheckCarisStoporMovingBike()
        {
            if (playerBike.speed < 0.2f && isSitting)
                isCanUseEnterExit = true;
            else if (playerBike.speed > 0.2f && isSitting)
                isCanUseEnterExit = false;
        }

        /// <summary>
        /// Linear scan for the entry transform nearest the character; on a tie the earlier one
        /// wins, so distances [3, 1.5, 1.5] pick index 1. targets must not be empty, which
        /// EnterExitButton checks. The winner's root becomes options.Player, and the dashboard is
        /// pointed at its car or bike controller.
        /// </summary>
        private void CalculateNearestTarget()
        {
            var minIndex = 0;
            var min = targets[0];
            for (int index = 1; index < targets.Count; ++index)
            {
                if (Vector3.Distance(transform.position, targets[index].position) <
                    Vector3.Distance(transform.position, min.position))
                {
                    min = targets[index];
                    minIndex = index;
                }
            }

            var tag = min.root.tag;

            options.Player = min.root.gameObject;

            if (tag == "PlayerCar")
            {
                rcc_dashboardinputs.currentVehicle = "Car";
                rcc_dashboardinputs.carController = min.root.GetComponent<RCC_CarControllerV3>();
            }
            else if (tag == "PlayerBike")
            {
                rcc_dashboardinputs.currentVehicle = "Bike";
                rcc_dashboardinputs.playerBike = min.root.GetComponent<BikeControl>();
            }

            nearestTarget = min;

            // Uses the same index in bodies, which relies on targets and bodies having been added
            // in step.
            AssignObjects(bodies[minIndex].GetComponent<DetectBody>().childs);
        }
        #endregion

        /// <summary>
        /// Counts vehicle body triggers by collider name, shows the buttons, and registers the
        /// body's entry targets and transform; the collider must carry a DetectBody, since its
        /// childs list is read.
        /// </summary>
        private void OnTriggerEnter(Collider col)
        {
            if (col.name == "Body(Clone)" || col.name == "Body" || col.name == "BodyBike")
            {
                detectVehicleCount += 1;
                isInArea = true;
                EnterExitCar.SetActive(true);
                EnterExitFree.SetActive(true);
                AddRemoveTarget(col.GetComponent<DetectBody>().childs, true);
                bodies.Add(col.transform);
            }
        }

        /// <summary>
        /// The buttons are hidden only when the count drops below 1, so with overlapping vehicles
        /// they stay visible until the last trigger is left.
        /// </summary>
        private void OnTriggerExit(Collider col)
        {
            if (col.name == "Body(Clone)" || col.name == "Body" || col.name == "BodyBike")
            {
                detectVehicleCount -= 1;
                print(detectVehicleCount);
                if (detectVehicleCount < 1)
                {
                    isInArea = false;
                    EnterExitCar.SetActive(false);
                    EnterExitFree.SetActive(false);
                }
                AddRemoveTarget(col.GetComponent<DetectBody>().childs, false);
                bodies.Remove(col.transform);
            }
        }
    }
}
