/*
 * A StrangeIoC view with no behaviour of its own that exposes four injected properties: a
 * window-with-options request, a rewarder, and gym-reload and full-game-reload dependencies.
 */
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Core.Utils;
using GalraLio.MyGym.Logic.Achievements;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Rewards;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.View.UI.Windows;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace GalraLio.Utils
{
    public class HotKeyListener : strange.extensions.mediation.impl.View
    {
        [Inject]
        public WindowWithOptionsRequest Request { get; set; }

        [Inject]
        public IRewarder Rewarder { get; set; }

        [Inject]
        public ReloadGym ReloadGym { get; set; }

        [Inject]
        public ReloadGameCompletely ReloadGameCompletly { get; set; }

    }
}
