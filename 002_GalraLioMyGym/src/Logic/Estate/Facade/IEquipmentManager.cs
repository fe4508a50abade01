/*
 * Declares the equipment logic facade. It exposes the placed equipment keyed by id, skip settings
 * for assembly and repair, HP limits and use costs, repair resources and cost, and the selection
 * and edit-mode state. Queries find or count equipment by optional filters, report upgrade
 * availability and sell price, and check whether a type can be bought and the area it needs.
 * Requests change selection, editing, use, upgrades, unlocking, assembly, repair, friend help and
 * selling, and several return a bool.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Logic.FacadesBase;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Estate.Static;
using GalraLio.MyGym.Data.Estate.Upgrades;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Common.SkipLogic.Settings;
using GalraLio.MyGym.Logic.Currencies;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Network.Messages;
using GalraLio.MyGym.Presentation.Facades.Interfaces.EquipmentManager;

namespace GalraLio.MyGym.Logic.Estate.Facade
{
    /// <summary>
    /// The equipment logic as its presenter and the other logic components see it; it is also
    /// the purchase protocol of the equipment and decor shop.
    /// </summary>
    public interface IEquipmentManager : ILogic<IEquipmentManager, IPresentationEquipmentManager>,
        IShopPurchaseProtocol<EstateShopItem>
    {
        /// <summary>
        /// Keyed by equipment id, the same id that FindEquipmentById and the request methods take.
        /// </summary>
        IDictionary<int, Equipment> Equipments { get; }
        ISkipSettings AssemblySkipSettings { get; }
        ISkipSettings RepairSkipSettings { get; }
        EquipmentUseHPCosts[] useHPCosts { get; }
        /// <summary>
        /// The only property here with a setter, so other components can switch equipment editing
        /// on or off directly.
        /// </summary>
        bool canEditEquip { get; set; }
        bool hasSelection { get; }
        bool isInEditMode { get; }
        int selectedEquipmentId { get; }
        int editingEquipmentId { get; }
        int initialHP { get; }
        int minHP { get; }
        int maxHP { get; }
        int maxSameEquipmentCount { get; }
        int repairResourcesAvailable { get; }
        GalraLio.MyGym.Data.PlayerProfile.Resource repairCost { get; }

        /// <summary>
        /// Every filter has a default: -1 for the estate type id, null for the subtype and static
        /// id, RoomType.Unknown for the room, and no states.
        /// </summary>
        Equipment FindEquipment(int estateTypeID = -1, EstateType.Subtype? equipmentType = null, RoomType roomName = RoomType.Unknown,
            StaticEquipmentID? staticEquipmentID = null, params EquipmentState[] states);
        Equipment FindEquipmentById(int id);
        StaticEquipmentID? FindAvailableLockedStaticEquipment(RoomType roomName, int estateTypeID);
        int FindStaticEquipmentInRoom(StaticEquipmentID staticEquipmentID);
        int GetEquipmentsCount(int equipmentType);
        /// <summary>
        /// GetEquipmentsCount(5) binds to the single-parameter overload above, since C# prefers the
        /// candidate that needs no default arguments. A third argument of type EquipmentState binds
        /// to the default method below, which passes RoomType.Unknown and a null static id.
        /// </summary>
        int GetEquipmentsCount(int estateTypeID = -1, EstateType.Subtype? equipmentType = null, RoomType roomName = RoomType.Unknown,
            StaticEquipmentID? staticEquipmentID = null, params EquipmentState[] states);

        /// <summary>
        /// Counts the equipment of a type that is in one state.
        /// </summary>
        int GetEquipmentsCount(int estateTypeID, EstateType.Subtype? equipmentType, EquipmentState state)
            => GetEquipmentsCount(estateTypeID, equipmentType, RoomType.Unknown, null, state);
        /// <summary>
        /// Returns the availability state and fills both out parameters with the current and next
        /// upgrade info.
        /// </summary>
        UpgradeAvailabilityState GetEquipmentUpgradeInfo(int id, out EquipmentUpgradeInfo currentUpgradeInfo, out EquipmentUpgradeInfo nextUpgradeInfo);
        ICurrency GetSellPrice(int equipmentId);
        bool IsCanBuyThis(int equipmentType);
        int SquareNeedForThis(int equipmentType);
        bool IsEditableEquipment(int id);
        bool IsSelected(int equipmentActorId);

        bool SelectEquipmentRequest(int id);
        bool EditEquipmentRequest(int id);
        bool UseEquipmentRequest(int id, int characterId, int exerciseTierIdx);
        /// <summary>
        /// The shorter overload takes no ExerciseInitiator.
        /// </summary>
        bool UseEquipmentRequest(int id, int characterId, int exerciseTierIdx, ExerciseInitiator initiator);
        bool UpgradeEquipment(int id, bool premium);
        void UnlockEquipmentRequest(int id);
        void ConfirmAssemblyCompleteRequest(int id);
        bool StartRepairEquipmentRequest(int id);
        /// <summary>
        /// Both help calls are asynchronous and resolve to a bool; ProvideHelp names the friend by
        /// string id and the equipment by int id.
        /// </summary>
        System.Threading.Tasks.Task<bool> AskForHelpRequest(int equipmentId);
        void ConfirmEquipmentFixing(int actorId);
        /// <summary>
        /// Takes the same message type that IEquipmentInfo exposes as LatestFixedMessage.
        /// </summary>
        void OnEquipmentFixedByFriend(EquipmentFixedMessage fixedMessage);
        System.Threading.Tasks.Task<bool> ProvideHelp(string friendId, int equipmentId);
        void SellEditedEquipment();
        void SetEquipmentSelectionMode(bool allowSelection);
    }
}
