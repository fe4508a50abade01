/*
 * Base component that, from a mode and an active flag, enables or disables a sibling AutoHider,
 * swaps materials through a sibling MaterialsReplacement, and shows or hides its own game object.
 * Derived classes call SetMode, which skips all work when neither the mode nor the active flag
 * changed since the last applied call.
 */
using UnityEngine;
using GalraLio.MyGym.View.Actions;
using GalraLio.MyGym.CustomAssets;

namespace GalraLio.MyGym.View.Rooms
{
  /// <summary>
  /// Derived from this class toggle a game object's state depending on a room state. 
  /// </summary>
  [DisallowMultipleComponent]
  public abstract class UnlockToggleBase : MonoBehaviour
  {
    public enum Mode
    {
      AlwaysShowDefaultMaterials,
      AlwaysHide,
      // Hide when is disabled.
      AutoHideDefaultMaterials,
      AlwaysShowReplaceMaterials,
      // Hide when is disabled.
      AutoHideReplaceMaterials,
      // "NoChange" flag means that current game object state shouldn't be altered.
      // Use it when a room state is not known or not relevant.
      NoChangeReplaceMaterials,
      NoChangeDefaultMaterials
    }
    
    /// <summary>
    /// Component lookups are cached on first use; a null result is searched for again on the next
    /// access.
    /// </summary>
    private MaterialsReplacement cachedMaterialsReplacement;
    private AutoHider cachedAutoHider;
    /// <summary>
    /// Records that materials were swapped, so a later default-materials mode restores them only
    /// once.
    /// </summary>
    private bool replacedMaterials = false;

    private Mode? cachedMode = null;
    private bool? cachedActiveState = null;

    protected MaterialsReplacement materialsReplacement
    {
      get
      {
        if (cachedMaterialsReplacement == null)
        {
          cachedMaterialsReplacement = GetComponent<MaterialsReplacement>();
        }

        return cachedMaterialsReplacement;
      }
    }

    protected AutoHider autoHider
    {
      get
      {
        if (cachedAutoHider == null)
        {
          cachedAutoHider = GetComponent<AutoHider>();
        }

        return cachedAutoHider;
      }
    }

    /// <summary>
    /// Acts only when the mode or the active flag differs from the cached pair, or when either is
    /// still unset. The NoChange modes leave the AutoHider and the object's active state as they
    /// are and do not record the active flag, so while no other mode has been applied the guard
    /// passes on every call.
    /// </summary>
    protected void SetMode(Mode mode, bool active, string inactiveMaterialReplacementPolicyName, MaterialsReplacementPolicy materialsReplacementPolicy = null)
    {
      if (cachedMode == null || cachedActiveState == null || cachedMode.Value != mode || cachedActiveState.Value != active)
      {
        cachedMode = mode;

        if (autoHider != null)
        {
          if (mode != Mode.NoChangeDefaultMaterials && mode != Mode.NoChangeReplaceMaterials)
          {
            // The AutoHider runs only when active is true and the mode is an AutoHide mode; the
            // AlwaysShow and AlwaysHide modes turn it off.
            autoHider.enabled = active && 
              (mode == Mode.AutoHideDefaultMaterials || mode == Mode.AutoHideReplaceMaterials);
          }
        }

        // Materials change only when a policy and a non-empty policy name are both given and a
        // MaterialsReplacement exists; default-materials modes restore materials only after an
        // earlier swap.
        if (materialsReplacementPolicy != null && materialsReplacement != null && inactiveMaterialReplacementPolicyName != null && inactiveMaterialReplacementPolicyName != string.Empty)
        {
          if (mode == Mode.AutoHideReplaceMaterials || mode == Mode.AlwaysShowReplaceMaterials || mode == Mode.NoChangeReplaceMaterials)
          {
            materialsReplacement.ReplaceMaterials(inactiveMaterialReplacementPolicyName, materialsReplacementPolicy);
            replacedMaterials = true;
          }
          else if (replacedMaterials)
          {
            materialsReplacement.ResetBackMaterials(inactiveMaterialReplacementPolicyName);
            replacedMaterials = false;
          }
        }

        if (mode != Mode.NoChangeDefaultMaterials && mode != Mode.NoChangeReplaceMaterials)
        {
          cachedActiveState = active;
          
          // Every mode except AlwaysHide activates the object; AutoHide modes activate it too and
          // differ only in enabling the AutoHider.
          bool showGameObject = mode != Mode.AlwaysHide;
          if (gameObject.activeSelf != showGameObject)
          {
            gameObject.SetActive(showGameObject);
          }
        }
      }
    }
  }
}
