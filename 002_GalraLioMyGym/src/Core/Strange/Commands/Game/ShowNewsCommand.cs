/*
 * Handles startup news and always dispatches NewsUpdated first. In main mode with no tutorial
 * running, it pans the camera to the mailbox when unread startup news exists and opens the news
 * window once the pan completes. The command holds itself with Retain across the camera animation
 * and the open window, and each path after Retain ends in Release so the command sequence can
 * continue.
 */
using strange.extensions.command.impl;
using System.Linq;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Providers;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.View.CameraHelpers;
using GalraLio.MyGym.View.News;
using GalraLio.MyGym.View.UI;
using WindowTypes = GalraLio.MyGym.View.UI.WindowTypes;
using GalraLio.MyGym.View.UI.Windows.News;
using UnityEngine;

namespace GalraLio.MyGym.Core.Strange.Commands.Game
{
    public class ShowNewsCommand : Command
    {
        [Inject]
        public INewsProvider NewsProvider { get; set; }

        [Inject]
        public WindowWithOptionsRequest WindowWithOptionsRequest { get; set; }

        [Inject]
        public ISplash Splash { get; set; }

        [Inject]
        public Logic.Core.Game Game { get; set; }

        [Inject]
        public WindowClosed WindowClosedSignal { get; set; }

        [Inject]
        public NewsUpdated NewsUpdated { get; set; }

        [Inject]
        public LogicTutorial LogicTutorial { get; set; }

        public override void Execute()
        {
            NewsUpdated.Dispatch();
            // This early return happens before Retain, so no Release is needed.
            if (!Game.IsInMainMode || LogicTutorial.IsAnyTutorialRunning)
            {
                return;
            }
            Retain();
            // Only entries that are both not acquired and flagged ShowOnStartup trigger the camera
            // pan; otherwise the command releases immediately.
            if (NewsProvider.GetNews().Any(entry => !entry.IsAcquired && entry.ShowOnStartup))
            {
                var mailboxCityObject = Object.FindObjectOfType<MailboxCityObject>();
                IGameCamera cameraController = CameraController.instance;
                cameraController.Animate(
                    new CameraMovement()
                    {
                        Position = mailboxCityObject.transform.position,
                        Interruptable = false,
                        Zoom = 0.75f,
                        OnComplete = OnMailboxShown
                    }, 
                    false);
                cameraController.CenterCameraOn(mailboxCityObject.transform.position, null, false, false);
            }
            else
            {
                Release();
            }
        }

        private void OnMailboxShown(bool b)
        {
            var allNews = NewsProvider.GetNews();
            // This re-check ignores IsAcquired, so the window opens if any entry is flagged
            // ShowOnStartup, and it receives all news.
            if (allNews.All(entry => !entry.ShowOnStartup))
            {
                Release();
                return;
            }

            WindowClosedSignal.AddListener(OnWindowClosed);
            WindowWithOptionsRequest.Dispatch(new WindowTypes.NewsWindowType(), new NewsWindowOptions()
            {
                allNews = allNews
            });
        }

        /// <summary>
        /// Any window close ends the wait, not only the news window, since the type is not checked.
        /// </summary>
        private void OnWindowClosed(WindowType type)
        {
            WindowClosedSignal.RemoveListener(OnWindowClosed);
            Release();
        }
    }
}
