using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Xunit;

namespace MyGym.Tests.Libs
{
    [Collection("PlayerLoop")]
    public class DOTweenTests
    {
        // Time is measured on the engine clock, so frames run by other tests only move both sides alike.
        private static void RunUntil(float time) { while (Time.time < time) PlayerLoop.RunFrame(0.1f); }

        [Fact]
        public void TweenReachesItsEndValueAndCompletesAfterItsDuration()
        {
            var go = new GameObject("tweened");
            float start = Time.time, completedAt = -1f;
            go.transform.DOScale(2f, 1f).SetEase(Ease.Linear).OnComplete(() => completedAt = Time.time);

            RunUntil(start + 0.5f);
            Assert.Equal(-1f, completedAt);
            Assert.InRange(go.transform.localScale.x, 1.3f, 1.7f);

            RunUntil(start + 1.2f);
            Assert.InRange(completedAt - start, 0.99f, 1.2f);
            Assert.Equal(2f, go.transform.localScale.x, 3);
            Object.DestroyImmediate(go);
        }

        [Fact]
        public void SequencePlaysItsPartsInOrderThenCompletes()
        {
            var log = new List<string>();
            float value = 0f, start = Time.time;
            var seq = DOTween.Sequence();
            seq.Append(DOTween.To(() => value, v => value = v, 1f, 0.5f).OnComplete(() => log.Add("tween")));
            seq.AppendCallback(() => log.Add("callback"));
            seq.AppendInterval(0.3f);
            seq.OnComplete(() => log.Add("sequence"));

            RunUntil(start + 0.65f);
            Assert.Equal(new[] { "tween", "callback" }, log);
            Assert.Equal(1f, value);

            RunUntil(start + 0.95f);
            Assert.Equal(new[] { "tween", "callback", "sequence" }, log);
        }
    }
}
