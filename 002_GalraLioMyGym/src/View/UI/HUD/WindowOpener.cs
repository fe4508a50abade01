/*
 * Turns a click on the required Button into a WindowRequested event carrying the serialized window
 * type and the current Options.
 */
using System;
using JetBrains.Annotations;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.HUD
{
    [RequireComponent(typeof(Button))]
    public class WindowOpener: MonoBehaviour
    {
        [SerializeField, EditorAssigned] protected WindowType Type;
        /// <summary>
        /// The empty default delegate lets the event be raised without a null check.
        /// </summary>
        public event Action<WindowType, IWindowOptions> WindowRequested = delegate {  };

        public IWindowOptions Options { get; set; }

        [UsedImplicitly]
        public void Start()
        {
            // Options is read at click time, so values set after Start still reach listeners.
            GetComponent<Button>().onClick.AddListener(() => WindowRequested(Type, Options));
        }
    }
}
