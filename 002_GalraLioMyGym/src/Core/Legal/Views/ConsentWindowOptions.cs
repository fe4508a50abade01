/*
 * Consent window options; the callback gets the under-16 flag, then the consent answer.
 */
using System;
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.Core.Legal.Views
{
    public class ConsentWindowOptions : IWindowOptions
    {
        public Action<bool, bool> ResultCallback { get; set; }
    }
}
