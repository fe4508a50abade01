/*
 * Hint window component marked Obsolete. Its only behaviour is destroying its own game object when
 * KillWindow is called.
 */
using GalraLio.MyGym;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.HintWindow
{
    [AddComponentMenu("Kingdom/View/UI/Hint Window/Hint Window")]
    [Obsolete("Update code before use!")]
    public class HintWindow : MonoBehaviour
    {
        private void Start()
        {
            
        }
        
        public void KillWindow()
        {
            Destroy(gameObject);
        }
    }
}
