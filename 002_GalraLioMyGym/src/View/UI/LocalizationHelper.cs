using GalraLio.MyGym.Data;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI
{
    /// <summary>
    /// Puts the localized text of locId into the Text on this object whenever it is enabled; while
    /// disabled the text is left to other code.
    /// </summary>
    [RequireComponent(typeof(Text))]
    public class LocalizationHelper : MonoBehaviour
    {
        public string locId;

        private void OnEnable()
        {
            if (!string.IsNullOrEmpty(locId))
                GetComponent<Text>().text = Loc.Get(locId);
        }
    }
}
