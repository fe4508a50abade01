/*
 * Shows a rating of one to three stars. A level above zero activates the object and turns on
 * Star1, Star2 and Star3 for values above 0, 1 and 2. Zero or less hides the whole object.
 */
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;
using UnityEngine.UI;

// ReSharper disable once CheckNamespace


namespace GalraLio.MyGym.View.UI.HUD
{
    [AddComponentMenu("Kingdom/View/UI/HUD/Stars Icon")]
    [DisallowMultipleComponent]
    public class StarsIcon : UIGenericMonoBehaviour
    {
        private bool activeStar1
        {
            set { genericView.SetActive("Star1", value); }
        }

        private bool activestar2
        {
            set { genericView.SetActive("Star2", value); }
        }

        private bool activeStar3
        {
            set { genericView.SetActive("Star3", value); }
        }

        public int level
        {
            set
            {
                // Example: level 2 shows Star1 and Star2 and hides Star3; level 5 shows all three.
                if (value > 0)
                {
                    gameObject.SetActive(true);
                    activeStar1 = value > 0;
                    activestar2 = value > 1;
                    activeStar3 = value > 2;
                }
                else
                {
                    gameObject.SetActive(false);
                }
            }
        }
    }
}
