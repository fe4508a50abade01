using UnityEngine;
using Xunit;

namespace MyGym.Tests.Libs
{
    [Collection("PlayerLoop")]
    public class LeanTweenTests
    {
        [Fact]
        public void DelayedTweenCompletesOnlyAfterDelayAndTime()
        {
            var go = new GameObject("leaned");
            float start = Time.time, completedAt = -1f;
            var id = LeanTween.moveLocal(go, new Vector3(10f, 0f, 0f), 0.5f).setDelay(0.5f).setOnComplete(() => completedAt = Time.time).id;

            while (Time.time < start + 0.45f) PlayerLoop.RunFrame(0.1f);
            Assert.Equal(0f, go.transform.localPosition.x);
            Assert.True(LeanTween.isTweening(id));

            while (Time.time < start + 1.2f) PlayerLoop.RunFrame(0.1f);
            Assert.InRange(completedAt - start, 0.99f, 1.2f);
            Assert.False(LeanTween.isTweening(go));
            Assert.Equal(10f, go.transform.localPosition.x, 3);
            Object.DestroyImmediate(go);
        }
    }
}
