using System;

namespace GalraLio.MyGym.View.UI.Base
{
    /// <summary>
    /// A list window with tabs. tabsGenericAliases names the tab buttons in tab order; a button
    /// "prefix_name" switches to the sub-view "name", which is shown alone among its siblings,
    /// and tells onTabSwitchedCallback the new tab.
    /// </summary>
    public abstract class UITabControlledList<T> : UIBaseViewList<T> where T : UIBaseViewListItem
    {
        protected string[] tabsGenericAliases = new string[0];

        public int activeTab { get; private set; }

        public Action<int> onTabSwitchedCallback;

        protected override void Awake()
        {
            base.Awake();
            for (var i = 0; i < tabsGenericAliases.Length; i++)
            {
                var tab = i;
                genericView.SetButtonCallback(tabsGenericAliases[i], () => SwitchTab(tab));
            }
        }

        public virtual void SwitchTab(int tab)
        {
            if (tab < 0 || tab >= tabsGenericAliases.Length)
                return;
            activeTab = tab;
            genericView.IsolateSubView(TabContentAlias(tabsGenericAliases[tab]));
            onTabSwitchedCallback?.Invoke(tab);
        }

        private static string TabContentAlias(string tabAlias) => tabAlias.Substring(tabAlias.IndexOf('_') + 1);
    }
}
