using System;
using System.Collections;
using UnityEngine;

namespace GalraLio.MyGym.Core.Assets
{
    /// <summary>
    /// A sprite in Resources that is loaded only when asked for (at path) and can be let go of
    /// again. Resource is the sprite once loaded, null before.
    /// </summary>
    [Serializable]
    public class LazyLoadSprite
    {
        public string path;

        [NonSerialized] private Sprite loaded;

        public LazyLoadSprite()
        {
        }

        public LazyLoadSprite(string path)
        {
            this.path = path;
        }

        public bool IsValidResource => !string.IsNullOrEmpty(path);

        public Sprite Resource => loaded;

        /// <summary>Loads in the background on owner's coroutines and hands over the sprite (null when missing).</summary>
        public void LoadAsync(MonoBehaviour owner, Action<Sprite> onLoaded)
        {
            if (loaded != null)
            {
                onLoaded?.Invoke(loaded);
                return;
            }
            owner.StartCoroutine(Load(onLoaded));
        }

        public void Unload()
        {
            if (loaded != null)
                Resources.UnloadAsset(loaded);
            loaded = null;
        }

        private IEnumerator Load(Action<Sprite> onLoaded)
        {
            var request = Resources.LoadAsync<Sprite>(path);
            yield return request;
            loaded = request.asset as Sprite;
            onLoaded?.Invoke(loaded);
        }
    }
}
