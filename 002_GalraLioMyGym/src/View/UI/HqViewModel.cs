/*
 * The HQ window's view model. On Start it finds its child category view models, fills the staff,
 * leaderboard and achievements slots by the window type each opens, and forwards their clicks as
 * window requests. Lock state and unlock levels come from the trainers, leaderboards and rank
 * achievements logic, and are refreshed at start and on each level-up signal. The number of
 * completed but unclaimed achievements feeds the bound badge properties.
 */
namespace GalraLio.MyGym.View.UI {
  using System.Linq;
  using Core.Strange.Signals;
  using Data.Leaderboards;
  using Logic.Achievements.Facade;
  using Logic.Trainers.Facade;
  using UnityWeld.Binding;

  [Binding]
  public class HqViewModel : Windows.General.WindowViewModel {
    private HqCategoryViewModel staffViewModel;
    private HqCategoryViewModel leaderboardViewModel;
    private HqCategoryViewModel achievementsViewModel;
    private bool newTrainersAvailable;

    /// <summary>
    /// The setters skip equal values, so assigning the same view model raises no change notice.
    /// </summary>
    public HqCategoryViewModel StaffViewModel {
      get => staffViewModel;

      set {
        if (Equals(staffViewModel, value)) {
          return;
        }

        staffViewModel = value;
        OnPropertyChanged("StaffViewModel");
      }
    }

    public HqCategoryViewModel LeaderboardViewModel {
      get => leaderboardViewModel;

      set {
        if (Equals(leaderboardViewModel, value)) {
          return;
        }

        leaderboardViewModel = value;
        OnPropertyChanged("LeaderboardViewModel");
      }
    }

    public HqCategoryViewModel AchievementsViewModel {
      get => achievementsViewModel;

      set {
        if (Equals(achievementsViewModel, value)) {
          return;
        }

        achievementsViewModel = value;
        OnPropertyChanged("AchievementsViewModel");
      }
    }

    [Inject] public WindowRequestSignal WindowRequestSignal { get; set; }
    [Inject] public LevelUpSignal LevelUpSignal { get; set; }
    [Inject] public LogicTrainers LogicTrainers { get; set; }
    [Inject] public Leaderboards Leaderboards { get; set; }
    [Inject] public LogicRankAchievements LogicRankAchievements { get; set; }

    [Binding]
    public bool UnclaimedAchievements => UnclaimedAchievementsCount > 0;

    /// <summary>
    /// Counts tasks that are completed but not yet claimed. It is recomputed on every read and has
    /// no change notice of its own.
    /// </summary>
    private int UnclaimedAchievementsCount => LogicRankAchievements.tasks.Count(t => t.completed && !t.claimed);

    [Binding]
    public string UnclaimedAchievementsFormat => UnclaimedAchievementsCount > 3 ? "3+" : UnclaimedAchievementsCount.ToString();

    /// <summary>
    /// Set from HqWindow's options when the window parses them.
    /// </summary>
    [Binding]
    public bool NewTrainersAvailable {
      get => newTrainersAvailable;
      set {
        if (newTrainersAvailable == value) {
          return;
        }

        newTrainersAvailable = value;
        OnPropertyChanged("NewTrainersAvailable");
      }
    }

    protected override void Start() {
      base.Start();
      LevelUpSignal.AddListener(OnLevelUp);

      // Every child is hooked for clicks, even one matching none of the three types. If two
      // children open the same type, the last one found fills the slot.
      foreach (var viewModel in GetComponentsInChildren<HqCategoryViewModel>()) {
        viewModel.ClickAction += ShowWindow;
        if (viewModel.WindowToOpen is WindowTypes.Leaderboard) {
          LeaderboardViewModel = viewModel;
        } else if (viewModel.WindowToOpen is WindowTypes.Trainers) {
          StaffViewModel = viewModel;
        } else if (viewModel.WindowToOpen is WindowTypes.RankAchievements) {
          AchievementsViewModel = viewModel;
        }
      }

      // UpdateValues needs all three slots to have been found among the children.
      UpdateValues();
    }

    private void OnLevelUp(int level) {
      UpdateValues();
    }

    private void UpdateValues() {
      StaffViewModel.LockedTextLocKey = "shopUnlockAt";
      StaffViewModel.UnlockLevel = LogicTrainers.UnlockLevel;
      StaffViewModel.IsLocked = LogicTrainers.IsLocked;

      LeaderboardViewModel.LockedTextLocKey = "leaderboardUnlockAt";
      LeaderboardViewModel.UnlockLevel = Leaderboards.UnlockLevel;
      LeaderboardViewModel.IsLocked = Leaderboards.IsLocked;

      // Achievements only get an unlock level here; their lock key and locked state keep the
      // values they already had.
      AchievementsViewModel.UnlockLevel = LogicRankAchievements.UnlockLevel;
    }

    protected override void OnDestroy() {
      base.OnDestroy();
      // Detaches by searching the children again, so only children still present are unhooked.
      LevelUpSignal?.RemoveListener(OnLevelUp);

      foreach (var viewModel in GetComponentsInChildren<HqCategoryViewModel>()) {
        viewModel.ClickAction -= ShowWindow;
      }
    }

    private void ShowWindow(WindowType type) {
      WindowRequestSignal.Dispatch(type);
    }
  }
}
