using System;
using GalraLio.MyGym.Core.Assets;
using UnityEngine;

namespace GalraLio.MyGym.View.Actions
{
    /// <summary>
    /// An image with a small version at hand and a full one loaded on demand: Sprite is the full
    /// one once loaded, the small one before. Changed tells when the full one arrived.
    /// </summary>
    public class LazyImageContainer
    {
        private readonly Sprite lowRes;
        private readonly LazyLoadSprite highRes;

        public event Action Changed;

        public LazyImageContainer(Sprite lowRes, LazyLoadSprite highRes)
        {
            this.lowRes = lowRes;
            this.highRes = highRes;
        }

        public Sprite Sprite => highRes?.Resource != null ? highRes.Resource : lowRes;

        public void LoadHighRes(MonoBehaviour owner)
        {
            if (highRes == null || !highRes.IsValidResource)
                return;
            highRes.LoadAsync(owner, sprite =>
            {
                if (sprite != null)
                    Changed?.Invoke();
            });
        }
    }
}
