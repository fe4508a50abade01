/*
 * A singleton asset, loaded from a resource path, that holds the sprite lists and text-icon
 * libraries shared across the UI. Its helpers pick sprites by fixed array index.
 */
namespace GalraLio.MyGym.View.UI {
  using Core.Assets;
  using CustomAssets.Lists;
  using UnityEngine;
  using Data;

  [SingletonResource("UI/GUICollections")]
  [CreateAssetMenu(menuName = "Kingdom/View/UI/GUI Collections", fileName = "GUICollections")]
  public class GUICollections : SingletonResource<GUICollections> {
    public TextIconsLibrary textIconsLibrary;
    public TextIconsLibrary textIconsSmallLibrary;
    
    public SpritesList shopBankTextures;
    public SpritesList exerciseSpritesList;
    public SpritesList exerciseLevelSpritesList;
    public SpritesList stateSpritesList;
    public SpritesList commonIcons;
    public SportsmenIconsList sportsmenIcons;
    public RankAchievementIconList rankAchievementIconList;
    
    /// <summary>
    /// Maps each exercise type to its slot in the state sprite list. For example, Cardio gives 12,
    /// and any unlisted type falls back to slot 0.
    /// </summary>
    public static int GetIconIdxForExerciseType(ExerciseType type) {
      switch (type) {
        case ExerciseType.Arms: return 13;
        case ExerciseType.Cardio: return 12;
        case ExerciseType.Legs: return 14;
        case ExerciseType.Torso: return 11;
      }
      return 0;
    }
    
    /// <summary>
    /// Reads through the static instance, so the singleton must be loaded and the index must lie
    /// within stateSpritesList.
    /// </summary>
    public static Sprite GetExerciseIcon(ExerciseType type) => instance.stateSpritesList.array[GetIconIdxForExerciseType(type)];
    
    /// <summary>
    /// Coins, bucks and experience sit at fixed slots 0, 4 and 1 of commonIcons. A missing list or
    /// an array that is too short is caught, logged and returns null.
    /// </summary>
    public Sprite GetSpriteCoins() {
      try {
        return commonIcons.array[0];
      }
      catch {
        GalraLio.Debug.LogError("Cost : no sprite for resource");
      }

      return null;
    }

    public Sprite GetSpriteBucks() {
      try {
        return commonIcons.array[4];
      }
      catch {
        GalraLio.Debug.LogError("Cost : no sprite for resource");
      }

      return null;
    }

    public Sprite GetSpriteExp() {
      try {
        return commonIcons.array[1];
      }
      catch {
        GalraLio.Debug.LogError("Cost : no sprite for resource");
      }

      return null;
    }

  }
}
