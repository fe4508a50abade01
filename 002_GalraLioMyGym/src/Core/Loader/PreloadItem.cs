/*
 * Serializable description of one preload entry, a resource or a scene given by path. Its flags
 * cover scene activation, waiting on the previous entry and holding startup until it loads.
 */
using System;
using GalraLio.MyGym.Core.Assets;
using UnityEngine;

namespace GalraLio.MyGym.Core.Loader
{
    [Serializable]
    public class PreloadItem
    {
        public enum ItemType
        {
            Resource,
            Scene
        }

        public ItemType itemType;

        [ResourceSelectorAttribute(typeof(UnityEngine.Object))]
        public string resourcePath;
        public bool allowSceneActivation;
        public bool waitForPrevious;
        public bool delayStartupUntilLoaded;

        /// <summary>
        /// By default scenes activate, the entry does not wait for the previous one, and startup is
        /// not delayed.
        /// </summary>
        public PreloadItem(ItemType itemType, string resourcePath, bool allowSceneActivation = true, bool waitForPrevious = false, bool delayStartupUntilLoaded = false)
        {
            this.itemType = itemType;
            this.resourcePath = resourcePath;
            this.allowSceneActivation = allowSceneActivation;
            this.waitForPrevious = waitForPrevious;
            this.delayStartupUntilLoaded = delayStartupUntilLoaded;
        }
    }
}
