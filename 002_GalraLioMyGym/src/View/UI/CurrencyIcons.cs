/*
 * Holds an editor-made list that maps each currency type to a sprite, and looks up a sprite by
 * currency type.
 */
namespace GalraLio.MyGym.View.UI {
  using System.Collections.Generic;
  using System.Linq;
  using GalraLio.InspectorHelpers;
  using GalraLio.MyGym.Logic.Currencies;
  using UnityEngine;

  [CreateAssetMenu(menuName = "MyGym/Icons/Currencies", fileName = "CurrencyIcons")]
  public class CurrencyIcons : ScriptableObject {
    [System.Serializable]
    public class TypedIcon {
      public CurrencyType Type;
      public Sprite Icon;
    }
    
    [ReorderableList]
    public List<TypedIcon> Icons;

    /// <summary>
    /// Returns the sprite of the first entry whose type matches, so later duplicates are ignored.
    /// Linq First throws if no entry matches.
    /// </summary>
    public Sprite IconByType(CurrencyType type) =>
        Icons.First(icon => icon.Type == type).Icon;
  }
}
