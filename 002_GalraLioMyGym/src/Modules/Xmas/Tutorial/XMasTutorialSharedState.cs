/*
 * Holds state shared by the Xmas tutorials. The friends-gifts tutorial stage is a static property
 * starting at Initial, so every instance sees one value; the Santa portrait sprite is cached per
 * instance.
 */
using strange.extensions.mediation.impl;
using GalraLio.MyGym.View.UI;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.Modules.Xmas.Tutorial
{
    public class XMasTutorialSharedState
    {
        private static readonly string santaTutorialMessagePortraitResourcePath = "Xmas/UI/SantaAvatar";

        public static FriendsGiftsTutorialStage FriendsGiftsTutorialStage { get; set; } = FriendsGiftsTutorialStage.Initial;

        private Sprite cachedSantaTutorialMessagePortrait;

        public Sprite SantaTutorialMessagePortrait
        {
            get
            {
                // The sprite is loaded from Resources on first use. Unity's null check is also
                // true for a destroyed sprite, which is then reloaded, and a failed load is
                // retried on every access.
                if (cachedSantaTutorialMessagePortrait == null)
                {
                    cachedSantaTutorialMessagePortrait = Resources.Load<Sprite>(santaTutorialMessagePortraitResourcePath);
                }
                return cachedSantaTutorialMessagePortrait;
            }
        }
    }
}
