/*
 * Component that destroys its own GameObject, with everything attached, as soon as Unity wakes it.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace GalraLio.MyGym.Core.Loader
{
    public class LoaderSceneAutoSwitcher : MonoBehaviour
    {
        private static readonly string loaderSceneName = "_Loader";

        /// <summary>
        /// Unity calls Awake by name, so no code references it.
        /// </summary>
        [UsedImplicitly]
        private void Awake()
        {
            Destroy(gameObject);
        }
    }
}
