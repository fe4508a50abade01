/*
 * Helper marked Obsolete that spawns a hint prefab under the canvas on the "_GUIRoot" object and
 * writes its message into the Text on the prefab root.
 */
using GalraLio.MyGym;
using System;
using UnityEngine;
using UnityEngine.UI;
using GalraLio.MyGym.Data;
using JetBrains.Annotations;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.UI.HUD;
using GalraLio.MyGym.View.UI.Windows;
using GalraLio.MyGym.Data.Person;

namespace GalraLio.MyGym.View.UI.HintWindow
{
    [AddComponentMenu("Kingdom/View/UI/Hint Window/Show Hint Window")]
    [Obsolete("Update code before use!")]
    public class ShowHintWindow : MonoBehaviour
    {
        private Canvas canvas;

        public GameObject hintWindow;

        public string message;

        private void Awake()
        {
            // Looked up once in Awake, so a _GUIRoot created later is not found.
            canvas = GameObject.Find("_GUIRoot").GetComponent<Canvas>();
        }

        public void DisplayHintMessage()
        {
            // If the canvas, the prefab or a Text on the prefab root is missing, the matching step
            // is skipped without any message.
            if (canvas != null && hintWindow != null)
            {
                GameObject currentHintWindow = Instantiate(hintWindow);
                if (currentHintWindow != null)
                {
                    // Passing false keeps the prefab's local position and scale instead of its
                    // world placement.
                    currentHintWindow.transform.SetParent(canvas.transform, false);
                    Text textComponent = currentHintWindow.GetComponent<Text>();
                    if (textComponent != null)
                    {
                        textComponent.text = message;
                        textComponent.Rebuild(CanvasUpdate.PostLayout);
                    }
                }
            }
        }
    }
}
