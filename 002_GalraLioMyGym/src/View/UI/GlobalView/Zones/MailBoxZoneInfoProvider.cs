/*
 * Mailbox zone sign. Refresh counts the news items not yet acquired, shows that count as text, and
 * marks the zone available only when the count is above zero. Clicking the sign runs the base
 * handling and then the scene's NewsOpener.
 */
using System.Linq;
using GalraLio.MyGym.Logic.Providers;
using GalraLio.MyGym.Presentation.Openers;

namespace GalraLio.MyGym.View.UI.GlobalView.Zones
{
    using System;
    using UnityEngine;
    public sealed class MailBoxZoneInfoProvider : ZoneInfoProvider
    {
        /// <inheritdoc />
        protected override string ZoneNameKey => "NewsWindowTitle";

        /// <inheritdoc />
        public override bool ShouldMoveCameraManually => false;

        /// <inheritdoc />
        public override bool NeedShortSign => true;

        [Inject] public INewsProvider NewsProvider { private get; set; }

        private NewsOpener _newsOpener;

        /// <summary>
        /// Looks up the NewsOpener in the scene on first use and caches it. While none is found,
        /// the lookup repeats on each use and the click does nothing.
        /// </summary>
        private NewsOpener NewsOpener
        {
            get
            {
                if (_newsOpener == null) _newsOpener = GameObject.FindObjectOfType<NewsOpener>();
                return _newsOpener;
            }
        }

        public override void Refresh()
        {
            var newsCount = NewsProvider.GetNews().Where(t => !t.IsAcquired)?.Count();

            CurrentTemplate = new ZoneWithTextTemplate
            {
                IsAvailable = newsCount > 0,
                Text = newsCount.ToString(),
                Sprite = Icons.GlobalView.MailBox
            };
        }

        /// <inheritdoc />
        public override void OnSignClicked()
        {
            base.OnSignClicked();
            NewsOpener?.TryClick();
        }
    }
}
