/*
 * Declares the event types for equipment lifecycle and interaction. Each is a StaticEvent whose
 * first generic argument is its own nested delegate, followed by that delegate's parameter types
 * in the same order. The events cover creation and removal, state changes, selection, pending and
 * active exercises, preview and edit modes, assembly, repair, unlocking and upgrades. Most pass
 * only the Equipment; the exceptions are noted on their types. Changing a delegate's parameters
 * requires changing the matching generic arguments too.
 */
using UnityEngine;
using GalraLio.MyGym.Core.EventSystem;
using GalraLio.MyGym.Data.Estate;
using System;

namespace GalraLio.MyGym.Logic.Estate.Events
{
    /// <summary>
    /// Besides the Equipment, it passes a bool named restored.
    /// </summary>
    public class EquipmentBirthEvent : StaticEvent<EquipmentBirthEvent.Delegate, Equipment, bool>
    {
        public delegate void Delegate(Equipment equipment, bool restored);
    }

    /// <summary>
    /// The only event that passes an integer id instead of the Equipment, so handlers must look the
    /// item up by id.
    /// </summary>
    public class EquipmentDeathEvent : StaticEvent<EquipmentDeathEvent.Delegate, int>
    {
        public delegate void Delegate(int id);
    }

    /// <summary>
    /// Handlers receive the old state before the new one, which matches the order of the generic
    /// arguments.
    /// </summary>
    public class EquipmentStateChangedEvent : StaticEvent<EquipmentStateChangedEvent.Delegate, Equipment, EquipmentState, EquipmentState>
    {
        public delegate void Delegate(Equipment equipment, EquipmentState oldState, EquipmentState newState);
    }

    /// <summary>
    /// Selection and deselection share this event, told apart by the bool; reselection has its own
    /// event with no flag.
    /// </summary>
    public class EquipmentSelectionEvent : StaticEvent<EquipmentSelectionEvent.Delegate, Equipment, bool>
    {
        public delegate void Delegate(Equipment equipment, bool selected);
    }

    public class EquipmentReselectionEvent : StaticEvent<EquipmentReselectionEvent.Delegate, Equipment>
    {
        public delegate void Delegate(Equipment equipment);
    }

    public class EquipmentStartPendingExerciseEvent : StaticEvent<EquipmentStartPendingExerciseEvent.Delegate, Equipment>
    {
        public delegate void Delegate(Equipment equipment);
    }

    public class EquipmentSwitchPendingExerciseEvent : StaticEvent<EquipmentSwitchPendingExerciseEvent.Delegate, Equipment>
    {
        public delegate void Delegate(Equipment equipment);
    }

    public class EquipmentCancelPendingExerciseEvent : StaticEvent<EquipmentCancelPendingExerciseEvent.Delegate, Equipment>
    {
        public delegate void Delegate(Equipment equipment);
    }

    /// <summary>
    /// The int and float follow the delegate order of exerciseAnimation then speed; the switch
    /// event below has the same shape.
    /// </summary>
    public class EquipmentStartExerciseEvent : StaticEvent<EquipmentStartExerciseEvent.Delegate, Equipment, int, float>
    {
        public delegate void Delegate(Equipment equipment, int exerciseAnimation, float speed);
    }

    public class EquipmentSwitchExerciseEvent : StaticEvent<EquipmentSwitchExerciseEvent.Delegate, Equipment, int, float>
    {
        public delegate void Delegate(Equipment equipment, int exerciseAnimation, float speed);
    }

    public class EquipmentEndExerciseEvent : StaticEvent<EquipmentEndExerciseEvent.Delegate, Equipment>
    {
        public delegate void Delegate(Equipment equipment);
    }

    public class EquipmentPreviewModeChangedEvent : StaticEvent<EquipmentPreviewModeChangedEvent.Delegate, Equipment>
    {
        public delegate void Delegate(Equipment equipment);
    }

    /// <summary>
    /// Carries a canSellOrStore flag alongside the Equipment.
    /// </summary>
    public class EquipmentEditModeEvent : StaticEvent<EquipmentEditModeEvent.Delegate, Equipment, bool>
    {
        public delegate void Delegate(Equipment equipment, bool canSellOrStore);
    }

    public class EquipmentAssemblyStartEvent : StaticEvent<EquipmentAssemblyStartEvent.Delegate, Equipment>
    {
        public delegate void Delegate(Equipment equipment);
    }

    /// <summary>
    /// The only assembly event with an extra argument: a skipped flag. The confirmed event carries
    /// only the Equipment.
    /// </summary>
    public class EquipmentAssemblyCompleteEvent : StaticEvent<EquipmentAssemblyCompleteEvent.Delegate, Equipment, bool>
    {
        public delegate void Delegate(Equipment equipment, bool skipped);
    }

    public class EquipmentAssemblyCompleteConfirmedEvent : StaticEvent<EquipmentAssemblyCompleteConfirmedEvent.Delegate, Equipment>
    {
        public delegate void Delegate(Equipment equipment);
    }

    public class EquipmentRepairRequiredEvent : StaticEvent<EquipmentRepairRequiredEvent.Delegate, Equipment>
    {
        public delegate void Delegate(Equipment equipment);
    }

    public class EquipmentStartRepairEvent : StaticEvent<EquipmentStartRepairEvent.Delegate, Equipment>
    {
        public delegate void Delegate(Equipment equipment);
    }

    public class EquipmentEndRepairEvent : StaticEvent<EquipmentEndRepairEvent.Delegate, Equipment>
    {
        public delegate void Delegate(Equipment equipment);
    }

    public class EquipmentStartUnlockingEvent : StaticEvent<EquipmentStartUnlockingEvent.Delegate, Equipment>
    {
        public delegate void Delegate(Equipment equipment);
    }

    /// <summary>
    /// Passes the upgrade level as an int named newUpgradeLevel.
    /// </summary>
    public class EquipmentUpgradedEvent : StaticEvent<EquipmentUpgradedEvent.Delegate, Equipment, int>
    {
        public delegate void Delegate(Equipment equipment, int newUpgradeLevel);
    }
}
