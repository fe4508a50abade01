/*
 * Moves the club view to a named room and holds the command sequence until that room is active.
 * Subclasses provide only RoomName. Execute retains the command and starts a coroutine on the
 * injected provider. The coroutine asks the BasePresenter's club provider for the transition,
 * waits while activeRoomName differs, and then releases.
 */
using System.Collections;
using strange.extensions.command.impl;
using GalraLio.MyGym.Presentation.Base;
using GalraLio.MyGym.Presentation.Providers;
using UnityEngine;

namespace GalraLio.MyGym.Core.Strange.Commands
{
    public abstract class TransferToRoomCommand : Command
    {
        [Inject]
        public ICoroutineProvider Coroutiner
        {
            get;
            set;
        }

        /// <summary>
        /// Compared for exact string equality with the provider's activeRoomName, so it must match
        /// the room's name there.
        /// </summary>
        protected abstract string RoomName { get; }

        private IClubInteractionProvider clubInteractionProvider;

        public override void Execute()
        {
            Retain();

            Coroutiner.StartCoroutine(ExecuteActionInRoom(RoomName));
        }

        private IEnumerator ExecuteActionInRoom(string room)
        {
            // The provider is looked up from the scene's BasePresenter each time the coroutine
            // runs.
            clubInteractionProvider = Object.FindObjectOfType<BasePresenter>().clubInteractionProvider;

            clubInteractionProvider.TransitionToRoomRequest(room);

            //так как клуб может не загружен доджидаемся его загрузки
            if (clubInteractionProvider.activeRoomName != room)
            {
                // WaitUntil checks the condition once per frame, so Release follows the frame in
                // which the room name first matches.
                yield return new WaitUntil(() =>
                    clubInteractionProvider.activeRoomName == room);
            }
            Release();
        }
    }
}
