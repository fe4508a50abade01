/*
 * PlayMaker action that runs on entering its state. It reports a placed gift to the Xmas logic
 * with the FSM's view id and the owning object's current position and rotation as Euler angles.
 */
using HutongGames.PlayMaker;
using GalraLio.MyGym.Core.Strange.PlayMaker;
using GalraLio.MyGym.Modules.Xmas.Logic;
using UnityEngine;

namespace GalraLio.MyGym.Modules.Xmas.Tree
{
    public class SaveCollectedGift : InjectableFsmStateAction
    {
        public FsmInt viewId;

        [Inject]
        public IXmasLogic XmasLogic { get; set; }

        public override void OnEnter()
        {
            base.OnEnter();
            XmasLogic.OnGiftPlaced(new GiftPlacingOptions()
            {
                ViewId = viewId.Value,
                Position = Owner.transform.position,
                Rotation = Owner.transform.rotation.eulerAngles
            });
        }
    }
}
