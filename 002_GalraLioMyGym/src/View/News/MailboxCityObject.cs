/*
 * Shows or hides a mailbox's overhead icon and sets its animator flag from the news and tutorial
 * state. Awake creates the icon and pins it to the world position of the "OverheadPos" child.
 * Start subscribes one refresh method to the news-updated, tutorial-started and tutorial-finished
 * signals, and OnDestroy removes those listeners again. The refresh shows the icon only while
 * there are unread messages and no tutorial is running.
 */
using System;
using JetBrains.Annotations;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Core.Strange.Signals.Tutorial;
using GalraLio.MyGym.Logic.Core;
using GalraLio.MyGym.Logic.Providers;
using GalraLio.MyGym.Logic.Tutorial;
using GalraLio.MyGym.View.Rooms;
using static GalraLio.MyGym.View.UI.HUD.GenericOverheadIcon;
using GalraLio.MyGym.View.UI.OverheadUI;
using UnityEngine;

namespace GalraLio.MyGym.View.News
{
    public class MailboxCityObject : strange.extensions.mediation.impl.View
    {
        [Inject]
        public Game Game { get; set; }

        [Inject]
        public INewsProvider NewsProvider { get; set; }

        [Inject]
        public NewsUpdated NewsUpdated { get; set; }

        [Inject]
        public OnTutorialStarted OnTutorialStarted { get; set; }

        [Inject]
        public OnTutorialFinished OnTutorialFinished { get; set; }

        [Inject]
        public LogicTutorial LogicTutorial { get; set; }

        [SerializeField]
        protected Holder iconHolder;

        private Animator animator;

        /// <summary>
        /// There is no getter; the value is written straight to the click callback of the holder's
        /// instance.
        /// </summary>
        public Action overheadUiAction
        {
            set { iconHolder.instance.onClick = value; }
        }

        protected override void Awake()
        {
            base.Awake();

            animator = GetComponent<Animator>();
            // A missing "OverheadPos" child makes Find return null and this line throw. Only a
            // Vector3 copy of the position is taken, so later moves of the child do not change it.
            var indicatorTransform = transform.Find("OverheadPos").position;

            iconHolder.Instantiate(this, true);
            iconHolder.icon.worldPositionProvider = new FixedWorldPositionProvider(indicatorTransform, true);
        }

        protected override void Start()
        {
            base.Start();

            // All three signals call the same refresh, so each event checks both conditions again
            // from scratch.
            NewsUpdated.AddListener(SetUnreadNews);
            OnTutorialStarted.AddListener(SetUnreadNews);
            OnTutorialFinished.AddListener(SetUnreadNews);
        }

        private void SetUnreadNews()
        {
            // The tutorial check wins: if a tutorial is running and there is unread news, the
            // result is false and the icon stays hidden.
            var hasUnreadMessages = !LogicTutorial.IsAnyTutorialRunning && NewsProvider.HasUnreadMessages;

            iconHolder.icon.gameObject.SetActive(hasUnreadMessages);
            animator.SetBool("HasUnreadMessages", hasUnreadMessages);
        }

        protected override void OnDestroy()
        {
            // The null-conditional calls keep teardown from throwing when these properties were
            // never injected.
            OnTutorialStarted?.RemoveListener(SetUnreadNews);
            OnTutorialFinished?.RemoveListener(SetUnreadNews);
            NewsUpdated?.RemoveListener(SetUnreadNews);

            base.OnDestroy();
        }
    }
}
