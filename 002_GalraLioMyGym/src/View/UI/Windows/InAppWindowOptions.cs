/*
 * Carries the purchased item, when known, and an action that InAppSuccessfulWindow invokes as it
 * closes.
 */
using System;
using GalraLio.MyGym.Logic.Shop.Items;
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.View.UI.Windows
{
    public class InAppWindowOptions : IWindowOptions
    {
        public InAppItem Item { get; set; }
        public Action OnCloseAction { get; set; }
    }
}
