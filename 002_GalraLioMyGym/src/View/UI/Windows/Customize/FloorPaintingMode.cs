/*
 * Lets the player repaint floor tiles of the club room by dragging or tapping floor shop items.
 * Start first fetches the room, its view and the view's floor painter, because every later handler
 * reads them. It then turns each floor shop item into a draggable option whose events feed the
 * handlers below. During a drag, tiles are painted only after the pointer has passed over the
 * currently selected tile. Touch-up or a tap on a bought item completes the painting and switches
 * back to shop mode. lastSelectedTile is the selection restored by RevertChanges; it is updated by
 * taps, by commits and by the fallback camera focus.
 */
using System.Collections.Generic;
using HedgehogTeam.EasyTouch;
using GalraLio.MyGym.Logic.Rooms.Types;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.Rooms.BlockGridRoom;
using GalraLio.Shared.Utils;
using GalraLio.Shared.Views.UI;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.Windows.Customize
{
    public class FloorPaintingMode : GymPaintingMode
    {
        /// <summary>
        /// Painter owned by the room view; it holds the selected tile and the uncommitted tile
        /// changes.
        /// </summary>
        private IFloorBuilder painter;
        /// <summary>
        /// Tile under the previous drag event, used to fill gaps when the pointer skips tiles;
        /// InvalidPosition when that event was off an unlocked floor.
        /// </summary>
        private RoomCoordinates previousPoint = RoomCoordinates.InvalidPosition;
        /// <summary>
        /// Selection restored by RevertChanges.
        /// </summary>
        private RoomCoordinates lastSelectedTile = RoomCoordinates.InvalidPosition;

        public FloorPaintingMode(GymCustomizeViewModel viewModel) : base(viewModel)
        {
        }

        public override GymCustomizationType Type => GymCustomizationType.FloorPainting;
        public override bool IsCustomizingFloors => true;

        /// <summary>
        /// Room, RoomView and painter are assigned before anything else, since
        /// GetFloorTileCoordinates and all painting handlers read them.
        /// </summary>
        public override void Start()
        {
            base.Start();
            Room = RoomManager.Get<ClubRoom>();
            RoomView = RoomManager.GetView(ViewModel.Room);
            painter = RoomView.FloorPainter;

            CenterCameraIfNeeded();

            var floorShopItems = ShoppingProvider.DefaultShop.GetItems<FloorShopItem>();
            var opts = new List<TypedDraggableOptions>();
            foreach (var shopItem in floorShopItems)
            {
                var item = new TypedDraggableOptions<InteriorShopItem>
                {
                    Thing = shopItem,
                    Sprite = () => shopItem.GetSprite(),
                    Enabled = !shopItem.GetLock().IsLocked,
                    IsNew = shopItem.IsNew,
                    OnItemSeen = () =>
                    {
                        ShoppingProvider.MarkNewItemsAsSeen(shopItem.Type, shopItem.Id);
                    }
                };
                item.Dragging += OnItemDragging;
                item.DragStarted += OnItemDragStarted;
                item.TouchUp += OnTouchUp;
                item.Tapped += OnItemTapped;
                opts.Add(item);
            }

            ViewModel.UpdatePool(opts);
        }

        /// <summary>
        /// Only bought items paint; a tap on an unbought item leaves the mode and the selection
        /// unchanged.
        /// </summary>
        private async void OnItemTapped(InteriorShopItem item)
        {
            if(!item.AlreadyBought) return;

            painter.PaintTile(painter.SelectedTile, new Identifiable<Sprite>(item.Id, await item.GetSprite()));
            await CompletePaintingPart(item);
            ViewModel.SwitchToShopMode();
        }

        /// <summary>
        /// Completes painting only if the drag reached the selected tile; the flag is then cleared,
        /// so the next drag must hit the selected tile again before it paints.
        /// </summary>
        private async void OnTouchUp(InteriorShopItem item)
        {
            if (ItemHitSelectedTile)
            {
                await CompletePaintingPart(item);
            }

            ItemHitSelectedTile = false;
            ViewModel.SwitchToShopMode();
        }

        /// <summary>
        /// Reselects the last confirmed tile before reverting, so the highlight goes back to where
        /// it was when the changes were last saved or chosen.
        /// </summary>
        protected override void RevertChanges()
        {
            painter.Select(lastSelectedTile);
            painter.Revert();
        }

        /// <summary>
        /// The selected tile becomes the new restore point, then the painter's committed steps are
        /// applied to the room.
        /// </summary>
        protected override void CommitAndSave()
        {
            lastSelectedTile = painter.SelectedTile;
            var floorSteps = painter.Commit();
            Room.CommitFloorChanges(floorSteps);
        }

        /// <summary>
        /// Zoom is always 1. If the given floor point lands on an unlocked tile, that tile is
        /// selected and Position is left unset. Otherwise the camera targets the view's home focus
        /// and the tile there is selected and recorded as the restore point.
        /// </summary>
        protected override CameraMovement PrepareInitialCameraFocus(Vector3 centerPointOnFloor)
        {
            var result = new CameraMovement() {Zoom = 1};

            var centerTile = GetFloorTileCoordinates(centerPointOnFloor);
            if (centerTile != RoomCoordinates.InvalidPosition)
            {
                painter.Select(centerTile);
            }
            else
            {
                result.Position = RoomView.HomeFocusPosition;
                var newCenterTile = GetFloorTileCoordinates(RoomView.HomeFocusPosition);
                painter.Select(newCenterTile);
                lastSelectedTile = newCenterTile;
            }

            return result;
        }

        /// <summary>
        /// The point is converted to a floor tile; locked or off-floor points yield InvalidPosition
        /// and paint nothing.
        /// </summary>
        protected override async void ProcessItemDrag(IUiDragGoal uiDragGoal, InteriorShopItem interiorShopItem, Vector3 point)
        {
            var floorCoords = GetFloorTileCoordinates(GetWorldPointOnFloorUnder(point));

            if (floorCoords != RoomCoordinates.InvalidPosition)
            {
                if (painter.SelectedTile == floorCoords)
                {
                    ItemHitSelectedTile = true;
                }

                // Once set, the flag keeps painting on for the rest of the drag, even after
                // leaving the selected tile.
                if (ItemHitSelectedTile)
                {
                    var sprite = await interiorShopItem.GetSprite();
                    // Gap fill example: previous (2,2), current (5,2) are neither neighbours nor
                    // equal, so every coordinate LineFrom yields between them is painted. A move
                    // to a neighbour or to the same tile paints only the current tile.
                    if (previousPoint != RoomCoordinates.InvalidPosition 
                        && !previousPoint.IsNeighbourTo(floorCoords) 
                        && previousPoint != floorCoords)
                    {
                        foreach (var roomCoordinates in floorCoords.LineFrom(previousPoint))
                        {
                            painter.PaintTile(roomCoordinates, new Identifiable<Sprite>(interiorShopItem.Id, sprite));
                        }
                    }
                    else
                    {
                        painter.PaintTile(floorCoords, new Identifiable<Sprite>(interiorShopItem.Id, sprite));
                    }
                    // The painted tile becomes the selection, so the next drag event compares
                    // against it.
                    painter.Select(floorCoords);
                }
            }

            // Updated even when invalid, so after leaving the floor the next valid tile is painted
            // on its own, without a line from the old point.
            previousPoint = floorCoords;
        }

        public override void OnScreenTap(Gesture gesture)
        {
            // Taps outside the floor or on locked blocks are ignored; a valid tap selects the tile
            // and makes it the restore point.
            var floorCoords = GetFloorTileCoordinates(GetWorldPointOnFloorUnder(gesture.position));
            if (floorCoords != RoomCoordinates.InvalidPosition)
            {
                painter.Select(floorCoords);
                lastSelectedTile = floorCoords;
            }
        }

        private RoomCoordinates GetFloorTileCoordinates(Vector3 floorPoint)
        {
            // Vector3.negativeInfinity is the value treated here as "no floor point".
            if(floorPoint.Equals(Vector3.negativeInfinity)) return RoomCoordinates.InvalidPosition;
            
            var tileCoords = RoomView.GetFloorCoordinates(floorPoint);
            var block = RoomView.GetBlockIndex(tileCoords);

            // Tiles whose block is locked are reported as InvalidPosition, so callers cannot
            // select or paint them.
            if (Room.IsBlockUnlocked(block))
            {
                return tileCoords;
            }

            return RoomCoordinates.InvalidPosition;
        }

        public override void CleanUp()
        {
            base.CleanUp();
            // Clears the selection highlight when the mode ends.
            painter.Select(RoomCoordinates.InvalidPosition);
        }
    }
}
