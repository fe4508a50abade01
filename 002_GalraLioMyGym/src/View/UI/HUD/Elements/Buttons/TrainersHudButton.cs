/*
 * HUD button that opens the trainers window, enabled only while the trainers feature reports it
 * can be used.
 */
using GalraLio.MyGym.Logic.Trainers.Facade;

// ReSharper disable once CheckNamespace

namespace GalraLio.MyGym.View.UI.HUD.Elements.Buttons
{
    public class TrainersHudButton : HudWindowOpener
    {
        [Inject]
        public LogicTrainers Trainers { get; set; }

        public override WindowType Type => new WindowTypes.Trainers();

        protected override bool CanBeEnabled => Trainers.CanUseMyFeature.CanUse;
    }
}
