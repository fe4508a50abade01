/*
 * Base list item that reports clicks through OnClickCallback. Awake wires either the first Button
 * in its hierarchy or, when buyButtonAlias is set, the generic-view button with that alias.
 * selected is a plain flag that derived items may override.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI.Base
{
    public class UIBaseViewListItem : UIGenericMonoBehaviour
    {
        public delegate void OnUIBaseViewListItemClickDelegate(UIBaseViewListItem item);

        [HideInInspector] public int idx;

        [HideInInspector] 
        public OnUIBaseViewListItemClickDelegate OnClickCallback;
        
        protected string buyButtonAlias;

        protected void Awake()
        {
            // buyButtonAlias must already be set when Awake runs for the alias branch to be taken.
            if (buyButtonAlias == null)
            {
                var button = GetComponentInChildren<Button>();
                if (button != null)
                    button.onClick.AddListener(() =>
                    {
                        if (OnClickCallback != null) OnClickCallback(this);
                    });
            }
            else
                genericView.SetButtonCallback(buyButtonAlias, () => { OnClickCallback(this); });
        }

        public virtual bool selected { get; set; }
    }
}
