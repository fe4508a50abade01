/*
 * Each tree handler pairs what a tap on the Xmas tree does with the overhead icon to show, and two
 * of them also make the tree jump. The first three follow FriendTreeHandlerProvider's state on a
 * friend's tree. The rest cover the event's phases: locked by level or start time, then collecting
 * and unpacking gifts, then the end. Most taps open a window through WindowRequestSignal, with
 * options that say why it opened.
 */
using System;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Modules.Xmas.UI.Windows;
using GalraLio.MyGym.View.UI;
using WindowTypes = GalraLio.MyGym.View.UI.WindowTypes;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityEngine;

namespace GalraLio.MyGym.Modules.Xmas.Tree
{
    /// <summary>
    /// Used while the server answer is pending: no icon, and taps do nothing.
    /// </summary>
    public class WhenNetworkStateUnkownHandler :
        TreeHandler
    {
        public override void TapOnTree()
        {
        }

        public override XmasTreeIcon OverheadIconType
        {
            get { return XmasTreeIcon.NoIcon; }
        }
    }
    
    public class WhenCanGiveGiftHandler :
        TreeHandler
    {
        private FriendTreeHandlerProvider handlerProvider;

        public WhenCanGiveGiftHandler(FriendTreeHandlerProvider treeHandlerProvider)
        {
            handlerProvider = treeHandlerProvider;
        }

        /// <summary>
        /// The gift is given through TreeView first; then the provider swaps to the cannot-give
        /// handler and sends the gift to the server.
        /// </summary>
        public override void TapOnTree()
        {
            TreeView.GiveFriendGift();
            handlerProvider.OnGiftGiven();
        }
        public override XmasTreeIcon OverheadIconType
        {
            get { return XmasTreeIcon.CanGiveGift; }
        }
    }

    public class WhenCanNotGiveGiftHandler :
        TreeHandler
    {
        public override void TapOnTree()
        {
            WindowRequestSignal.Dispatch(new WindowTypes.ChristmasGiftsWarning(),
                new ChristmasGiftWarningWindowOptions {Reason = WarningReason.AlreadyGivenToThisFriend});
        }

        public override XmasTreeIcon OverheadIconType
        {
            get { return XmasTreeIcon.CanNotGiveGift; }
        }
    }

    public class WhenLevelIsTooLow :
        TreeHandler
    {
        private readonly int level;

        public WhenLevelIsTooLow( int level )
        {
            this.level = level;
        }
        
        public override void TapOnTree()
        {
            // The required level goes in LevelLock; WhenEventIsNotYetStartedHandler opens the same
            // locked window with TimeLock instead.
            WindowRequestSignal.Dispatch(new WindowTypes.ChristmasGiftsLocked(), new ChristmasGiftLockedWindowOptions {LevelLock = level});
        }

        public override XmasTreeIcon OverheadIconType
        {
            get { return XmasTreeIcon.NoIcon; }
        }
    }

    public class WhenEventIsNotYetStartedHandler :
        TreeHandler
    {
        private readonly DateTime startTime;

        public WhenEventIsNotYetStartedHandler( DateTime startTime )
        {
            this.startTime = startTime;
        }

        public override void TapOnTree()
        {
            WindowRequestSignal.Dispatch(new WindowTypes.ChristmasGiftsLocked(), new ChristmasGiftLockedWindowOptions {TimeLock = startTime});
        }

        public override XmasTreeIcon OverheadIconType
        {
            get { return XmasTreeIcon.WithTimer; }
        }
    }

    public class WhenGiftsAreReadyToBeCollectedHandler :
        TreeHandler
    {
        public override bool TreeShouldJump
        {
            get { return true; }
        }
        
         public override void TapOnTree()
        {
            // Casting to bool uses Unity's object check, which is false for a missing or destroyed
            // icon.
            if( (bool)Icon )
            {
                // Shrinks the icon to zero over 0.2 seconds with an ease-in-back curve and then
                // destroys it. The completion callback checks the game object again because it may
                // have been destroyed while the tween ran.
                LeanTween.scale( Icon.gameObject, Vector3.zero, 0.2f).setEase(LeanTweenType.easeInBack).setOnComplete(() =>
                {
                    if( Icon.gameObject )
                    {
                        UnityEngine.Object.Destroy( Icon.gameObject );
                    }
                });
            }

            // Gifts are handed out whether or not an icon was present.
            TreeView.GiveAvailableGifts();
        }

        public override XmasTreeIcon OverheadIconType
        {
            get { return XmasTreeIcon.GiftsReadyToBeCollected; }
        }
    }

    public class WhenEventStartedButNoGiftsToCollectHandler :
        TreeHandler
    {
        public override void TapOnTree()
        {
            // Each tap logs a warning and then shows the not-yet-time-to-unpack warning.
            Debug.LogWarning("WhenEventStartedButNoGiftsToCollectHandler");
            WindowRequestSignal.Dispatch(new WindowTypes.ChristmasGiftsWarning(),
                new ChristmasGiftWarningWindowOptions {Reason = WarningReason.NotYetTimeToUnpack});
        }

        public override XmasTreeIcon OverheadIconType
        {
            get { return XmasTreeIcon.Simple; }
        }
    }
    
    public class WhenGiftsShouldBeUnpackedHandler :
        TreeHandler
    {
        public override XmasTreeIcon OverheadIconType
        {
            get { return XmasTreeIcon.GiftsReadyToBeUnpacked; }
        }

        public override bool TreeShouldJump
        {
            get { return true; }
        }

        public override void TapOnTree()
        {
            // The remaining count is read at tap time, so the window reflects gifts already
            // unpacked.
            WindowRequestSignal.Dispatch(new WindowTypes.ChristmasGift(), new ChristmasGiftWindowOptions { GiftCount = XmasLogic.GiftsToUnpackRemaining });
        }
    }

    public class WhenUnpackedAllGiftsHandler :
        TreeHandler
    {
         public override XmasTreeIcon OverheadIconType
        {
            get { return XmasTreeIcon.NoIcon; }
        }
         
         public override void TapOnTree()
        {
            // This window is opened with no options.
            WindowRequestSignal.Dispatch(new WindowTypes.ChristmasMerryChristmas(), null);
        }
    }

    public class WhenEventIsOverHandler :
        TreeHandler
    {
        public override void TapOnTree()
        {
            // This handler only logs; in this phase the tree is not expected to be visible.
            Debug.LogWarning("Xmas event is over. You shouldn't see the tree at all!");
        }

        public override XmasTreeIcon OverheadIconType
        {
            get { return XmasTreeIcon.NoIcon; }
        }
    }
}
