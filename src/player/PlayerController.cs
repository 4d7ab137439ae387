/*
 * Drives the player from input: moving a NavMeshAgent, turning the figurine, switching walk and
 * tool animations and starting camera turns. Move input is scaled and rotated to match the
 * camera's yaw. That yaw index arrives through the callback PlayerCameraController calls after
 * each turn. Trigger contacts feed PlayerInteractions, which keeps the list of objects in range,
 * updates the canvas pin point and stops the matching activity when an object leaves.
 * PlayerAniTools wraps the animator parameters that both classes read and set. The input actions
 * live in one static GeneralControls. The handlers subscribed in Awake are removed in OnDestroy,
 * and OnEnable and OnDisable switch the whole control set on and off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using core;
using core.ui;
using general.managers;
using input;
using Utility.Lockers;
using logic;
using logic.crafting.data;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.InputSystem;
using Utilities;
using Utilities.tools;
using world.data;
using world.land.environment;
using world.land.environment.craft.subsys;
using world.land.environment.enums;

namespace player
{
    public class PlayerController : MonoBehaviour
    {
        static readonly int WalkAniBool = Animator.StringToHash("Walk");
        float _modX;
        float _modY;
        Vector2 _delta;
        NavMeshAgent _navAgent;
        static GeneralControls _controls;
        /// <summary>
        /// Created on first use and shared across all instances, so enabling or disabling it
        /// affects every listener.
        /// </summary>
        public static GeneralControls Controls => _controls ??= new GeneralControls();
        Transform _tf;
        
        public event Action<Crust.Player.PowerModule.PowerFactor, bool> OnToolUse;

        [SerializeField] float editorSpeedMp = 0.01f;
        [SerializeField] float speedMp = 0.01f;
        [SerializeField] float currentOrientation = 315f;
        
        Transform _figAnchor;
        public VirtualBackpackBase PlayerBackpack => _virtualBackpack;
        /// <summary>
        /// The backpack holds 10 items in total and is created with the object, so it exists before
        /// Awake hands it to PlayerInteractions and the canvas.
        /// </summary>
        readonly VirtualBackpackBase _virtualBackpack = new VirtualBackpack(10, 1f, "Player's Backpack");
        /// <summary>
        /// The key is the camera orientation index and the value is the angle move input is rotated
        /// by. Each value equals 360 minus that index's camera yaw, e.g. index 0 with yaw 315 maps
        /// to 45.
        /// </summary>
        Dictionary<int, float> _moveAdjust = new()
        {
            {0, 45f},
            {3, 315f},
            {2, 225f},
            {1, 135f},
        };

        int _moveAdjustId;
        PlayerCameraController _playerCamControl;
        private float _actualSpeedMp;
        TMPro.TMP_InputField _dbgInputField;
        public TMPro.TMP_InputField dbgInput;
        TMPro.TMP_InputField DbgSpeedInput => dbgInput;
        Animator _figAni;

        public event Action OnLightToggle;
        bool _smRot;

        void Awake()
        {
            // A static handle to the player; if several instances wake, the last one to do so is
            // kept.
            main = this;
            Application.targetFrameRate = 60;
            _tf = transform;
            _navAgent = GetComponent<NavMeshAgent>();

            _figAnchor = _tf.FindTransform("FigurineAnchor");

            // These are removed again in OnDestroy, because the static Controls would otherwise
            // keep calling into a destroyed player.
            Controls.player.Movement.performed += PerfMove;
            Controls.player.Movement.canceled += CancelMove;
            Controls.player.LightToggle.performed += ToggleLight;
            Controls.player.CamRotation.performed += RotateCamByInput;
            _figAni = GetComponentInChildren<Animator>();
            // The speed is copied once here, so changes to speedMp after Awake do not affect
            // movement.
            _actualSpeedMp = speedMp;
            _playerCamControl = new PlayerCameraController(_tf.FindTransform("Camera_Anchor"), UpdOrientation);
            StartCoroutine(DelayedSetup_C());
            
            // This must come after _figAni is fetched, because the interactions keep that animator
            // reference.
            _playerInteractions = new PlayerInteractions(
                _virtualBackpack, 
                _figAni, 
                GameManager.MiningProcess);
        }

        void ToggleLight(InputAction.CallbackContext obj)
        {
            if (Locker.Interactions.Locked) return;
            OnLightToggle?.Invoke();
        }

        /// <summary>
        /// Waits for the canvas singleton to exist before handing it the backpack, since it may
        /// wake after this object.
        /// </summary>
        IEnumerator DelayedSetup_C()
        {
            yield return new WaitUntil(() => GameCanvasScript.instance != null);
            GameCanvasScript.instance.LateInit(_virtualBackpack);
        }

        void OnEnable() => Controls.Enable();

        void OnDisable() => Controls.Disable();

        void CancelMove(InputAction.CallbackContext ctx) => _delta = Vector2.zero;

        void PerfMove(InputAction.CallbackContext ctx)
        {
            // While movement is locked, input clears any stored delta instead of being ignored, so
            // the player stops.
            if (Locker.Movement.Locked)
            {
                CancelMove(ctx);
                return;
            }
            _delta = ctx.ReadValue<Vector2>() * _actualSpeedMp;
            // For example, input (0, 1) at speed 0.01 with index 0 rotates by 45 degrees to about
            // (-0.0071, 0.0071).
            _delta = RotateVector(_delta, _moveAdjust[_moveAdjustId]);
        }

        void RotateCamByInput(InputAction.CallbackContext ctx)
        {
            var dir = ctx.ReadValue<float>();
            // A value near 0 does nothing, a value near 1 turns right, and any other non-zero
            // value turns left.
            if (dir.Approx(0)) return;
            if (dir.Approx(1))
            {
                RotateCamRight();
            }
            else
            {
                RotateCamLeft();
            }
        }

        void Update()
        {
            if (_delta != Vector2.zero)
            {
                var mDir = new Vector3(_delta.x, 0f, _delta.y);
                // The stored delta is moved once per frame without scaling by frame time, so
                // distance per second follows the frame rate.
                _navAgent.Move(mDir);
                // The figurine turns at most 15 degrees per frame toward the move direction.
                _figAnchor.rotation = Quaternion.LookRotation(Vector3.RotateTowards(_figAnchor.forward, mDir,15*Mathf.PI / 180,0),Vector3.up);
                _figAni.SetBool(WalkAniBool, true);
            }
            else
            {
                _navAgent.isStopped = true;
                _figAni.SetBool(WalkAniBool, false);
            }
            
            // Each tool event fires only when the animator flag changes, not every frame it stays
            // on.
            if (_usingMultitool != PlayerAniTools.UsingMultiTool(_figAni))
            {
                _usingMultitool = PlayerAniTools.UsingMultiTool(_figAni);
                OnToolUse?.Invoke(Crust.Player.PowerModule.PowerFactor.SmallTool, _usingMultitool);
            }
            if (_usingDrill != PlayerAniTools.UsingDrill(_figAni))
            {
                _usingDrill = PlayerAniTools.UsingDrill(_figAni);
                OnToolUse?.Invoke(Crust.Player.PowerModule.PowerFactor.LargeTool, _usingDrill);
            }
        }

        bool _usingMultitool;
        bool _usingDrill;

        /// <summary>
        /// A counter-clockwise rotation by angleD degrees; (1, 0) at 90 gives about (0, 1).
        /// </summary>
        Vector2 RotateVector(Vector2 original, float angleD)
        {
            float ang = Mathf.PI/180 * angleD;
            float newX = (original.x * Mathf.Cos(ang)) - (original.y * Mathf.Sin(ang));
            float newY = (original.x * Mathf.Sin(ang)) + (original.y * Mathf.Cos(ang));
            return new Vector2(newX, newY);
        }

        /// <summary>
        /// Called by the camera controller after a turn. It stores the index so later move input is
        /// rotated by the new entry in _moveAdjust.
        /// </summary>
        void UpdOrientation(float oa, int id)
        {
            currentOrientation = oa;
            _moveAdjustId = id;
            Debug.Log($"New Orientation: {currentOrientation}, id: {_moveAdjustId}");
        }

        [ContextMenu("Rotate camera Left")]
        public void RotateCamLeft()
        {
            StartCoroutine(_playerCamControl.RotateLeft_C());
        }

        [ContextMenu("Rotate camera Right")]
        public void RotateCamRight()
        {
            StartCoroutine(_playerCamControl.RotateRight_C());
        }

        void LateUpdate()
        {
            CameraRotate();
        }

        /// <summary>
        /// A single touch only counts on its begin phase when it registers as a second or later
        /// tap.
        /// </summary>
        void CameraRotate()
        {
            if (Input.touchCount == 1)
            {
                Touch tc = Input.GetTouch(0);
                // A double tap within the outer 10% of the screen width rotates the camera toward
                // that side, once as the tap begins. Taps in the middle do nothing.
                if (tc.tapCount >= 2 && tc.phase == TouchPhase.Began)
                {
                    float touchPosX = tc.position.x;
                    float edge = 0.1f; //tapCorners
                    if (touchPosX < Screen.width * edge)
                        RotateCamLeft();
                    if (touchPosX > Screen.width * (1 - edge))
                        RotateCamRight();
                }
            }
        }

        /// <summary>
        /// Registers this entry with ReliableOnTriggerExit along with the OnTriggerExit handler,
        /// then tracks the collider's InterObject. A collider without one yields null, which the
        /// add skips.
        /// </summary>
        void OnTriggerEnter(Collider other)
        {
            ReliableOnTriggerExit.NotifyTriggerEnter(other, gameObject, OnTriggerExit);
            _playerInteractions.TryAddInterObject(other.GetComponentInParent<InterObject>());
        }
        void OnTriggerExit(Collider other)
        {
            ReliableOnTriggerExit.NotifyTriggerExit(other, gameObject);
            _playerInteractions.TryRemoveInterObject(other.GetComponentInParent<InterObject>());
        }

        void OnDestroy()
        {
            Controls.player.Movement.performed -= PerfMove;
            Controls.player.Movement.canceled -= CancelMove;
            Controls.player.LightToggle.performed -= ToggleLight;
            Controls.player.CamRotation.performed -= RotateCamByInput;
        }

        PlayerInteractions _playerInteractions;
        
        public static PlayerController main;

        public void Die()
        {
            // Locks input first so that no new move or interaction can restart an animation after
            // the flags below are cleared; a held stick's delta is dropped so Update stops moving.
            Locker.Interactions.Lock();
            Locker.Movement.Lock();
            _delta = Vector2.zero;
            _figAni.SetBool(WalkAniBool, false);
            _figAni.GenericAction(false);
            _figAni.MineResource(false);
            _figAni.MultiTool(false);
            _figAni.Die();
        }
    }

    /// <summary>
    /// Keeps the animator parameter hashes in one place, so the controller and PlayerInteractions
    /// read and set the same parameters.
    /// </summary>
    public static class PlayerAniTools
    {
        static readonly int DoSmth = Animator.StringToHash("DoSmth");
        static readonly int MineDrill = Animator.StringToHash("MineDrill");
        static readonly int WorkTool = Animator.StringToHash("WorkTool");
        static readonly int Death = Animator.StringToHash("Death");
        
        public static bool UsingMultiTool(this Animator ani) => ani.GetBool(WorkTool);
        public static bool UsingDrill(this Animator ani) => ani.GetBool(MineDrill);

        public static void GenericAction(this Animator ani, bool b) => ani.SetBool(DoSmth, b);
        public static void MineResource(this Animator ani, bool b) => ani.SetBool(MineDrill, b);
        public static void MultiTool(this Animator ani, bool b) => ani.SetBool(WorkTool, b);
        /// <summary>
        /// Only sets the death flag; nothing here clears it.
        /// </summary>
        public static void Die(this Animator ani) => ani.SetBool(Death, true);
    }

    public class PlayerInteractions
    {
        readonly VirtualBackpackBase _virtualBackpack;
        readonly Animator _figAni;

        readonly IMiningProcess _miningProcess;

        PlayerController _playerController;
        float _ts;
        List<InterObject> _interObjects = new();

        public PlayerInteractions(
            VirtualBackpackBase virtualBackpack, 
            Animator figAni, 
            IMiningProcess miningProcess)
        {
            _virtualBackpack = virtualBackpack;
            _figAni = figAni;
            _miningProcess = miningProcess;
        }

        /// <summary>
        /// Null and duplicate objects are skipped, so the canvas and INeedPerson are told only once
        /// per object entering range.
        /// </summary>
        public void TryAddInterObject(InterObject interObj)
        {
            if (!interObj)
                return;
            if (!_interObjects.Contains(interObj))
            {
                _interObjects.Add(interObj);
                Debug.Log($"InterObject Type: {interObj.GetType()}, all objects in range: \n{_interObjects.Print("\n")}");
                var boundsOffset = GetObjBoundsOffset();
                var gcs = GameCanvasScript.instance;
                Debug.Log($"TryAddInterObject gcs: {gcs}");
                // The canvas gets the full list of objects in range and the shared offset, plus a
                // data pack for the object just added.
                gcs.SetInterPinPoint(_interObjects, boundsOffset, GenInterDataPack(interObj));

                if (interObj is INeedPerson needPerson)
                {
                    needPerson.HasPerson(true);
                }
            }
        }

        InterDataPack GenInterDataPack(InterObject interObj)
        {
            return new InterDataPack(interObj, _virtualBackpack, _figAni);
        }

        /// <summary>
        /// Returns the offset from the first object's position to the centre of a box around every
        /// object's position. Objects at (0,0,0) and (2,0,4) give (1,0,2), and an empty list gives
        /// zero.
        /// </summary>
        Vector3 GetObjBoundsOffset()
        {
            if (_interObjects.Count == 0)
                return Vector3.zero;
            
            var pos = _interObjects.First().transform.position;
            var bounds = new Bounds(pos, Vector3.zero);
            if (_interObjects.Count > 1)
            {
                foreach (var io in _interObjects.Skip(1))
                {
                    bounds.Encapsulate(io.transform.position);
                }
            }

            return bounds.center - pos;
        }

        public void TryRemoveInterObject(InterObject interObj)
        {
            if (!interObj)
                return;
            // The canvas is refreshed below even if the object was not in the list.
            _interObjects.TryRemove(interObj);
            Debug.Log($"InterObject Type: {interObj.GetType()}, all objects in range: \n{_interObjects.Print("\n")}");
            
            var boundsOffset = GetObjBoundsOffset();
            GameCanvasScript.instance.SetInterPinPoint(
                interObjects: _interObjects,
                offset: boundsOffset,
                dataPack: GenInterDataPack(interObj));

            switch (interObj.GetInterType())
            {
                case InterObjectType.Generic:
                case InterObjectType.Storage:
                case InterObjectType.SmelterForge:
                case InterObjectType.Workbench:
                    _figAni.GenericAction(false);
                    break;
                case InterObjectType.OreNode:
                    // The cast requires ore nodes to be ResourceNodeBase and throws
                    // InvalidCastException otherwise. The callback lets the mining process set the
                    // drill animation flag.
                    _miningProcess.StopMining(
                        (ResourceNodeBase) interObj,
                        _virtualBackpack,
                        onStartMine => _figAni.MineResource(onStartMine));
                    break;
                case InterObjectType.ConstructionSite:
                case InterObjectType.Worksite:
                    _figAni.MultiTool(false);
                    // Work and construction sites end the tool animation and also drop their link,
                    // while the generic group only clears the action flag.
                    interObj.BreakConnection();
                    break;
                default:
                    interObj.BreakConnection();
                    break;
            }

            if (interObj is INeedPerson needPerson)
            {
                needPerson.HasPerson(false);
            }
        }
    }
}
