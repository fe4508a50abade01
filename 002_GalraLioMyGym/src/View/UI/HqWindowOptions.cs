/*
 * Options for opening the HQ window, carrying only the new-trainers flag.
 */
namespace GalraLio.MyGym.View.UI {
  using GalraLio.MyGym.View.UI.Windows.General;

  public class HqWindowOptions : IWindowOptions {
    public bool NewTrainersAvailable { get; set; }
  }
}
