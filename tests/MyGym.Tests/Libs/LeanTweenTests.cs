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
            bool completed = false;
            var id = LeanTween.moveLocal(go, new Vector3(10f, 0f, 0f), 0.5f).setDelay(0.5f).setOnComplete(() => completed = true).id;

            for (int i = 0; i < 5; i++) PlayerLoop.RunFrame(0.1f);
            Assert.Equal(0f, go.transform.localPosition.x);
            Assert.True(LeanTween.isTweening(id));

            for (int i = 0; i < 6; i++) PlayerLoop.RunFrame(0.1f);
            Assert.True(completed);
            Assert.False(LeanTween.isTweening(go));
            Assert.Equal(10f, go.transform.localPosition.x, 3);
            Object.DestroyImmediate(go);
        }
    }
}
