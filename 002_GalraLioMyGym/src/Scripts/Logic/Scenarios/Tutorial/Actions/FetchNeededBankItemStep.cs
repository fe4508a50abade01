/*
 * Waits for the bank item views to appear, orders them top to bottom and then left to right, and
 * stores the one at ItemIndex in Goal. It then raises FinishEvent and finishes.
 */
using System.Linq;
using HutongGames.PlayMaker;
using GalraLio.MyGym.View.Actors;
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class FetchNeededBankItemStep : TutorialStep
    {
        public FsmGameObject Goal;
        public FsmInt ItemIndex;

        public FsmEvent FinishEvent;

        public override void OnUpdate()
        {
            base.OnUpdate();

            var list = Object.FindObjectsOfType<Template>().Where(template => template.ViewModelTypeName.Contains("BankItemViewModel"))
                .OrderByDescending(template => template.transform.position.y).ThenBy(template => template.transform.position.x).ToList();
            // Polling continues until exactly six such templates exist. Any other count leaves
            // Goal untouched for this update.
            if (list.Count == 6)
            {
                Goal.Value = list[ItemIndex.Value].gameObject;
                Fsm.Event(FinishEvent);
                Finish();
            }
        }
    }
}
