/*
 * Derives a room's style points and visitor capacity from placed equipment and the expand,
 * styleCapacity and capacityLevels tables. GetTotalStylePoints adds the style of decor and door
 * equipment in the room to the bonus of each expand level reached. The band, level and capacity
 * methods then map that sum through the tables. Their walks stop at the first row past the value,
 * so their results follow table order.
 */
using System.Linq;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Data.Estate;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Estate.Facade;
using GalraLio.MyGym.Logic.PlayerProfile;

namespace GalraLio.MyGym.Logic.Rooms
{
	public class RoomCapacity 
	{
		private readonly global::GalraLio.MyGym.Logic.Rooms.Facade.IRoomManager roomManager;

		[Inject]
		public IEquipmentManager EquipmentManager { get; set; }
		[Inject]
		public IPlayerProfileManager PlayerProfile { get; set; }

		public RoomCapacity(global::GalraLio.MyGym.Logic.Rooms.Facade.IRoomManager roomManager)
		{
			this.roomManager = roomManager;
		}

		/// <summary>
		/// An expandLevel above 0 replaces the room's own level, while 0 or -1 uses the current
		/// one. Level 3 sums the bonuses at expand indices 0, 1 and 2.
		/// </summary>
		public int GetTotalStylePoints(RoomType roomType, int expandLevel = -1)
		{
            var result = 0;
            foreach (var equipmentPair in EquipmentManager.Equipments)
			{
                var equipment = equipmentPair.Value;
				if (equipment.roomName == roomType)
				{
					if (equipment.estateType.itemType == EstateType.Subtype.Decor ||
					    equipment.estateType.itemType == EstateType.Subtype.Door)
					{
                        if (equipment.affectsStyle)
                        {
						    result += equipment.estateType.style;
                        }
					}
				}
			}
			var room = roomManager.Get(roomType);

			if (room.Exists)
			{
				var level = expandLevel > 0
					? expandLevel
					: room.ExpandLevel;

				for (var i = 0; i < level; i++)
				{
					result += GetStyleAtExpandLevel(roomType, i);
				}
			}

			return result;
		}

		private int GetStyleAtExpandLevel(RoomType roomName, int expandLevel)
		{
			var dict = DataTables.instance.expand;
			RoomExpandInfo result;

			// A missing table entry adds no style.
			if (dict.TryGetValue(RoomExpandInfo.CreateKey(expandLevel, roomName.ToString()), out result))
			{
				return result.addStyle;
			}
			return 0;
		}

		public int GetStylePointsNextExpandLevel(RoomType roomName)
		{
			var room = roomManager.Get(roomName);

			if (room.Exists)
			{
				// Indices below ExpandLevel are already counted in the totals, so index
				// ExpandLevel holds the next expansion's bonus.
				return GetStyleAtExpandLevel(roomName, room.ExpandLevel);
			}

			return 0;
		}

		public int GetTotalExpandStylePoints(RoomType roomName)
		{
			var room = roomManager.Get(roomName);
			if (room.Exists)
			{
				var counter = 0;
				for (var i = 0; i < room.ExpandLevel; i++)
				{
					counter += GetStyleAtExpandLevel(roomName, i);
				}

				return counter;
			}

			return 0;
		}

		/// <summary>
		/// Gives progress inside the current band: with thresholds 0, 10, 25 and 17 points,
		/// prevValue stops at 10 and the result is 7.
		/// </summary>
		public int GetNormalStylePoints(RoomType roomName, int overloadStylePoints = -1)
		{
			var styleCount = overloadStylePoints < 0 ? GetTotalStylePoints(roomName) : overloadStylePoints; 
			var lists = DataTables.instance.styleCapacity;
			var prevValue = 0;

			foreach (var styleCapacity in lists)
			{
				if (styleCount < styleCapacity.stylePoints)
					break;

				prevValue = styleCapacity.stylePoints;
			}
			return styleCount - prevValue;
		}

		/// <summary>
		/// Gives the width of the current band: 17 points against 0, 10, 25 stop value at 25 and
		/// prevValue at 10, giving 15. Past the last threshold both equal it, giving 0.
		/// </summary>
		public int GetNormalStylePointsMax(RoomType roomName, int overloadStylePoints = -1)
		{
			var styleCount = overloadStylePoints < 0 ? GetTotalStylePoints(roomName) : overloadStylePoints;
			var prevValue = 0;
			var value = 0;
			foreach (var styleCapacity in DataTables.instance.styleCapacity)
			{
				value = styleCapacity.stylePoints;
				if (styleCount < styleCapacity.stylePoints)
					break;

				prevValue = styleCapacity.stylePoints;
			}
			return value - prevValue;
		}

		public bool IsMaxStyleLevel(RoomType roomName, int overloadStylePoints = -1)
		{
			var styleCount = overloadStylePoints < 0 ? GetTotalStylePoints(roomName) : overloadStylePoints;
			var lists = DataTables.instance.styleCapacity;
			var lastIndex = lists.Last();
			// The comparison is strictly greater, so points equal to the last threshold do not
			// count as max. Last throws on an empty table.
			return lastIndex.stylePoints < styleCount;
		}

		public int GetStyleCapacity(RoomType roomName)
		{
			var room = roomManager.Get(roomName);

			if (!room.Exists)
				return 0;
			// Player levels 1 and 2 get a fixed capacity regardless of style.
			if (PlayerProfile.level == 1)
			{
				return 1;
			}
			if (PlayerProfile.level == 2)
			{
				return 2;
			}

			var curStyleCount = GetTotalStylePoints(roomName);
			var curStyleLevel = GetStyleLevel(curStyleCount);
			return GetCapacityByStyleLevel(curStyleLevel);
		}

		/// <summary>
		/// Returns the first capacity row above the current style level that raises capacity, and 0
		/// when no row does.
		/// </summary>
		public int GetStyleLevelForNextVisitor(int curStylePoints)
		{
			var curStyleLevel = GetStyleLevel(curStylePoints);
			var curCap = GetCapacityByStyleLevel(curStyleLevel);
			var lists = DataTables.instance.capacityLevels;

			foreach (var capacityLevel in lists)
			{
				if (capacityLevel.level > curStyleLevel)
				{
					if (capacityLevel.capacity > curCap)
					{
						return capacityLevel.level;
					}
				}
			}

			return 0;
		}


		public int GetStyleLevel(int stylePoints)
		{
			var result = 0;

			// result is set before the break, so the first row above the points decides:
			// thresholds 0, 10, 25 at levels 1, 2, 3 with 17 points give 3. An empty table gives
			// 0.
			foreach (var style in DataTables.instance.styleCapacity)
			{
				result = style.level;
				if (style.stylePoints > stylePoints)
					break;
			}

			return result;
		}

		public int GetCapacityByStyleLevel(int level)
		{
			// Keeps the capacity of the last row whose level does not exceed level. A level below
			// every row gives 0.
			var result = 0;

			foreach (var style in DataTables.instance.capacityLevels)
			{
				if (level < style.level)
					break;

				result = style.capacity;
			}

			return result;
		}

		/// <summary>
		/// Reads expand index 1 and returns its unlockLevel. A null type, a missing table or a
		/// missing entry gives 0.
		/// </summary>
		public int GetFirstExpandLevel(RoomType? roomName)
		{
			if (!roomName.HasValue)
			{
				return 0;
			}
			var dict = DataTables.instance.expand;
			if (dict == null)
				return 0;
			RoomExpandInfo result;
			if (dict.TryGetValue(RoomExpandInfo.CreateKey(1, roomName.ToString()), out result))
			{
				return result.unlockLevel;
			}
			return 0;
		}
	}
}
