/*
 * Moves the camera to the gym equipment that the given shop item would unlock. The item id is
 * mapped to a locked static equipment id in the GYM room, then to a room index, then to the scene
 * actor found through the BasePresenter's equipment interaction provider.
 */
using strange.extensions.command.impl;
using GalraLio.MyGym.Data.Estate.Static;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.View.Actors;
using GalraLio.MyGym.View.CameraHelpers;
using UnityEngine;

namespace GalraLio.MyGym.Core.Strange.Commands.Technical
{
    public class CenterCameraOnSportEquip : Command
    {
        [Inject]
        public IEquipmentManager EquipmentManager { get; set; }

        [Inject]
        public EstateShopItem Data { get; set; }

        public override void Execute()
        {
            // A null result means no locked static equipment in the gym matches this shop item, so
            // the camera stays where it is.
            var staticEquipmentID = EquipmentManager.FindAvailableLockedStaticEquipment(RoomType.GYM, Data.Id);

            if (staticEquipmentID == null)
            {
                return;
            }

            var index = EquipmentManager.FindStaticEquipmentInRoom(staticEquipmentID.Value);
            // The presenter is found by scanning the scene each time the command runs, not by
            // injection.
            var equipmentActor = Object.FindObjectOfType<BasePresenter>().equipmentInteractionProvider.GetEquipmentActor(index);

            // If no actor exists at that index, the camera is left unchanged.
            if (equipmentActor != null)
            {
                CameraController.instance.CenterCameraOn(equipmentActor.gameObject.transform.position);
            }
        }
    }
}
