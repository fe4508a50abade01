using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace MyGym.Tests.EngineUi
{
    /// <summary>Behaviours register with the static frame loop, so this shares its collection.</summary>
    [Collection("PlayerLoop")]
    public class ButtonClickTests
    {
        [Fact]
        public void MouseClickOnButtonLabelReachesOnClickListener()
        {
            var eventSystem = new GameObject("EventSystem", typeof(EventSystem), typeof(StandaloneInputModule));
            var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas), typeof(GraphicRaycaster));
            var buttonGo = new GameObject("Button", typeof(RectTransform), typeof(Image), typeof(Button));
            buttonGo.transform.SetParent(canvas.transform, false);
            ((RectTransform)buttonGo.transform).sizeDelta = new Vector2(200, 100);
            var label = new GameObject("Label", typeof(RectTransform), typeof(Text));
            label.transform.SetParent(buttonGo.transform, false);
            int clicks = 0;
            buttonGo.GetComponent<Button>().onClick.AddListener(() => clicks++);
            PlayerLoop.RunFrame(0.02f);

            // The overlay canvas covers the screen, so the button sits at its centre; the label on top
            // is hit and the click goes up to the button, the nearest click handler.
            Click(new Vector2(Screen.width / 2f + 30, Screen.height / 2f + 20));
            Assert.Equal(1, clicks);
            Click(new Vector2(10, 10));
            Assert.Equal(1, clicks);

            Object.DestroyImmediate(eventSystem);
            Object.DestroyImmediate(canvas);
        }

        private static void Click(Vector2 screenPoint)
        {
            Input.mousePosition = screenPoint;
            Input.PressMouseButton(0);
            PlayerLoop.RunFrame(0.02f);
            Input.ReleaseMouseButton(0);
            PlayerLoop.RunFrame(0.02f);
        }
    }
}
