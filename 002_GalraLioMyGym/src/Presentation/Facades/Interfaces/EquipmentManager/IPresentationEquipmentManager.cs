/*
 * Declares the equipment presenter's side of the exchange with the equipment logic, where each
 * actor is keyed by an int id that the create, bind, destroy and exercise requests all take.
 * Preview mode runs between a start request and an end request.
 */
using System;
using System.Collections.Generic;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Data.Estate.Info;
using GalraLio.MyGym.Data.Estate.Static;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Estate.Facade;

namespace GalraLio.MyGym.Presentation.Facades.Interfaces.EquipmentManager
{
    /// <summary>
    /// The equipment presenter as the equipment logic sees it: it creates, moves and destroys the
    /// equipment actors on the logic's requests.
    /// </summary>
    public interface IPresentationEquipmentManager : IPresenter<IEquipmentManager, IPresentationEquipmentManager>
    {
        IEnumerable<KeyValuePair<StaticEquipmentID, StaticEquipmentInfo>> GetStaticEquipmentList();
        void CreateEquipmentRequest(int id, IEquipmentInfo equipmentInfo);
        void BindStaticEquipmentRequest(int id, StaticEquipmentID staticEquipmentId, IEquipmentInfo equipmentInfo);
        void DestroyEquipmentRequest(int id);
        /// <summary>
        /// The callback's EquipmentPlacement is nullable, so a handler must cope with getting no
        /// placement.
        /// </summary>
        bool EquipmentStartPreviewModeRequest(IEquipmentInfo equipmentInfo, Action<EquipmentPlacement?> onPreviewComplete);
        void EquipmentEndPreviewModeRequest();
        /// <summary>
        /// Start and switch both take an animation index and a speed, while the end request takes
        /// only the id.
        /// </summary>
        void EquipmentStartExerciseRequest(int id, int exerciseAnimation, float speed);
        void EquipmentSwitchExerciseRequest(int id, int exerciseAnimation, float speed);
        void EquipmentEndExerciseRequest(int id);
    }
}
