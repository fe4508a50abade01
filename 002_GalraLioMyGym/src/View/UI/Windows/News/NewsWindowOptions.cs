/*
 * Options for opening the news window; allNews, when set, is displayed without querying the
 * provider.
 */
using System.Collections.Generic;
using GalraLio.MyGym.Network.Messages;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.Windows.News
{
    public class NewsWindowOptions : IWindowOptions
    {
        public List<NewsEntry> allNews { get; set; }
    }
}
