/*
 * A club room that splits its floor into a 2 by 2 grid of blocks, sends each floor and wall paint
 * change to the matching block and saves after each batch. Visitor demand compares the number of
 * active visitor quests with the club's style capacity from RoomCapacity, and Spawn adds a
 * visitor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data.Room;
using GalraLio.MyGym.Logic.Core.Saves;
using GalraLio.MyGym.Logic.Quests.Facade;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.Rooms.BlockGridRoom;
using GalraLio.MyGym.View.Rooms.BlockGridRoom.Walls;

namespace GalraLio.MyGym.Logic.Rooms.Types
{
    public class ClubRoom : global::GalraLio.MyGym.Logic.Rooms.Room
    {
		[Inject]
		public SaveRequested SaveRequested { get; set; }
	    [Inject]
        public LogicQuests LogicQuests { get; set; }


	    public ClubRoom(IRoomSetupDataInfo rsdi, RoomData data) : base(rsdi, data)
	    {
	    }

	    public override void CommitFloorChanges(List<FloorPaintStep> changes)
	    {
		    foreach (var paintStep in changes)
		    {
			    var c = paintStep.Coordinates;
					var block = Blocks.FirstOrDefault(roomBlock =>
					{
						// The room view maps a tile coordinate to its block index. A tile with no
						// matching block is skipped.
						return roomBlock.Coordinates == RoomManager.GetView(Type).GetBlockIndex(c);
					});

					if (block != null)
					{
						// Modulo turns room tile coordinates into block-local ones: with 4 tiles
						// per block, tile (5, 2) becomes (1, 2).
						var tileCoordinatesInBlock = new RoomCoordinates(c.x % SetupData.FloorTilesCount, c.y % SetupData.FloorTilesCount);
						block.PaintFloor(tileCoordinatesInBlock, paintStep.To.Id);
					}
		    }
			// One save is requested per batch, after all steps are applied.
			SaveRequested.Dispatch(SaveType.OnThisFrame);
		}

	    public override void CommitWallChanges(List<WallPaintStep> changes)
	    {
		    foreach (var change in changes)
		    {
				var block = Blocks.FirstOrDefault(roomBlock => roomBlock.Coordinates == change.Sector.Id.RoomBlock);
			    block?.PaintWall(change.Sector, change.To.Id);
		    }
			SaveRequested.Dispatch(SaveType.OnThisFrame);
		}

	    protected override void OnDataInitialized()
	    {
		    // Each block is FloorTilesCount tiles square, so the four blocks together are twice
		    // that on each side.
		    var bounds = RoomCoordinates.One * SetupData.FloorTilesCount;
		    Blocks.Add(new RoomBlock(new RoomCoordinates(0, 0), bounds));
		    Blocks.Add(new RoomBlock(new RoomCoordinates(0, 1), bounds));
		    Blocks.Add(new RoomBlock(new RoomCoordinates(1, 0), bounds));
		    Blocks.Add(new RoomBlock(new RoomCoordinates(1, 1), bounds));
	    }

	    public override bool NeedsPersonAutoFillUp()
	    {
		    var info = SetupData;
		    // A limit of 0 or less turns auto fill-up off.
		    if (info.autoFillUpRoomLimit <= 0)
			    return false;

		    // Auto fill-up stops at the smaller of the configured limit and the style capacity: a
		    // limit of 3 with a capacity of 5 stops at 3 quests.
		    return LogicQuests.visitorQuests.Quests.Count <
		           Math.Min(info.autoFillUpRoomLimit,  this.RoomManager.RoomCapacity.GetStyleCapacity(RoomType.Club));
	    }
	    public override bool NeedsPerson()
	    {
		    return LogicQuests.visitorQuests.Quests.Count <
		           RoomManager.RoomCapacity.GetStyleCapacity(RoomType.Club);
	    }
	    public override void Spawn(global::GalraLio.MyGym.Logic.Persons.Person.EntranceMode mode)
	    {
		    PersonManager.CreateVisitor(RoomType.Club, mode, null, null);
	    }
    }
}
