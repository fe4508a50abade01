/*
 * Extension helpers for the Unity UI layer: DOTween fades and scale punches, EasyTouch gesture
 * helpers, a PlayMaker lookup, editor-aware destruction and hide flags, and a few sequence and
 * random utilities.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using HedgehogTeam.EasyTouch;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using AnimationCurve = UnityEngine.AnimationCurve;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace GalraLio.Utils
{
    public static class Extensions
    {
        /// <summary>
        /// A shared System.Random used by RandomEnumValue, separate from the UnityEngine.Random
        /// that FromRange uses.
        /// </summary>
        private static System.Random rnd = new System.Random();
        public static Tweener FadeIn(this CanvasGroup cg, float duration)
        {
            // The object is activated and zeroed first, so the tween always runs from transparent
            // to opaque.
            cg.gameObject.SetActive(true);
            cg.alpha = 0;
            return DOTween.To(() => cg.alpha, value => cg.alpha = value, 1, duration);
        }

        [CanBeNull]
        public static PlayMakerFSM GetPlayMakerFsmByName(this GameObject gameObject, string fsmName)
        {
            // Returns the first FSM whose name matches exactly, or null when none does.
            return gameObject.GetComponents<PlayMakerFSM>().FirstOrDefault(playMakerFsm => playMakerFsm.FsmName == fsmName);
        }

        public static Tweener FadeOut(this CanvasGroup cg, float duration)
        {
            // Alpha is forced to 1 when the tween starts rather than when it is created, so a
            // delayed fade still begins fully visible.
            var tweener = DOTween.To(() => cg.alpha, value => cg.alpha = value, 0, duration).OnStart(() => cg.alpha = 1);
            tweener.OnComplete(() =>
            {
                // Deactivates the object at the end, the reverse of FadeIn's activation.
                cg.gameObject.SetActive(false);
            });
            return tweener;
        }

        public static bool IsTouchDown(this Gesture gesture)
        {
            //since when gesture is new Vector2 is same as previous
            return gesture.startPosition == gesture.position;
        }

        public static void ExecuteInNextFrame(this MonoBehaviour go, Action action)
        {
            // Runs as a coroutine on go, so the action is lost if go is disabled or destroyed
            // before the next frame.
            go.StartCoroutine(NextFrameCoroutine(action));
        }

        private static IEnumerator NextFrameCoroutine(Action action)
        {
            yield return null;

            action?.Invoke();
        }

        public static void DestroyNowOrLater(this GameObject go)
        {
            // Destroy waits until the end of the frame in play mode, while edit mode needs
            // DestroyImmediate.
            if (Application.isPlaying)
                Object.Destroy(go);
            else
                Object.DestroyImmediate(go);
        }

        public static RectTransform rectTransform(this Component cp)
        {
            // Returns null when the transform is not a RectTransform.
            return cp.transform as RectTransform;
        }

        public static Vector3 ToWorldPointOnCanvas(this Gesture gesture, Canvas canvas, Camera camera)
        {
            Vector3 worldPoint;
            // Projects the gesture's screen position onto the canvas rectangle's plane in world
            // space.
            RectTransformUtility.ScreenPointToWorldPointInRectangle(canvas.rectTransform(), gesture.position, camera,
                out worldPoint);
            return worldPoint;
        }

        public static float NormalizedAngle(this float angle)
        {
            // Wraps the angle into (-180, 180]. For example, 540 becomes 180, -180 becomes 180,
            // and -190 becomes 170.
            while (angle <= -180f || angle > 180f)
            {
                if (angle > 180f)
                {
                    angle -= 360.0f;
                }
                if (angle <= -180f)
                {
                    angle += 360.0f;
                }
            }
            return angle;
        }

        public static void SetNoSaveFlags(this GameObject go, bool recursive = true)
        {
            // Only editor objects change; play mode leaves their flags untouched.
            if (Application.isPlaying)
                return;

            var t = go.transform;

            // Keeps generated objects out of saved scenes and builds and makes them read-only in
            // the inspector.
            go.hideFlags = go.hideFlags | HideFlags.DontSaveInBuild | HideFlags.DontSaveInEditor | HideFlags.NotEditable;
            t.hideFlags = t.hideFlags | HideFlags.DontSaveInBuild | HideFlags.DontSaveInEditor | HideFlags.NotEditable;

            if (recursive)
            {
                var childCount = t.childCount;
                for (var i = 0; i < childCount; i++)
                {
                    var child = t.GetChild(i);
                    if (child == null || child.gameObject == null)
                        continue;
                    // The recursive call uses the default true, so the whole subtree is flagged.
                    SetNoSaveFlags(child.gameObject);
                }
            }
        }

        public static Tween DoPunch(this GameObject g, float size, float duration)
        {
            // Scales to size and back through one yoyo pair of loops. The two-argument Vector3
            // sets z scale to 0.
            return g.transform.DOScale(new Vector3(size, size), duration).SetLoops(2, LoopType.Yoyo);
        }

        public static void ColorMaterials(this GameObject go, Color color)
        {
            foreach (var rend in go.GetComponentsInChildren<MeshRenderer>())
            {
                // A property block sets _Color per renderer without creating material instances,
                // and it replaces any block already on that renderer.
                var propertyBlock = new MaterialPropertyBlock();
                propertyBlock.SetColor(Shader.PropertyToID("_Color"), color);
                rend.SetPropertyBlock(propertyBlock);
            }
        }

        /// <summary>
        /// Evaluates lazily, keeping the first element for each key under the key type's default
        /// equality and skipping later duplicates.
        /// </summary>
        public static IEnumerable<TSource> DistinctBy<TSource, TKey> (this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)        {
            var seenKeys = new HashSet<TKey>();
            foreach (var element in source)            {
                if (seenKeys.Add(keySelector(element)))                {
                    yield return element;                }
            }        }
        public static Tweener Punch(this Transform transform, float scale = 1f, float size = 0.2f, float duration = 0.5f)
        {
            // Kills running tweens without completing them and resets the scale, so repeated
            // punches do not stack.
            transform.DOKill(false);
            transform.localScale = Vector3.one * scale;
            return transform.DOPunchScale(Vector3.one * size, duration, 1);
        }

        public static float FromRange(this Vector2 range)
        {
            // Picks a uniform value between range.x and range.y. For example, (2, 6) with a
            // Random.value of 0.25 gives 3.
            return range.x + Random.value * (range.y - range.x);
        }
        
        public static IEnumerable<T> NotNullOnly<T>(this IEnumerable<T> enumerable) where T : class
        {
            // A null source yields an empty sequence rather than throwing.
            if (enumerable == null) yield break;

            foreach (T item in enumerable)
            {
                if (item != null)
                    yield return item;
            }
        }

        public static T RandomEnumValue<T>()
        {
            var v = Enum.GetValues(typeof (T));
            // Picks a uniform index into the enum's values; an enum with no members makes
            // GetValue(0) throw.
            return (T)v.GetValue(rnd.Next(v.Length));
        }
    }
}
