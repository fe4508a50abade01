/*
 * Defines the Rooms save component, which maps each RoomType to RoomData under roomsData. The
 * version-21 and 22 converters edit the Club entry of this map.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Quests.Juicer;
using GalraLio.MyGym.Data.Quests.Visitor;
using GalraLio.MyGym.Data.Room;


namespace GalraLio.MyGym.Logic.Core.Saves.Data.Components
{
    [SaveComponent("Rooms")]
	public class RoomsSaveModel : IComponentSave
	{
		[JsonProperty("roomsData")]
		public Dictionary<RoomType, RoomData> Rooms { get; set; }
	}
}
