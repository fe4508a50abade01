/*
 * Persisted state of one placed piece of equipment, with predicates that group its EquipmentState
 * values into what the player and the game may do with it. Only members marked JsonProperty are
 * saved, and several are skipped when they equal their default, so the protected JSON constructor
 * sets those defaults to restore them on load. The public constructors build either ordinary
 * equipment or, through StaticEquipmentInfo, fixed equipment that has a name within its room.
 */
using System;
using System.ComponentModel;
using Newtonsoft.Json;
using GalraLio.MyGym.Data.Person;
using GalraLio.MyGym.Data.Estate.Static;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Serialization.Converters;

namespace GalraLio.MyGym.Data.Estate
{
    [JsonObject(MemberSerialization.OptIn)]
    public class EquipmentData
    {
        public static readonly int InvalidId = PersonData.InvalidId;

        /// <summary>
        /// Starting health for static equipment. The JSON constructor also sets it before the saved
        /// health is applied.
        /// </summary>
        public static readonly int equipmentDefaultInitialHP = 80;
        public static readonly int equipmentDefaultMinHP = 60;
        public static readonly int equipmentDefaultMaxHP = 100;

        [JsonProperty]
        public int id;

        [JsonProperty]
        public EstateType estateType;

        [JsonProperty]
        public EquipmentPlacement placement;

        /// <summary>
        /// Idle is not written out, and a missing state reads back as Idle from the JSON
        /// constructor.
        /// </summary>
        [DefaultValue(EquipmentState.Idle)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public EquipmentState state;

        [JsonProperty]
        public RoomType roomName;

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public string staticEquipmentName;

        /// <summary>
        /// Only false is written, since true matches the default value and the JSON constructor
        /// sets true.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        [DefaultValue(true)]
        public bool editable;

        /// <summary>
        /// Always written, including the invalid id that marks no occupant.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Include)]
        [DefaultValue(PersonData.InvalidId)]
        public int occupantCharacterId;

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public float assemblyTotalTime;

        /// <summary>
        /// DateTime.MinValue, the type default, is not written and is restored by the JSON
        /// constructor.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public DateTime assemblyEndTime;

        [JsonProperty]
        public int health;

        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int upgradeLevel;

        public bool isOccupied
        {
            get { return (occupantCharacterId != PersonData.InvalidId); }
        }

        public bool isUsable
        {
            get
            {
                return state == EquipmentState.Idle && estateType.isUsable;
            }
        }

        /// <summary>
        /// Wider than isUsable, because it is also true while WorkPending, Working or Waiting. Both
        /// properties need estateType to be set.
        /// </summary>
        public bool isPotentiallyAvailableForUse
        {
            get
            {
                return (state == EquipmentState.Idle || state == EquipmentState.WorkPending
                        || state == EquipmentState.Working || state == EquipmentState.Waiting) && estateType.isUsable;
            }
        }

        /// <summary>
        /// Lists the states in which the equipment can be selected. WorkPending and Waiting are not
        /// among them.
        /// </summary>
        public bool isSelectable
        {
            get
            {
                return state == EquipmentState.Idle
                    || state == EquipmentState.Working || state == EquipmentState.Assembling
                    || state == EquipmentState.AssemblyComplete || state == EquipmentState.Broken
                    || state == EquipmentState.BrokenHelpReceived || state == EquipmentState.BrokenHelpRequested
                    || state == EquipmentState.Repairing || state == EquipmentState.Locked;
            }
        }

        public bool isEditable
        {
            get
            {
                return editable && (state == EquipmentState.Idle
                              || state == EquipmentState.Working);
            }
        }

        /// <summary>
        /// Broken and repairing equipment still counts toward style, but assembling, waiting and
        /// locked equipment does not.
        /// </summary>
        public bool affectsStyle
        {
            get
            {
                return (state == EquipmentState.Idle || state == EquipmentState.WorkPending
                        || state == EquipmentState.Working || state == EquipmentState.Broken
                        || state == EquipmentState.BrokenHelpReceived || state == EquipmentState.BrokenHelpRequested
                        || state == EquipmentState.Repairing);
            }
        }

        public bool isInDelivery
        {
            get { return state == EquipmentState.Assembling || state == EquipmentState.AssemblyComplete; }
        }

        /// <summary>
        /// Needs an editable, idle item with no static name, so canSellOrStore is false for any
        /// static equipment.
        /// </summary>
        public bool canSellOrStore
        {
            get { return editable && state == EquipmentState.Idle && !isStatic; }
        }

        public bool isStatic
        {
            get { return !string.IsNullOrEmpty(staticEquipmentName); }
        }

        public bool isBroken
        {
            get { return (state == EquipmentState.Broken) || (state == EquipmentState.BrokenHelpReceived) || (state == EquipmentState.BrokenHelpRequested); }
        }

        public bool isRepairing
        {
            get { return state == EquipmentState.Repairing; }
        }

        public bool isLocked
        {
            get { return state == EquipmentState.Locked; }
        }

        /// <summary>
        /// A null name becomes an empty string, so the resulting id can be hashed without hitting a
        /// null name.
        /// </summary>
        public StaticEquipmentID staticEquipmentId
        {
            get { return new StaticEquipmentID(roomName, staticEquipmentName ?? string.Empty); }
        }

        /// <summary>
        /// Sets up ordinary equipment as idle, editable and unoccupied, with no assembly time and
        /// no static name.
        /// </summary>
        public EquipmentData(int id, EstateType estateType, RoomType roomName, int initialHP)
        {
            this.id = id;
            this.estateType = estateType;
            this.roomName = roomName;
            health = initialHP;

            // Normal & Static equipment
            state = EquipmentState.Idle;
            this.staticEquipmentName = null;
            this.editable = true;
            occupantCharacterId = PersonData.InvalidId;
            assemblyTotalTime = 0;
            assemblyEndTime = DateTime.MinValue;
        }

        /// <summary>
        /// Builds static equipment at the default health of 80. It takes the name, placement and
        /// editability from the info, and starts as Locked when the info says so.
        /// </summary>
        public EquipmentData(int id, EstateType estateType, StaticEquipmentID staticEquipmentId, StaticEquipmentInfo staticEquipmentInfo)
            : this(id, estateType, staticEquipmentId.roomName , equipmentDefaultInitialHP)
        {

            staticEquipmentName = staticEquipmentId.name;
            placement = staticEquipmentInfo.placement;
            editable = staticEquipmentInfo.isEditable;

            if (staticEquipmentInfo.initiallyLocked)
            {
                state = EquipmentState.Locked;
            }
        }

        /// <summary>
        /// Used by Json.NET. Values set here stay in place for any member the JSON omits, which is
        /// how skipped defaults come back on load.
        /// </summary>
        [JsonConstructor]
        protected EquipmentData()
        {
            id = PersonData.InvalidId;
            estateType = null;
            roomName = RoomType.None;
            health = equipmentDefaultInitialHP;

            // Normal & Static equipment
            state = EquipmentState.Idle;
            this.staticEquipmentName = null;
            this.editable = true;
            occupantCharacterId = PersonData.InvalidId;
            assemblyTotalTime = 0;
            assemblyEndTime = DateTime.MinValue;
        }
    }
}
