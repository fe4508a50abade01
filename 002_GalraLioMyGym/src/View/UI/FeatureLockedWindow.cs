/*
 * A base window for locked features that needs no view model and only sets a description text. Its
 * options show either the localized coming-soon text or a description from the caller, and the
 * default options choose coming soon.
 */
namespace GalraLio.MyGym.View.UI {
  using GalraLio.MyGym.View.UI.Windows.General;
  using Data;
  using JetBrains.Annotations;
  using Logic.Core;
  using UnityEngine;
  using UnityEngine.UI;

  public abstract class FeatureLockedWindow : Window<EmptyWinowViewModel, FeatureLockedWindowOptions> {
    [SerializeField, EditorAssigned]
    protected Text description;

    public string Description { set => description.text = value; }

    protected override bool ViewModelRequired => false;

    [UsedImplicitly]
    public void ManualShow() {
      Show();
      Description = Loc.Get("idComingSoon");
    }

    protected override FeatureLockedWindowOptions DefaultOptions => new FeatureLockedWindowOptions { IsComingSoon = true };

    protected override void ParseOptions(FeatureLockedWindowOptions opts) {
      if (opts.IsComingSoon) {
        Description = Loc.Get("idComingSoon");
      } else {
        Description = opts.Description;
      }
    }
  }
}
