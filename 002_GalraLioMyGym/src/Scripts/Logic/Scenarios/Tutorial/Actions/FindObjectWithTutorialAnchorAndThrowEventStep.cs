using System.Linq;
using HutongGames.PlayMaker;
using GalraLio.MyGym.Logic.Tutorial.Anchors;
using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    /// <summary>
    /// Polls for the first TutorialAnchor of the chosen type. Once one exists, its object goes into
    /// Result and FinishEvent is raised.
    /// </summary>
    public class FindObjectWithTutorialAnchorAndThrowEventStep : TutorialStep
    {
        public TutorialAnchorType Type;
        public FsmGameObject Result;

        public FsmEvent FinishEvent;

        public override void OnUpdate()
        {
            base.OnUpdate();

            var anchor = Object.FindObjectsOfType<TutorialAnchor>().FirstOrDefault(anch => anch.Type == Type);
            if (anchor != null)
            {
                Result.Value = anchor.gameObject;
                // Only the event is raised here, with no Finish call, so leaving the state depends
                // on FinishEvent.
                Fsm.Event(FinishEvent);
            }
        }
    }
}
