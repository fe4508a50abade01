/*
 * Experience bar built on HudSlider. It redraws when a level loads, when experience changes and
 * whenever it is shown. Using the profile's experience threshold table, it maps total experience
 * to a level, progress within that level and the level's width.
 */
using strange.extensions.mediation.impl;
using GalraLio.MyGym.Logic.PlayerProfile.Facade;
using GalraLio.MyGym.Core.Strange.Signals;
using GalraLio.MyGym.Logic.PlayerProfile;

namespace GalraLio.MyGym.View.UI.HUD.Elements
{
    // ReSharper disable once ClassNeverInstantiated.Global
    public class ExperienceHudElement : HudSlider
    {
        [Inject]
        public ILogicPlayerProfile PlayerProfile { get; set; }

        [Inject]
        public LevelLoaded LevelLoaded { get; set; }

        [Inject]
        public ExperienceChanged ExperienceChanged { get; set; }

        protected override void Start()
        {
            base.Start();
            LevelLoaded.AddListener(UpdateView);
            ExperienceChanged.AddListener(UpdateView);
        }

        /// <summary>
        /// These two overloads only adapt the two signals' parameter lists to Redraw; their
        /// arguments are ignored.
        /// </summary>
        private void UpdateView(int i)
        {
            Redraw();
        }

        private void UpdateView(int newValue, int delta)
        {
            Redraw();
        }

        protected override void OnElementShown(bool value)
        {
            if (value)
                Redraw();
        }

        protected override int Total
        {
            get { return PlayerProfile.experience; }
        }

        protected override int Normalized(float value)
        {
            var level = Level(value);
            // Progress inside the level is experience minus the threshold where the current level
            // began. For example, if that threshold were 100 and value 180, the result would be
            // 80.
            return (int)(value - PlayerProfile.expLevels.GetPrevExpThreshold(level));
        }

        protected override int Ceil(float value)
        {
            var level = Level(value);
            // Width of the level is the threshold returned for this experience value minus the
            // previous one. With thresholds 100 and 250 this gives 150, so the text reads
            // "80/150".
            return PlayerProfile.expLevels.GetCurrentExpThreshold((int)value) - PlayerProfile.expLevels.GetPrevExpThreshold(level);
        }

        protected override int Level(float value)
        {
            return PlayerProfile.expLevels.GetLevelByTable((int)value);
        }

        protected override bool IsMaximum(float value)
        {
            // Once experience reaches MaxExp, HudSlider shows "MAX" with a full bar.
            return PlayerProfile.expLevels.MaxExp <= value;
        }

    }
}
