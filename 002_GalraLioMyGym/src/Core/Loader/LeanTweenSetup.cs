/*
 * Sets LeanTween's tween capacity when the object wakes and offers a debug dump of running tweens.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GalraLio.MyGym.Core.Loader
{
    public class LeanTweenSetup : MonoBehaviour
    {
        [SerializeField] protected int leanTweenMaxTweens = 500;

        private void Awake()
        {
            // Zero or a negative value leaves LeanTween's own initialization alone.
            if (leanTweenMaxTweens > 0)
            {
                LeanTween.init(leanTweenMaxTweens);
            }
        }

        public static void DumpLeanTweenStats()
        {
            var tweensRunning = LeanTween.tweensRunning;
            if (tweensRunning > 0)
                Debug.LogWarningFormat("LeanTween stats: {0}/{1}.", tweensRunning, LeanTween.maxSimulataneousTweens);

            var leanTweenType = typeof(LeanTween);
            if (leanTweenType == null)
                return;
            // LeanTween keeps its tween array in a private static field named "tweens", so it is
            // read through reflection. A missing field or array ends the dump quietly.
            var tweensField = leanTweenType.GetField("tweens", BindingFlags.NonPublic | BindingFlags.Static);
            if (tweensField == null)
                return;

            var tweens = (LTDescr[]) tweensField.GetValue(null);
            if (tweens == null)
                return;

            // Slots up to maxSearch are walked, and each toggled one is logged with the scene path
            // of its transform, falling back to its RectTransform or "<null>".
            for (int i = 0; i <= LeanTween.maxSearch; i++)
            {
                if (tweens[i].toggle)
                {
                    var tween = tweens[i];
                    string target = tween.trans ? tween.trans.GetScenePath() :
                                        tween.rectTransform ? ((Transform)tween.rectTransform).GetScenePath() :
                                            "<null>";
                    Debug.LogWarningFormat("LeanTween running: [{0}]: {1}", i, target);
                }
            }
        }
    }
}
