/*
 * Drop target that, when something is dropped on it, runs the assigned callback and then hides
 * objectToDrag if one is set; isOn toggles the target's own GameObject.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GalraLio.MyGym.View.UI.Juice
{
    public class JuiceDropHandler :
        MonoBehaviour,
        IDropHandler
    {
        [HideInInspector]
        public Action OnDropCallback;

        [HideInInspector]
        public GameObject objectToDrag;

        public bool isOn
        {
            set {
                gameObject.SetActive(value);
            }
        }

        public void OnDrop(PointerEventData eventData)
        {
            OnDropCallback?.Invoke();
            if (objectToDrag != null) objectToDrag.SetActive(false);
        }

    }
}
