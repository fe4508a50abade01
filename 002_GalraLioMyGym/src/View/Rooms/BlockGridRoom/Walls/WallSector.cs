/*
 * Paintable part of a wall, identified by a number set in the editor plus the border it was
 * initialized with. It draws through a TiledSpriteRenderer that Awake finds.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Rooms;
using GalraLio.Shared.Utils;
using UnityEngine;

namespace GalraLio.MyGym.View.Rooms.BlockGridRoom.Walls
{
    public class WallSector : MonoBehaviour
    {
        [SerializeField]
        [EditorAssigned] [Tooltip("Manually set Id to identificate wall sector inside big wall part")]
        protected int number;

        public virtual WallSectorId Id { get; private set; }

        public bool IsCurrentlyVisible => renderer.GetComponent<Renderer>().enabled;

        private TiledSpriteRenderer renderer;

        private void Awake()
        {
            renderer = GetComponent<TiledSpriteRenderer>();
        }

        public void InitWith(BorderSector sector)
        {
            // The border's column and row become the block coordinates. Sectors of one wall share
            // type, rotation and block, so only the number tells them apart.
            Id = new WallSectorId
                 {
                     Number = number,
                     Type = sector.Type,
                     Rotation = sector.Rotation,
                     RoomBlock = new RoomCoordinates(sector.Position.Column, sector.Position.Row)
                 };
        }

        public Sprite Sprite
        {
            get { return renderer.sprite; }
            set { renderer?.SetSprite(value); }
        }
    }
}
