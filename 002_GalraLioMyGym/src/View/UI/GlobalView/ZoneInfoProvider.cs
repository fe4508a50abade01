/*
 * Base for per-zone sign logic: subclasses pick the template, and every CurrentTemplate assignment
 * raises TemplateChanged for the sign view model. The view model also calls Refresh once a second.
 * By default, Refresh turns GetStatusIcons into an UnlockedZone with sorted icons.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using GalraLio.MyGym.Core.Strange.Signals;
using UnityEngine;

namespace GalraLio.MyGym.View.UI.GlobalView
{
    public abstract class ZoneInfoProvider
    {
        #region Contracts

        /// <summary>
        /// Starts with an empty handler so raising the event needs no null check.
        /// </summary>
        public event Action TemplateChanged = () => { };

        protected virtual string ZoneNameKey { get; } = string.Empty;

        #endregion

        #region Binding

        /// <summary>
        /// Until the first Refresh, the template is an unlocked zone with no icons.
        /// </summary>
        private ZoneSignTemplate template = new UnlockedZone();

        #endregion

        [Inject]
        public WindowRequestSignal WindowRequestSignal { get; set; }

        public virtual string Name => Data.Loc.Get(ZoneNameKey);


        public virtual bool NeedShortSign => false;

        public ZoneSignTemplate CurrentTemplate
        {
            get => template;
            protected set
            {
                // There is no equality check, so the event fires even when the same template is
                // assigned again.
                template = value;
                TemplateChanged();
            }
        }

        public virtual bool ShouldMoveCameraManually => true;

        protected void ShowStatusIcons()
        {
            UnlockedZone unlocked = new UnlockedZone();
            // Icons are grouped by sprite and the groups are sorted largest first. GroupBy keeps
            // first-seen order and the sort is stable, so A,B,A,C,A,B becomes A,A,A,B,B,C.
            IEnumerable<ZoneInfoStatusIcon> info = GetStatusIcons()
                .Select(sprite => new ZoneInfoStatusIcon(sprite))
                .GroupBy(icon => icon.Sprite)
                .OrderByDescending(icons => icons.Count())
                .SelectMany(icons => icons);

            unlocked.InfoIcons.AddRange(info);
            CurrentTemplate = unlocked;
        }

        protected virtual IEnumerable<Sprite> GetStatusIcons()
        {
            yield break;
        }

        public virtual void Refresh() => ShowStatusIcons();

        public virtual void OnSignClicked() {}
    }
}
