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
        public void ClickOnButtonLabelReachesOnClickListenersOnlyWhileInteractable()
        {
            var buttonGo = new GameObject("button");
            var button = buttonGo.AddComponent<Button>();
            var label = new GameObject("label");
            label.transform.SetParent(buttonGo.transform, false);
            label.AddComponent<Text>().text = "OK";
            int clicks = 0;
            button.onClick.AddListener(() => clicks++);

            // As the input module does: the click goes to the nearest click handler above what was hit.
            var target = ExecuteEvents.GetEventHandler<IPointerClickHandler>(label);
            Assert.Same(buttonGo, target);
            var click = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left };
            Assert.True(ExecuteEvents.Execute(target, click, ExecuteEvents.pointerClickHandler));
            Assert.Equal(1, clicks);

            button.interactable = false;
            ExecuteEvents.Execute(target, click, ExecuteEvents.pointerClickHandler);
            Assert.Equal(1, clicks);

            Object.DestroyImmediate(buttonGo);
        }
    }
}
