/*
 * Describes one animated camera move, with an optional target position, yaw and zoom, and plays it
 * on a CameraController as a DOTween Sequence. All its tweens start at time 0 and share one
 * duration. Each tween step calls the controller with InputOrigin.AutoMove, which passes the
 * manual-input lock. Finishing or Interrupt marks the move Completed and reports success or
 * failure through OnComplete.
 */
using System;
using DG.Tweening;
using GalraLio.Utils;
using UnityEngine;

namespace GalraLio.MyGym.View.CameraHelpers
{
    public class CameraMovement
    {
        public Vector3? Position { get; set; }
        public float? Rotation { get; set; }
        public float? Zoom { get; set; }

        public Action<bool> OnComplete { get; set; }
        public bool IgnoreOldCallback { get; set; }
        public bool Interruptable { get; set; }
        public float? Duration { get; set; }
        private Sequence sequence;
        private CameraController camera;
        public float SpeedUnitsPerSecond { get; set; } = 5;
        public float MaxDuration { get; set; } = 1;
        public bool Completed { get; private set; }

        public bool CanBeInterrupted
        {
            get { return Interruptable || Completed; }
        }

        public Sequence PerformOn(CameraController camera)
        {
            this.camera = camera;
            sequence = DOTween.Sequence();
            var duration = CalculateDuration();
            
            if (Position.HasValue)
            {
                var initialPosDelta = camera.PositionDelta;
                // The target is expressed as a PositionDelta: the position's offset from the
                // current look-at point plus the current delta. Example: look-at (5,0,5), delta
                // (5,0,5) and Position (8,0,5) give an actualTarget of (8,0,5).
                var actualTarget = Position.Value - camera.LookAtPoint + initialPosDelta;
                sequence.Insert(0f,
                    DOVirtual.Float(0f, 1f, duration, value => { camera.TryUpdatePositionDelta(Vector3.Lerp(initialPosDelta, actualTarget, value), InputOrigin.AutoMove); }));
            }

            if (Rotation.HasValue)
            {
                var initialRotation = camera.RotationAngle.NormalizedAngle();
                var targetRotation = Rotation.Value.NormalizedAngle();
                sequence.Insert(0f,
                    DOVirtual.Float(initialRotation, targetRotation, duration, value => camera.RotateTo(value, InputOrigin.AutoMove)));
            }

            if (Zoom.HasValue)
            {
                var initialZoom = camera.CurrentZoomValue;
                var targetZoom = Mathf.Clamp01(Zoom.Value);
                sequence.Insert(0f,
                    DOVirtual.Float(initialZoom, targetZoom, duration, value => camera.TryUpdateZoom(value, InputOrigin.AutoMove)));
            }

            sequence.Play();
            // Interrupt kills the sequence without completing it, so this callback runs only for a
            // move that finished on its own.
            sequence.OnComplete(() =>
            {
                Completed = true;
                OnComplete?.Invoke(true);
            });
            return sequence;
        }

        /// <summary>
        /// Fires OnComplete(false) before killing the sequence, unless ignoreOldCallback is set.
        /// Completed becomes true, so CanBeInterrupted no longer blocks a replacement.
        /// </summary>
        public void Interrupt(bool ignoreOldCallback)
        {
            Completed = true;
            
            if(!ignoreOldCallback)
                OnComplete?.Invoke(false);
            sequence?.Kill(false);
        }
        
        /// <summary>
        /// Needs camera, so PerformOn assigns it first. Position moves take distance divided by
        /// SpeedUnitsPerSecond, capped at MaxDuration and floored at 0.5 s, and ignore Duration;
        /// for example, 2 units at 5 u/s gives 0.4 s, which is raised to 0.5 s. Without a position,
        /// Duration is used if set, otherwise 0.5 s.
        /// </summary>
        private float CalculateDuration()
        {
            if (Position.HasValue)
            {
                var move = (Position.Value - camera.LookAtPoint).magnitude;
                var posDuration = Mathf.Clamp(move / SpeedUnitsPerSecond, 0f, MaxDuration);
                return Mathf.Max(posDuration, 0.5f);
            }
            if (Duration.HasValue)
                return Duration.Value;
            return 0.5f;
        }
    }
}
