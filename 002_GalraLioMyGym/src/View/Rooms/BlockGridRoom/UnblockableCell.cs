/*
 * Clickable marker for a block that can be unlocked. It shows a square plus one arrow per
 * unblocked neighbouring side, and raises ExpandRequested with its block coordinates when clicked.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using GalraLio.MyGym.Rooms;
using GalraLio.MyGym.View.EventHelpers;
using GalraLio.Utils;
using UnityEngine;
using UnityEngine.EventSystems;

namespace GalraLio.MyGym.View.Rooms.BlockGridRoom
{
    public class UnblockableCell : MonoBehaviour
    {
        [SerializeField, EditorAssigned]
        protected GameObject squarePrefab;
        [SerializeField, EditorAssigned]
        protected GameObject arrowPrefab;
        [SerializeField, EditorAssigned]
        protected GameObject previewRoot;

        /// <summary>
        /// Starts with an empty handler, so Invoke needs no null check.
        /// </summary>
        public event Action<RoomCoordinates> ExpandRequested = a => { };
        public RoomCoordinates BlockCoords { get; private set; }

        public void ShowPreview(bool value)
        {
            previewRoot.gameObject.SetActive(value);
        }

        [UsedImplicitly]
        public void Start()
        {
            // The collider stays off for the first frame, so pointer hits cannot reach the cell
            // until the next frame.
            GetComponent<Collider>().enabled = false;

            this.ExecuteInNextFrame(() => { GetComponent<Collider>().enabled = true; });
        }

        public void Initialize(RoomCoordinates coords, List<BlockSide> unblockedSiblings)
        {
            BlockCoords = coords;

            Instantiate(squarePrefab, previewRoot.transform, false);

            IPointerEventsRouter viewEventsRouter = GetComponent<IPointerEventsRouter>();

            if (viewEventsRouter != null)
            {
                // Clicks reach ExpandRequested only if an IPointerEventsRouter sits on the same
                // object.
                viewEventsRouter.onPointerClick += data => ExpandRequested.Invoke(coords);
            }

            foreach (BlockSide side in unblockedSiblings)
            {
                var arrow = Instantiate(arrowPrefab, previewRoot.transform, false);
                // Each arrow is turned toward its side through Rotation.FromSide.
                arrow.transform.localRotation = Rotation.FromSide(side);
            }
        }
    }
}
