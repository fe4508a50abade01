/*
 * Picks the tree handler for a friend's tree and keeps it in one field that GetHandler returns.
 * Until Init's server check completes, or if Init exits early, that field holds the no-icon
 * handler whose tap does nothing. Init runs after injection, asks the server whether the gym owner
 * can receive a gift, and switches to the can-give or cannot-give handler. OnGiftGiven switches to
 * cannot-give and reports the gift.
 */
using GalraLio.MyGym.Core.Network.Requests;
using GalraLio.MyGym.Logic.Rooms;
using GalraLio.MyGym.Modules.Xmas;
using GalraLio.MyGym.Modules.Xmas.Network;
using GalraLio.MyGym.Modules.Xmas.Tutorial;
using GalraLio.MyGym.View.UI;
using UnityEngine;

namespace GalraLio.MyGym.Modules.Xmas.Tree
{
    public class FriendTreeHandlerProvider :
        TreeHandlerProvider
    {
        private TreeHandler currentHandler = new WhenNetworkStateUnkownHandler();

        [Inject]
        public IXmasServerApi ServerApi { get; set; }

        [Inject]
        public GymOwner GymOwner { get; set; }

        [Inject]
        public XMasTutorialSharedState XMasTutorialSharedState { get; set; }

        public override TreeHandler GetHandler()
        {
            return currentHandler;
        }

        [PostConstruct]
        public async void Init()
        {
            if( !Timeline.ItsTimeToReceiveGifts ) return;

            var response = await ServerApi.CanGiveGiftToFriend( GymOwner.Owner );

            if( !response.IsOk ) return;

            // For an owner with IsLina set, the friends-gifts tutorial stage picks the handler and
            // the server status is ignored; any other stage keeps the current handler.
            if (GymOwner.Owner.IsLina)
            {
                switch (XMasTutorialSharedState.FriendsGiftsTutorialStage)
                {
                    case FriendsGiftsTutorialStage.InitialPartComplete:
                        currentHandler = new WhenCanGiveGiftHandler(this );
                        break;
                    case FriendsGiftsTutorialStage.DemoModePartComplete:
                        currentHandler = new WhenCanNotGiveGiftHandler();
                        break;
                }
                return;
            }

            // Any other status leaves the current handler unchanged.
            switch ( response.Result.CanGiveGift )
            {
                case CanGiveGiftStatus.CanGive:
                    currentHandler = new WhenCanGiveGiftHandler( this );
                    break;
                case CanGiveGiftStatus.AlreadyGivenToday:
                    currentHandler = new WhenCanNotGiveGiftHandler();
                    break;
            }
        }

        public void OnGiftGiven()
        {
            // The handler is swapped before the server call, so a second tap shows the
            // already-given warning instead of giving again.
            currentHandler = new WhenCanNotGiveGiftHandler();
            ServerApi.GiveGiftToFriend( GymOwner.Owner );
        }
    }
}
