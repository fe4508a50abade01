/*
 * Opens the rate-us window only when four conditions hold: the player's level has reached
 * balanceData.Constants.showRateUsLevel, no tutorial is running, the game has started and the
 * player has not rated yet. With a threshold of 5, for example, a level-4 player releases at once.
 * Otherwise the command retains itself and releases when a RateUs window closes.
 */
using GalraLio.MyGym.Core.Advertisements;
using UnityEngine;
using strange.extensions.command.impl;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.PlayerProfile.Facade;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows;

namespace GalraLio.MyGym.Core.Strange.Commands.Game
{
    public class TryShowRateUsWindowCommand : Command
    {
        [Inject]
        public WindowRequestSignal WindowRequestSignal { get; set; }

        [Inject]
        public DataTables DataTables { get; set; }
        
        [Inject]
        public ILogicPlayerProfile PlayerProfile { get; set; }

        [Inject]
        public LogicTutorial LogicTutorial { get; set; }

        [Inject]
        public Logic.Core.Game Game { get; set; }
        
        [Inject]
        public WindowClosed WindowClosed { get; set; }

        public override void Execute()
        {
            Retain();
            // The listener is attached before the check and detached in the else branch, so it
            // stays only while a window was requested.
            WindowClosed.AddListener(OnWindowClosed);
            var balanceData = DataTables.instance.balanceData;
            if (PlayerProfile.level >= balanceData.Constants.showRateUsLevel &&
                !LogicTutorial.IsAnyTutorialRunning && Game.HasStarted && !PlayerProfile.alreadyRateUs)
            {
                WindowRequestSignal.Dispatch(new View.UI.WindowTypes.RateUs());
            }
            else
            {
                WindowClosed.RemoveListener(OnWindowClosed);
                Release();
            }
        }

        private void OnWindowClosed(WindowType windowTypes)
        {
            // Closes of other windows are ignored, keeping the command retained.
            if (windowTypes is View.UI.WindowTypes.RateUs)
            {
                WindowClosed.RemoveListener(OnWindowClosed);
                Release();
            }
            
        }
    }
}
