/*
 * Wraps a child text label and a pair of decrement and increment buttons, and forwards each button
 * click to one of two callbacks that the owner assigns.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI
{
    public class IncDecControl : MonoBehaviour
    {
        private Text _txt;
        
        public string text { set { _txt.text = value; } }

        public Action OnIncAction;
        public Action OnDecAction;
        
        private void Awake()
        {
            // Children are found by their exact names, so Txt, BtnDec and BtnInc must be direct
            // children, and the text setter works only after this runs.
            _txt = transform.Find("Txt").GetComponent<Text>();
            
            var btnDec = transform.Find("BtnDec").GetComponent<Button>();
            var btnInc = transform.Find("BtnInc").GetComponent<Button>();

            btnDec.onClick.AddListener(OnDec);
            btnInc.onClick.AddListener(OnInc);
        }

        private void OnInc() => OnIncAction?.Invoke();
        
        private void OnDec() => OnDecAction?.Invoke();
    }
}
