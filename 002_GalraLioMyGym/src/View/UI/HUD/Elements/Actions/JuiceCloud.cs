using UnityEngine;

namespace GalraLio.MyGym.View.UI.HUD.Elements.Actions
{
    /// <summary>Scene marker the juice cloud hangs over (one per scene).</summary>
    public class JuiceCloud : MonoBehaviour
    {
        public static JuiceCloud instance { get; private set; }

        private void Awake() => instance = this;

        private void OnDestroy()
        {
            if (instance == this)
                instance = null;
        }
    }
}
