/*
 * Shows a clickable overhead icon above a person as a one-shot task. When the task starts, it
 * looks up a TComponent under the person's view and asks the subclass for a matching icon prefab.
 * It then creates the icon, points its click at OnClick, and hands it to the PersonView to
 * display. A click runs the stored action, which is either a given delegate or an event forwarded
 * to the interaction hub. If CloseOnClick is true, the click also removes the icon.
 * RemoveAnyOverheadTask only clears whatever icon the person shows.
 */
using System;
using JetBrains.Annotations;
using GalraLio.MyGym.CoreInteraction;
using GalraLio.MyGym.Persons.Views;
using GalraLio.MyGym.View.UI.OverheadUI;
using strange.extensions.signal.impl;
using UnityEngine;

namespace GalraLio.MyGym.Persons.Tasks
{
    public abstract class ShowOverheadIconTask<TComponent, TIcon> : ImmediatePersonTask 
        where TIcon : PersonOverheadIcon
        where TComponent : MonoBehaviour
    {
        [Inject]
        public IInteractionHubReceiver HubReceiver { get; set; }

        protected Action clickAction;

        protected ShowOverheadIconTask() { }
        protected ShowOverheadIconTask([CanBeNull] Action onClick)
        {
            this.clickAction = onClick;
        }

        public ShowOverheadIconTask(IInteractionEvent eventToFire)
        {
            // HubReceiver is read when the click happens, so property injection done after
            // construction is already in place.
            clickAction = () => HubReceiver.ReceiveEvent(eventToFire);
        }

        protected abstract TIcon GetIconPrefab(TComponent view);

        protected virtual bool CloseOnClick { get; } = false;
        
        protected override void PerformAction()
        {
            // GetComponentInChildren also checks the view's own GameObject before its children.
            var view = PersonView.gameObject.GetComponentInChildren<TComponent>();
            var icon = ShowOverhead(view, GetIconPrefab(view));
            OnIconInstantiated(icon);
        }

        public T ShowOverhead<T>(MonoBehaviour owner, T prefab) where T : PersonOverheadIcon
        {
            var instHolder = new OverheadIconInstanceHolder<T>(prefab, null, false);
            // Clearing listeners first leaves this task's OnClick as the only handler on the
            // instance.
            instHolder.instance.OnClick.RemoveAllListeners();
            instHolder.instance.OnClick.AddListener(OnClick);
            instHolder.icon.worldPositionProvider = owner.GetComponentInParent<IWorldPositionProvider>();
            instHolder.icon.Owner = owner;
            instHolder.icon.gameObject.SetActive(true);
            PersonView.SetOverheadIcon(instHolder);

            return instHolder.instance;
        }

        protected virtual void OnClick()
        {
            clickAction?.Invoke();

            if (CloseOnClick) {
                PersonView.RemoveAnyOverheadIcon();
            }
        }
        
        /// <summary>
        /// Hook for subclasses once the icon is shown; empty by default.
        /// </summary>
        protected virtual void OnIconInstantiated(TIcon icon)
        {
            
        }
    }

    public class RemoveAnyOverheadTask : ImmediatePersonTask
    {
        protected override void PerformAction()
        {
            PersonView.RemoveAnyOverheadIcon();   
        }
    }
}
