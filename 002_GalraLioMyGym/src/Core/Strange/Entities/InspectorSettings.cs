using UnityEngine;

namespace GalraLio.MyGym.Core.Strange.Entities
{
    /// <summary>
    /// Loads a ScriptableObject of type T from Resources and exposes it as Data.
    /// </summary>
    public class InspectorSettings<T> where T : ScriptableObject
    {
        public virtual T Data
        {
            get;
            private set;
        }

        [PostConstruct]
        public void Prepare()
        {
            // The asset must be named after the type, for example AppSettings loads from
            // "Settings/AppSettings".
            string path = "Settings/" + typeof(T).Name;

            Data = Resources.Load<T>(path);

            // When the asset is missing, Data stays null and OnLoaded is never called, so callers
            // must handle a null Data.
            if (Data == null)
            {
                Debug.LogError("Error while loading settings from path " + path);
                return;
            }

            OnLoaded();
        }

        /// <summary>
        /// Method, which is supposed to be overriden.
        /// Called once settings have been retreived from the disk.
        /// </summary>
        protected virtual void OnLoaded()
        {
        }
    }
}
