/*
 * Drives a rig-style game camera. cameraSetupTransform holds the look-at point, yaw and pitch,
 * while this object's local position is pushed back along local z by a distance taken from a zoom
 * curve. Input and CameraMovement tweens feed targets through TryUpdatePositionDelta,
 * TryUpdateZoom and RotateBy/RotateTo. Update then lerps the rig toward defaultPos + PositionDelta
 * and reapplies zoom distance and pitch every frame. Animate keeps one current CameraMovement and
 * interrupts it before starting another. A separate stash path tweens this object with LeanTween
 * to a pose and back, and suspends zoom and rotation while it does.
 */
using System;
using UnityEngine;
using DG.Tweening;
using JetBrains.Annotations;
using GalraLio.MyGym.Logic.Core;
using GalraLio.Utils;

namespace GalraLio.MyGym.View.CameraHelpers
{
    public class CameraController : MonoBehaviour, IGameCamera
    {
        [SerializeField]
        [EditorAssigned]
        protected Transform cameraSetupTransform;

        [EditorAssigned] [SerializeField] private Camera uiCamera;

        public Camera UiCamera
        {
            get { return uiCamera; }
        }

        /// <summary>
        /// Set in Awake and cleared in OnDestroy only if it still points at this component, so the
        /// most recently awakened controller wins.
        /// </summary>
        public static IGameCamera instance;

        public event OnCameraMoveEvent OnCameraMoveEvent;

        [SerializeField]
        public LayerMask ignoreMovementOverLayers;

        [Serializable]
        public struct CameraMove
        {
            public float twistThreshold;
            public float pinchThreshold;
            public float moveMultiplier;
            [Range(1.0f, 25.0f)]
            public float smoothness;
            public float moveThreshold;
        };
        
        [Serializable]
        public struct CameraZoom
        {
            public float zoomMultiplier;
            public AnimationCurve zoomDistanceCurve;
            public AnimationCurve zoomRotationCurve;
        };

        [Serializable]
        public struct CameraRotation
        {
            public float rotationSpeed;
            [Range(0.0f,359.0f)]
            public float rotationAngle;
        };

        [SerializeField]
        public CameraMove cameraMove;

        [SerializeField] 
        public CameraZoom cameraZoom;

        [SerializeField] 
        public CameraRotation cameraRotation;
        
        /// <summary>
        /// These are the bounds TryUpdateZoom clamps to. LimitCameraZoom narrows them, and
        /// ResetZoomLimits restores the full 0..1 range.
        /// </summary>
        private float minZoom = 0.0f;
        private float maxZoom = 1.0f;

        private float inertionRotate;
        [SerializeField]
        protected float centrationRadius;

        
        /// <summary>
        /// cameraOrigin and cameraMovementRadius define the sphere that TryUpdatePositionDelta
        /// clamps the rig position into.
        /// </summary>
        [EditorAssigned]
        [Tooltip("Used as center of bounding sphere")]
        [SerializeField]
        private Vector3 cameraOrigin;

        [EditorAssigned]
        [SerializeField]
        private float cameraMovementRadius;
        
        /// <summary>
        /// Each frame this value is mapped through zoomDistanceCurve to camera distance and through
        /// zoomRotationCurve to pitch.
        /// </summary>
        [Range(0.0f, 1.0f)]
        [SerializeField]
        [Tooltip("Ranged from 0 (camera far from ground) to 1 (camera close to ground)")]
        protected float currentZoomValue;
        
        private Camera selfCamera;
        /// <summary>
        /// True while a stash or unstash tween runs. It blocks zoom matching, rotation and a second
        /// unstash.
        /// </summary>
        private bool stashMovementOn;

        public struct TStates
        {
            public bool dragEquip { get; set; }
            public bool windowOpened { get; set; }
            public bool ManualInputForbidden { get; set; }
        }

        public TStates states;
        private bool ignoreCameraMovement;
        /// <summary>
        /// The rig position captured in Awake. PositionDelta is always measured from this position,
        /// not from the current one.
        /// </summary>
        private Vector3 defaultPos;
        /// <summary>
        /// Rig travel accumulated since the last Flush. Its magnitude is reported as moveDistance.
        /// </summary>
        private Vector3 totalMove = Vector3.zero;
        private CameraMovement currentAutoMove;

        #region debug/testing log
        public event OnCameraZoomEvent onCameraZoomEvent;

        public event Action onCameraDualTouchEvent;
        
        public float CurrentZoomValue
        {
            get { return currentZoomValue; }
        }

        public event Action onMoveTransformComplete;
        public event Action onTransformUnstashComplete;
        private Vector3 stashPosition;
        private Vector3 stashRotation;
        private float stashTimeOut;

        public float moveDistance { get; private set; }

        public Vector3 PositionDelta { get; private set; }

        public bool mainCameraOn
        {
            set { SetMainCamera(value); }
        }

        public int CameraCullingMask
        {
            get { return selfCamera != null ? selfCamera.cullingMask : 0; }
            set
            {
                if (selfCamera != null)
                {
                    selfCamera.cullingMask = value;
                }
            }
        }

        /// <summary>
        /// A stashPosition of Vector3.zero is the not-stashed marker, and UnstashIfStashed sets it
        /// back to zero.
        /// </summary>
        public bool IsCameraStashed
        {
            get { return stashPosition != Vector3.zero; }
        }

        public float RotationAngle { get; private set; }

        public bool IsAutoMoving
        {
            get { return false; }
        }

        public Vector3 LookAtPoint
        {
            get { return cameraSetupTransform.position; }
        }

        /// <summary>
        /// When either dragEquip or windowOpened is set, Update stops smoothing the rig and keeps
        /// resetting the travel counters.
        /// </summary>
        public bool MovementAllowed
        {
            get { return !states.dragEquip && !states.windowOpened; }
        }

        private Plane plane;

        #endregion

        public void LimitCameraZoom(float min, float max)
        {
            minZoom = min;
            maxZoom = max;
        }

        public void ResetZoomLimits()
        {
            minZoom = 0f;
            maxZoom = 1f;
        }

        /// <summary>
        /// cameraSetupTransform must be assigned in the editor, because its position is read here
        /// as the base for every PositionDelta.
        /// </summary>
        private void Awake()
        {
            plane = new Plane(Vector3.up, Vector3.zero);
            selfCamera = GetComponent<Camera>();
            instance = this;
            defaultPos = cameraSetupTransform.position;
        }

        private void OnDestroy()
        {
            if (instance == (IGameCamera)this)
                instance = null;
        }

        /// <summary>
        /// A horizontal plane through the world origin. SetCameraTransform and
        /// GetWorldOffsetForNormalizedScreenPoint use it to find where rays hit the floor.
        /// </summary>
        Plane groundPlane = new Plane(Vector3.up, Vector3.zero);

        private void Start()
        {
            RotationAngle = cameraSetupTransform.eulerAngles.y;
        }

        [UsedImplicitly]
        public void Update()
        {
            if (MovementAllowed)
            {
                // Exponential smoothing: each frame closes the fraction smoothness * deltaTime of
                // the remaining gap. For example, smoothness 10 at 60 fps closes about 17% per
                // frame, and Lerp caps the fraction at 1.
                Vector3 newPos = Vector3.Lerp(cameraSetupTransform.transform.position,
                    (defaultPos + PositionDelta), cameraMove.smoothness * Time.deltaTime);
                // Overwriting PositionDelta with the smoothed position makes the next frame's
                // target equal to where the rig now is. The rig therefore keeps moving only while
                // callers keep supplying deltas each frame, as the CameraMovement tween does.
                PositionDelta = newPos - defaultPos;
                Vector3 posDelta = newPos - cameraSetupTransform.transform.position;
                // A squared step below 0.00001, which is about 0.003 units, counts as settled, so
                // the travel counters reset instead of reporting a move.
                if (posDelta.sqrMagnitude < 0.00001f)
                    Flush();
                else
                {
                    cameraSetupTransform.transform.position = newPos;
                    totalMove += posDelta;
                    moveDistance = totalMove.magnitude;
                    // Listeners receive the cumulative travel and whether it has passed
                    // moveThreshold.
                    OnCameraMoveEvent?.Invoke(moveDistance, moveDistance > cameraMove.moveThreshold);
                }
            }
            else
            {
                Flush();
            }

            // This runs even while movement is paused, so zoom distance and pitch follow
            // currentZoomValue every frame unless a stash is active.
            MatchPositionToZoomValue();
        }

        /// <summary>
        /// Sets the target offset from defaultPos, clamped so the rig stays within
        /// cameraMovementRadius of cameraOrigin. Manual input is refused while ManualInputForbidden
        /// is set. Any input that is not AutoMove must first interrupt the running CameraMovement
        /// and is refused if it cannot. Returns false when refused or when the target lands on the
        /// boundary. Example: cameraOrigin (0,0,0), radius 10, defaultPos (0,0,0) and delta
        /// (12,0,0) give PositionDelta (10,0,0) and a result of false.
        /// </summary>
        public bool TryUpdatePositionDelta(Vector3 delta, InputOrigin origin)
        {
            if (states.ManualInputForbidden && origin == InputOrigin.Manual)
                return false;
            if (origin == InputOrigin.AutoMove || TryInterruptAutoMove(false))
            {
                bool isOut = false;
                var newPos = defaultPos + delta;
                newPos -= cameraOrigin;
                newPos = Vector3.ClampMagnitude(newPos, cameraMovementRadius);
                if (newPos.magnitude.Equals(cameraMovementRadius))
                {
                    isOut = true;
                }
                newPos += cameraOrigin;
                PositionDelta = newPos - defaultPos;
                return !isOut;
            }
            return false;
        }

        /// <summary>
        /// Returns true when no move is running, when the running move has finished, or when it can
        /// be interrupted or forceInterrupt is set. In the last case the move is interrupted first,
        /// which fires its OnComplete(false) unless ignoreMoveCallback is set.
        /// </summary>
        private bool TryInterruptAutoMove(bool forceInterrupt, bool ignoreMoveCallback = false)
        {
            if (currentAutoMove != null && !currentAutoMove.Completed)
            {
                if (!currentAutoMove.CanBeInterrupted && !forceInterrupt)
                {
                    Debug.LogWarning("automove non-interruptable, ignoring request");
                    return false;
                }
                else
                {
                    currentAutoMove.Interrupt(ignoreMoveCallback);
                }
            }
            
            return true;
        }

        /// <summary>
        /// Returns the new DOTween Sequence, or null when a non-interruptible move is still running
        /// and forceInterrupt is false.
        /// </summary>
        public Sequence Animate(CameraMovement movement, bool forceInterrupt = false)
        {
            if (TryInterruptAutoMove(forceInterrupt, movement.IgnoreOldCallback))
            {
                currentAutoMove = movement;
                return currentAutoMove.PerformOn(this);
            }

            return null;
        }

        /// <summary>
        /// The Sequence from Animate is discarded here, and when Animate refuses, onComplete is
        /// never called.
        /// </summary>
        public void CenterCameraOn(Vector3 point, Action<bool> onComplete = null, bool ignoreOldCallback = false, bool interruptable = false)
        {
            Debug.Log($"centering on {point}");
            Animate(new CameraMovement()
            {
                Position = point, 
                OnComplete = onComplete, 
                IgnoreOldCallback = ignoreOldCallback, 
                Interruptable = interruptable
            });
        }

        /// <summary>
        /// Measures how far the point sits from the screen center, as a fraction of half the screen
        /// on each axis. If that exceeds centrationRadius, the rig recenters on a spot 0.5 units
        /// from the point, back toward the current look-at point. Otherwise, or when there is no
        /// camera, onComplete(false) runs at once. Example: on a 1920x1080 screen, a point at
        /// screen (1440,540) gives offset (480,0), relative (0.5,0) and length 0.5.
        /// </summary>
        public void FitToViewport(Vector3 position, Action<bool> onComplete = null)
        {
            if (selfCamera != null)
            {
                Vector2 screenCenter = new Vector2(Screen.width / 2f, Screen.height / 2f);
                Vector3 curPos = selfCamera.WorldToScreenPoint(position);
                var offset = new Vector2(curPos.x, curPos.y) - screenCenter;
                //derive relative offset between 0 ( screen center ) and 1 (some axis hit border).
                if (new Vector2(offset.x / (screenCenter.x), offset.y / (screenCenter.y)).magnitude >
                    centrationRadius)
                {
                    Vector3 targetPos = LookAtPoint;
                    Vector3 requesterDir = position - targetPos;
                    Vector3 bestPos = position - (requesterDir.normalized) * 0.5f;
                    CenterCameraOn(bestPos, onComplete);
                    return;
                }
            }

            onComplete?.Invoke(false);
        }

        /// <summary>
        /// Skipped while stashed or while a stash tween runs, so the LeanTween pose is not
        /// overwritten. Otherwise it sets the curve distance along local -z and reapplies pitch.
        /// </summary>
        private void MatchPositionToZoomValue()
        {
            if (stashPosition != Vector3.zero || stashMovementOn)
            {
                return;
            }

            var r3 = cameraZoom.zoomDistanceCurve.Evaluate(currentZoomValue);
            transform.localPosition = Vector3.back * r3;
            onCameraZoomEvent?.Invoke(r3);
            RotateForZoom();
        }

        /// <summary>
        /// This only stores the clamped value, and MatchPositionToZoomValue applies it in Update.
        /// For example, with limits 0.2..0.8, an input of 0.95 is stored as 0.8.
        /// </summary>
        public void TryUpdateZoom(float value, InputOrigin origin)
        {
            if (states.ManualInputForbidden && origin == InputOrigin.Manual)
                return;
            currentZoomValue = Mathf.Clamp(value, minZoom, maxZoom);
        }

        /// <summary>
        /// Yaws the rig about world up by value degrees and records the resulting yaw. The call is
        /// ignored while stashed or for forbidden manual input.
        /// </summary>
        public void RotateBy(float value, InputOrigin origin)
        {
            if (stashPosition != Vector3.zero || stashMovementOn)
            {
                return;
            }
            if (states.ManualInputForbidden && origin == InputOrigin.Manual)
                return;
            cameraSetupTransform.Rotate(Vector3.up, value, Space.World);
            RotationAngle = cameraSetupTransform.eulerAngles.y;
        }

        public void RotateTo(float angle, InputOrigin origin)
        {
            // Converts an absolute yaw into a relative step for RotateBy, so the same stash and
            // input guards apply.
            float targetAngle = angle.NormalizedAngle(), oldAngle = RotationAngle.NormalizedAngle();
            RotateBy(targetAngle - oldAngle, origin);
        }

        /// <summary>
        /// Pitch comes from zoomRotationCurve at the current zoom value, and yaw and roll are kept.
        /// </summary>
        private void RotateForZoom()
        {
            var val = cameraZoom.zoomRotationCurve.Evaluate(currentZoomValue);
            var angle = cameraSetupTransform.eulerAngles;
            cameraSetupTransform.eulerAngles = new Vector3(val, angle.y, angle.z);
        }

        /// <summary>
        /// The tag decides whether Camera.main returns this camera. selfCamera comes from Awake.
        /// </summary>
        public void SetMainCamera(bool value)
        {
            if (value)
                selfCamera.tag = "MainCamera";
            else
                selfCamera.tag = "Untagged";
        }

        /// <summary>
        /// Match camera if its arrived from different one
        /// </summary>
        public void SetCameraTransform(Transform otherTransform, bool ignoreZoom = false)
        {
            // Casts the other camera's forward ray onto the ground plane and makes the hit point
            // the new look-at point. If the ray misses the plane, nothing changes.
            float dist;
            Ray r2 = new Ray(otherTransform.position, otherTransform.forward);
            if (groundPlane.Raycast(r2, out dist))
            {
                cameraSetupTransform.position = r2.GetPoint(dist);
                // With ignoreZoom, pitch stays tied to the current zoom value and only yaw and
                // roll are copied. Otherwise the full rotation is copied.
                if (ignoreZoom)
                {
                    var currentRotation = otherTransform.rotation.eulerAngles;
                    cameraSetupTransform.eulerAngles = new Vector3(
                        cameraZoom.zoomRotationCurve.Evaluate(currentZoomValue), 
                        currentRotation.y, 
                        currentRotation.z);
                }
                else
                {
                    cameraSetupTransform.rotation = otherTransform.rotation;
                }
                RotationAngle = cameraSetupTransform.eulerAngles.y;
                selfCamera.transform.localRotation = Quaternion.identity;
                // With ignoreZoom, the distance is currentZoomValue itself. Otherwise it is the
                // ray's ground distance, clamped between the zoom-1 and zoom-0 curve distances.
                // selfCamera is on this object, so the next Update overwrites this position from
                // the zoom curve unless a stash is active.
                selfCamera.transform.localPosition = new Vector3(0, 0, -(ignoreZoom
                    ? currentZoomValue
                    : Mathf.Clamp(dist, cameraZoom.zoomDistanceCurve.Evaluate(1f),
                        cameraZoom.zoomDistanceCurve.Evaluate(0f))));
            }
        }

        /// <summary>
        /// Records the camera's world pose once, then tweens this object to pos and rotEuler over
        /// time seconds. Calling it again while a stash is recorded does nothing. timeOut is kept
        /// as the duration of the return tween.
        /// </summary>
        public void StashCameraTransformAndMoveTo(Vector3 pos, Vector3 rotEuler, float time, float timeOut)
        {
            if (IsAutoMoving)
                return;
            if (stashPosition == Vector3.zero)
            {
                stashPosition = selfCamera.transform.position;
                stashRotation = selfCamera.transform.transform.rotation.eulerAngles;
                stashTimeOut = timeOut;
                // Only the move tween clears stashMovementOn, and the rotation tween has the same
                // duration.
                LeanTween.move(gameObject, pos, time).setOnComplete(OnMoveComplete);
                LeanTween.rotate(gameObject, rotEuler, time);
                stashMovementOn = true;
            }
        }

        private void OnMoveComplete()
        {
            onMoveTransformComplete?.Invoke();
            stashMovementOn = false;
        }

        /// <summary>
        /// Does nothing while CameraMoveGuard(true) is in effect, while a stash tween is still
        /// running, or when no stash is recorded. Otherwise it tweens back over stashTimeOut and
        /// clears the record at once. IsCameraStashed then turns false immediately, while
        /// stashMovementOn keeps zoom and rotation suspended until the rotation tween ends.
        /// </summary>
        public void UnstashIfStashed()
        {
            if (!IsCameraStashed || _moveStashGuard)
                return;
            if (stashMovementOn)
                return;
            if (stashPosition != Vector3.zero)
            {
                LeanTween.move(gameObject, stashPosition, stashTimeOut).setOnComplete(onUnstashComplete);
                LeanTween.rotate(gameObject, stashRotation, stashTimeOut).setOnComplete(onUnstashRotateComplete);
                stashPosition = Vector3.zero;
                stashRotation = Vector3.zero;
                stashMovementOn = true;
            }
            else
            {
                Debug.LogError("UnstashCameraTransform : stashPosition == Vector3.zero");
            }
        }

        private void onUnstashRotateComplete()
        {
            stashMovementOn = false;
        }

        /// <summary>
        /// Fires when the return position tween ends. stashMovementOn is cleared by the rotation
        /// tween's callback instead.
        /// </summary>
        private void onUnstashComplete()
        {
            onTransformUnstashComplete?.Invoke();
        }

        private bool _moveStashGuard = false;
        public void CameraMoveGuard(bool status)
        {
            _moveStashGuard = status;
        }

        #region testing
        private void OnDrawGizmos()
        {
            Gizmos.color = Color.green;
            Gizmos.DrawWireSphere(LookAtPoint, 0.05f);
            Gizmos.DrawWireSphere(transform.position, 0.05f);
            Gizmos.DrawRay(transform.position, transform.forward * 3);
            Gizmos.DrawWireSphere(new Vector3(cameraOrigin.x, 0f, cameraOrigin.z), cameraMovementRadius);
        }
        #endregion
        
        /// <summary>
        /// Returns the ground-plane offset from the point under a normalized screen point (0..1 per
        /// axis) to the point under the screen center, or zero if either ray misses the plane. It
        /// uses Camera.main, so the result depends on which camera carries the MainCamera tag.
        /// </summary>
        public Vector3 GetWorldOffsetForNormalizedScreenPoint(Vector2 screenPoint)
        {
            Ray r1 = Camera.main.ScreenPointToRay(new Vector3(Screen.width * screenPoint.x, Screen.height * screenPoint.y, 0));
            Ray r2 = Camera.main.ScreenPointToRay(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0));

            float dist1, dist2;
            if (groundPlane.Raycast(r1, out dist1) && groundPlane.Raycast(r2, out dist2))
            {
                Vector3 p1 = r1.GetPoint(dist1);
                Vector3 p2 = r2.GetPoint(dist2);
                return p2 - p1;
            }

            return Vector3.zero;
        }

        /// <summary>
        /// Resets the travel counters, so OnCameraMoveEvent measures from the start of the next
        /// movement.
        /// </summary>
        private void Flush()
        {
            moveDistance = 0f;
            totalMove = Vector3.zero;
        }
    }
}
