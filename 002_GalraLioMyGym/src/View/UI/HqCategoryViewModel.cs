/*
 * A bindable view model for one HQ category button. It stores the window type to open as a type
 * name, tracks locked state and unlock level, and raises property-change notices for bound UI. A
 * click raises ClickAction with a new instance of the chosen window type.
 */
namespace GalraLio.MyGym.View.UI {
  using System;
  using System.ComponentModel;
  using GalraLio.Shared.Utils;
  using GalraLio.Shared.Utils.TypeProperty;
  using Data;
  using UnityEngine;
  using UnityWeld.Binding;

  [Binding]
  public class HqCategoryViewModel : MonoBehaviour, INotifyPropertyChanged {
    [TypeSelect(typeof(WindowType)), SerializeField]
    private string windowToOpen;

    private bool isLocked;
    private int unlockLevel;
    private string lockedTextLocKey = "leaderboardUnlockAt";

    public WindowType WindowToOpen => TypeHelper.CreateInstanceOf<WindowType>(windowToOpen);
    public event Action<WindowType> ClickAction;

    [field: NonSerialized]
    public event PropertyChangedEventHandler PropertyChanged;

    [Binding]
    public bool IsLocked {
      get => isLocked;
      set {
        if (isLocked == value) {
          return;
        }

        isLocked = value;
        OnPropertyChanged("IsLocked");
      }
    }

    /// <summary>
    /// Combines the localized key text with the level, for example key text and level 5 give
    /// "&lt;text&gt; 5". A null or empty key gives an empty string.
    /// </summary>
    [Binding]
    public string UnlockString =>
        string.IsNullOrEmpty(LockedTextLocKey) ? "" : $"{Loc.Get(LockedTextLocKey)} {UnlockLevel}";

    /// <summary>
    /// Not bound directly. A change also notifies UnlockString, which is derived from this value,
    /// and equal values raise nothing.
    /// </summary>
    public int UnlockLevel {
      get => unlockLevel;
      set {
        if (unlockLevel == value) {
          return;
        }

        unlockLevel = value;
        OnPropertyChanged("UnlockString");
        OnPropertyChanged("UnlockLevel");
      }
    }

    /// <summary>
    /// Uses an ordinal comparison, and a change also notifies UnlockString, which is built from
    /// this key.
    /// </summary>
    public string LockedTextLocKey {
      get => lockedTextLocKey;
      set {
        if (string.Equals(lockedTextLocKey, value, StringComparison.Ordinal)) {
          return;
        }

        lockedTextLocKey = value;
        OnPropertyChanged("UnlockString");
        OnPropertyChanged("LockedTextLocKey");
      }
    }

    [Binding]
    public void OnClickAction() {
      ClickAction?.Invoke(WindowToOpen);
    }

    public virtual void OnPropertyChanged(string propertyName) {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
  }
}
