/*
 * Polls for TutorialAnchors of the chosen type and finishes once at least one exists, storing its
 * object in Result.
 */
using System.Linq;
using HutongGames.PlayMaker;
using GalraLio.MyGym.Logic.Tutorial.Anchors;
using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class FindObjectWithTutorialAnchorStep : TutorialStep
    {
        public TutorialAnchorType Type;
        public FsmGameObject Result;
        [HutongGames.PlayMaker.Tooltip("If there is more than one object found, take the top one")]
        public FsmBool OrderBySiblingIndex;

        public override void OnUpdate()
        {
            base.OnUpdate();

            var anchors = Object.FindObjectsOfType<TutorialAnchor>().Where(anchor => anchor.Type == Type).ToList();
            // With no matching anchor yet, the step returns and tries again on the next update.
            if (!anchors.Any())
            {
                return;
            }

            // When several anchors match and OrderBySiblingIndex is set, the lowest sibling index
            // wins. For example, indices 3 and 1 give the anchor at 1. Otherwise the first anchor
            // found is used.
            if (anchors.Count > 1 && OrderBySiblingIndex.Value)
            {
                var topAnchor = anchors.OrderBy(anchor => anchor.transform.GetSiblingIndex()).First();
                Result.Value = topAnchor.gameObject;   
                Finish();
                return;
            }

            Result.Value = anchors.First().gameObject;
            Finish();
        }
    }
}
