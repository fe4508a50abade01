/*
 * Polls for lazy collection placeholders and orders them left to right by local x. Once the one at
 * ItemIndex exists, it goes into Goal and FinishEvent is raised.
 */
using System.Linq;
using HutongGames.PlayMaker;
using GalraLio.MyGym.View.Actors;
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class FetchNeededShopItemStep : TutorialStep
    {
        public FsmGameObject Goal;
        public FsmInt ItemIndex;

        public FsmEvent FinishEvent;

        public override void OnUpdate()
        {
            base.OnUpdate();

            var placeholders = Object.FindObjectsOfType<LazyCollectionPlaceholder>();
            var itemsView = placeholders?.OrderBy(p => p.transform.localPosition.x).ToList();
            // Example: ItemIndex 2 needs at least three placeholders; with fewer, the step keeps
            // polling.
            if (itemsView != null && itemsView.Count >= ItemIndex.Value + 1)
            {
                Goal.Value = itemsView[ItemIndex.Value].gameObject;
                Fsm.Event(FinishEvent);
            }
        }
    }
}
