/*
 * Gives static access to the icon assets. Each is loaded once, during type initialization, from
 * Resources under UI/Icons followed by its type name.
 */
namespace GalraLio.MyGym.View.UI {
  using UnityEngine;

  public static class Icons {
    public static GlobalViewIcons GlobalView { get; } = Load<GlobalViewIcons>();
    public static RewardIcons Reward { get; } = Load<RewardIcons>();
    public static CurrencyIcons Currencies { get; } = Load<CurrencyIcons>();
    public static GeneralIcons General { get; } = Load<GeneralIcons>();
    public static StatsIcons Stats { get; } = Load<StatsIcons>();

    /// <summary>
    /// Resources.Load returns null when no asset of that type exists at the path.
    /// </summary>
    private static T Load<T>() where T : Object {
      return Resources.Load<T>("UI/Icons/" + typeof(T).Name);
    }
  }
}
