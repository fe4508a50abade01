/*
 * When this object starts, it takes one pending gift from the first TreeView in the scene. It
 * shows the gift as an overhead message that follows this object's transform, using the daily or
 * friend prefab according to the gift's IsDailyGift flag, and then calls Hide(4) on the message.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Modules.Xmas.UI.PopUps;
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine;

namespace GalraLio.MyGym.Modules.Xmas.Tree
{
    public class FallingGift : MonoBehaviour
    {
        [UsedImplicitly]
        public void Start()
        {
            var gift = FindObjectOfType<TreeView>().FetchGift();
            // With no pending gift, no message is created.
            if (gift == null)
                return;
            
            var holder = new OverheadIconInstanceHolder<GiftMessageView>(gift.IsDailyGift ? dailyGiftPrefab : friendGiftPrefab)
            {
                icon = { worldPositionProvider = new DynamicWorldPositionProvider(transform)}
            };
            holder.instance.Init(gift);
            holder.instance.gameObject.SetActive(true);
            
            holder.instance.Hide(4);
        }

        [SerializeField, JetBrains.Annotations.EditorAssigned]
        protected GiftMessageView dailyGiftPrefab;

        [SerializeField, JetBrains.Annotations.EditorAssigned]
        protected GiftMessageView friendGiftPrefab;
    }
}
