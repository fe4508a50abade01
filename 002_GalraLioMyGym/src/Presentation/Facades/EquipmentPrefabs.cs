using System;
using GalraLio.MyGym.Rooms;
using UnityEngine;

namespace GalraLio.MyGym.Presentation.Facades
{
    /// <summary>
    /// Delivery box shown while equipment is assembled, for equipment whose size lies between
    /// minSize and maxSize (inclusive) and that is (or is not) wall-mounted.
    /// </summary>
    [Serializable]
    public struct DeliveryPrefab
    {
        public RoomCoordinates minSize;
        public RoomCoordinates maxSize;
        public bool wallEquipment;
        public GameObject prefab;
    }

    /// <summary>
    /// Repair (or locked) marker for equipment of exactly this size and wall flag.
    /// </summary>
    [Serializable]
    public struct RepairPrefab
    {
        public RoomCoordinates size;
        public bool wallEquipment;
        public GameObject prefab;
    }
}
