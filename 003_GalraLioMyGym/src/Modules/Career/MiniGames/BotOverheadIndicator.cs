/*
 * Puts a given sprite on the overhead image shown above a bot.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.Modules.Career.MiniGames
{
    public class BotOverheadIndicator : MonoBehaviour
    {
        [SerializeField, EditorAssigned]
        private Image avatar;
        
        public void SetAvatar(Sprite sprite)
        {
            // Unity's overloaded null check skips calls that arrive after the indicator is
            // destroyed, and a null sprite keeps the current image.
            if (!this || !gameObject || sprite == null)
            {
                return;
            }
            
            avatar.sprite = sprite;
        }
    }
}
