using System;
using System.Collections.Generic;
using GalraLio.MyGym.Network.Messages;
using UnityEngine;

namespace GalraLio.MyGym.Data.News
{
    /// <summary>
    /// A news entry shipped with the game (edited in the LocalNewsData asset): its text per
    /// language, picture, whether it pops up at start, and its coin and bucks rewards (0 = none).
    /// </summary>
    [Serializable]
    public class LocalNewsConfig
    {
        public string Id;
        public List<NewsLocalization> Message = new List<NewsLocalization>();
        public Sprite Picture;
        public bool ShowOnStartup;
        public int CoinsReward;
        public int BucksReward;
    }

    /// <summary>
    /// The asset that holds the bundled news.
    /// </summary>
    public class LocalNewsData : ScriptableObject
    {
        public List<LocalNewsConfig> News = new List<LocalNewsConfig>();
    }
}
