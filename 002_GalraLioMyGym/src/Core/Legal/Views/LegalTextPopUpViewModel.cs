/*
 * Pop-up that shows a localized title and a legal text, fading its CanvasGroup in and out. It
 * starts invisible with every child Graphic excluded from raycasts. ShowText turns raycasts back
 * on and Ok turns them off again, so while hidden its graphics do not catch input. Property
 * changes are raised through INotifyPropertyChanged for the bindings.
 */
using System.ComponentModel;
using JetBrains.Annotations;
using GalraLio.MyGym.Data;
using GalraLio.Utils;
using UnityEngine;
using UnityEngine.UI;
using UnityWeld.Binding;

namespace GalraLio.MyGym.Core.Legal.Views
{
    [Binding]
    [RequireComponent(typeof(CanvasGroup))]
    public class LegalTextPopUpViewModel : MonoBehaviour, INotifyPropertyChanged
    {
        private string title;
        private string text;
        private CanvasGroup cg;
        private Graphic[] graphics;
        [Binding]
        public string Title
        {
            get { return title; }
            set
            {
                if (string.Equals(title, value)) return;
                title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        [Binding]
        public string Text
        {
            get { return text; }
            set
            {
                if (string.Equals(text, value)) return;
                text = value;
                OnPropertyChanged(nameof(Text));
            }
        }

        private float scrollPos = 1f;
        [Binding]
        public float ScrollPos
        {
            get { return scrollPos; }
            set
            {
                if (scrollPos == value) return;
                scrollPos = value;
                OnPropertyChanged(nameof(ScrollPos));
            }
        }

        [UsedImplicitly]
        public void Awake()
        {
            cg = GetComponent<CanvasGroup>();
            cg.alpha = 0f;
            // Graphics are collected only once here, so children added later are not switched by
            // SwitchRaycastTargets.
            graphics = GetComponentsInChildren<Graphic>();
            SwitchRaycastTargets(false);
        }

        [Binding]
        public void ShowText(string title, string text)
        {
            cg.FadeIn(0.3f);
            // Only the title is localized; the text is shown as given.
            Title = Loc.Get(title);
            Text = text;
            SwitchRaycastTargets(true);
            // Resets the scroll binding to its starting value of 1 on every show, so a new text
            // does not open where the previous one was left.
            ScrollPos = 1f;
        }

        [Binding]
        public void Ok()
        {
            cg.FadeOut(0.3f);
            SwitchRaycastTargets(false);
        }

        private void SwitchRaycastTargets(bool value)
        {
            foreach (var graphic in graphics)
            {
                graphic.raycastTarget = value;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
