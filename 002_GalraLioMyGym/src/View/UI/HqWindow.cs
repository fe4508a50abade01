/*
 * The HQ window. Its options carry only whether new trainers are available, and parsing copies
 * that flag into the view model; the default options leave it false.
 */
namespace GalraLio.MyGym.View.UI {
  using GalraLio.MyGym.View.UI.Base;
  using GalraLio.MyGym.View.UI.Windows.General;
  using UnityEngine;

  [RequireComponent(typeof(UIGenericView))]
  public class HqWindow : Window<HqViewModel, HqWindowOptions> {
    public override WindowType Type => new WindowTypes.HQ();

    protected override HqWindowOptions DefaultOptions => new HqWindowOptions();

    protected override void ParseOptions(HqWindowOptions opts) {
      ViewModel.NewTrainersAvailable = opts.NewTrainersAvailable;
    }
  }
}
