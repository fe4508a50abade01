/*
 * Options for the locked-feature window: a coming-soon flag, or else a custom description.
 */
namespace GalraLio.MyGym.View.UI {
  using Windows.General;

  public class FeatureLockedWindowOptions : IWindowOptions {
    public bool IsComingSoon { get; set; }

    public string Description { get; set; }
  }
}
