/*
 * Terms window options; OnAccepted runs after the user accepts.
 */
using System;
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.Core.Legal.Views
{
    public class TermsOfUseWindowOptions : IWindowOptions
    {
        public Action OnAccepted { get; set; }
    }
}
