using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Xunit;

namespace MyGym.Tests.Libs
{
    [Collection("PlayerLoop")]
    public class DOTweenTests
    {
        [Fact]
        public void TweenReachesItsEndValueAndCompletesAfterItsDuration()
        {
            var go = new GameObject("tweened");
            bool completed = false;
            go.transform.DOScale(2f, 1f).SetEase(Ease.Linear).OnComplete(() => completed = true);

            for (int i = 0; i < 5; i++) PlayerLoop.RunFrame(0.1f);
            Assert.False(completed);
            Assert.InRange(go.transform.localScale.x, 1.4f, 1.6f);

            for (int i = 0; i < 6; i++) PlayerLoop.RunFrame(0.1f);
            Assert.True(completed);
            Assert.Equal(2f, go.transform.localScale.x, 3);
            Object.DestroyImmediate(go);
        }

        [Fact]
        public void SequencePlaysItsPartsInOrderThenCompletes()
        {
            var log = new List<string>();
            float value = 0f;
            var seq = DOTween.Sequence();
            seq.Append(DOTween.To(() => value, v => value = v, 1f, 0.5f).OnComplete(() => log.Add("tween")));
            seq.AppendCallback(() => log.Add("callback"));
            seq.AppendInterval(0.3f);
            seq.OnComplete(() => log.Add("sequence"));

            for (int i = 0; i < 7; i++) PlayerLoop.RunFrame(0.1f);
            Assert.Equal(new[] { "tween", "callback" }, log);
            Assert.Equal(1f, value);

            for (int i = 0; i < 3; i++) PlayerLoop.RunFrame(0.1f);
            Assert.Equal(new[] { "tween", "callback", "sequence" }, log);
        }
    }
}
