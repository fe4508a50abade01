using System;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.Base
{
    /// <summary>
    /// A named element of a UIGenericView: the view finds it by alias (the object name when no
    /// alias is set).
    /// </summary>
    [DisallowMultipleComponent]
    public class UIGenericViewItem : MonoBehaviour
    {
        public string alias;

        public string Alias => string.IsNullOrEmpty(alias) ? name : alias;

        /// <summary>
        /// Replaces the click listeners of this element's button with the callback.
        /// </summary>
        public void SetButtonCallback(Action callback)
        {
            var button = GetComponent<Button>();
            if (button == null)
            {
                Debug.LogError($"UIGenericViewItem {Alias}: no Button to set a callback on");
                return;
            }
            button.onClick.RemoveAllListeners();
            if (callback != null)
                button.onClick.AddListener(() => callback());
        }

        public void ResetButtonCallback()
        {
            GetComponent<Button>()?.onClick.RemoveAllListeners();
        }
    }
}
