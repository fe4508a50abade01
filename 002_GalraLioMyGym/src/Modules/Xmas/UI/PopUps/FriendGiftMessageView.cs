/*
 * Fills a gift message with the sender's name and avatar once Start runs, so Init must set the
 * gift before then. A gift with no sender id keeps the prefab's sender text and avatar.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Social;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.Modules.Xmas.UI.PopUps
{
    public class FriendGiftMessageView : GiftMessageView
    {
        [SerializeField] [EditorAssigned] protected Text sender;
        [SerializeField] [EditorAssigned] protected Image avatar;

        [Inject]
        public AvatarLoader AvatarLoader { get; set; }
        
        protected override void Start()
        {
            base.Start();
            FetchGiftInfo();
        }

        private async void FetchGiftInfo()
        {
            if (string.IsNullOrEmpty(Gift.SenderId)) {
                return;
            }
            sender.text = Gift.SenderName;
            var avatarSprite = await AvatarLoader.GetAvatarAsync(Gift.SocialNetwork, Gift.SenderId);
            // The sprite arrives after an await, and the view may have been destroyed by then.
            // Unity's bool check on the Image skips the assignment in that case.
            if (avatar) {
                avatar.sprite = avatarSprite;
            }
        }
    }
}
