/*
 * Gives access to the StatIcon components of the Stat1 and Stat2 children, looked up through the
 * generic view on every access, either by property or by index.
 */
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.HUD
{
    [AddComponentMenu("Kingdom/View/UI/HUD/Stats Grid")]
    [DisallowMultipleComponent]
    public class StatsGrid : UIGenericMonoBehaviour
    {
        public StatIcon statIcon1
        {
            get { return genericView.GetComponent<StatIcon>("Stat1"); }
        }

        public StatIcon statIcon2
        {
            get { return genericView.GetComponent<StatIcon>("Stat2"); }
        }

        public StatIcon this[int index]
        {
            get { return GetIcon(index); }
        }

        public StatIcon GetIcon(int idx)
        {
            // Index 0 maps to Stat1 and 1 to Stat2; any other index, negative ones included,
            // returns null instead of throwing.
            switch (idx)
            {
                case 0:
                    return statIcon1;
                case 1:
                    return statIcon2;
                default:
                    return null;
            }
        }
    }
}
