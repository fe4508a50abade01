/*
 * An editor-made asset holding general-purpose UI sprites: a default avatar, reward and offer
 * icons, a null placeholder for bindings and a floor loading placeholder. Icons loads it by its
 * type name.
 */
namespace GalraLio.MyGym.View.UI {
  using UnityEngine;

  [CreateAssetMenu(menuName = "MyGym/Icons/General", fileName = "GeneralIcons")]
  public class GeneralIcons : ScriptableObject {
    public Sprite DefaultAvatar;
    
    public Sprite DailyBonus;
    public Sprite AnyExercise;
    public Sprite AnyEquipment;
    public Sprite AdIcon;
    public Sprite Visitor;

    public Sprite SpecialOffer;
    public Sprite OfferWall;

    [Header("Defaults")]
    [Tooltip("Used in bindings as default sprite")]
    public Sprite NullSprite;

    [Tooltip("PlaceHolder for floor")]
    public Sprite LoadingFloor;

    public Sprite Warning;
    public Sprite Energy;
  }
}
