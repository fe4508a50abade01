/*
 * Gives a read-only picture of one placed piece of equipment: its id and estate type, room,
 * placement, state, upgrade level and flags derived from that state, plus its static equipment
 * identity, latest fixed message and skippable handle. It also answers whether it can host a given
 * exercise.
 */
using GalraLio.MyGym.Data.Estate.Static;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Common.SkipLogic;
using GalraLio.MyGym.Network.Messages;

namespace GalraLio.MyGym.Data.Estate.Info
{
    /// <summary>
    /// Read-only view of a placed piece of equipment, as views and other components see it.
    /// </summary>
    public interface IEquipmentInfo
    {
        int id { get; }
        EstateType estateType { get; }
        RoomType roomName { get; }
        EquipmentPlacement placement { get; }
        EquipmentState state { get; }
        int upgradeLevel { get; }
        bool isOccupied { get; }
        bool isBroken { get; }
        bool isRepairing { get; }
        bool isLocked { get; }
        bool isStatic { get; }
        bool isInDelivery { get; }
        bool meetsLevelRequirement { get; }
        string staticEquipmentName { get; }
        StaticEquipmentID staticEquipmentId { get; }
        /// <summary>
        /// This is the same message type that IEquipmentManager.OnEquipmentFixedByFriend receives.
        /// </summary>
        EquipmentFixedMessage LatestFixedMessage { get; }
        ISkippable Skippable { get; }

        bool CanDoExercise(Exercise exercise);
    }
}
