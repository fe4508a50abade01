/*
 * Polls until an UnblockableCell exists in the scene, then stores its object in Result and
 * finishes. On updates where none is found, the state simply stays active.
 */
using HutongGames.PlayMaker;
using GalraLio.MyGym.View.Rooms.BlockGridRoom;
using UnityEngine;

namespace GalraLio.MyGym.Scripts.Logic.Scenarios.Tutorial.Actions
{
    public class FetchUnblockableCellStep : TutorialStep
    {
        public FsmGameObject Result;
        
        public override void OnUpdate()
        {
            base.OnUpdate();

            var cell = GetCell();
            if (cell != null)
            {
                Result.Value = cell.gameObject;
                Finish();
            }
        }
        
        private GameObject GetCell()
        {
            var cell = Object.FindObjectOfType<UnblockableCell>();
            return cell?.gameObject;
        }
    }
}
